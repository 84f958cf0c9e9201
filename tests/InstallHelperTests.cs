/*
 * Runs the built installer helper as a child process in a fresh temporary folder and checks its
 * output and the registry keys it leaves, which these tests find as folders and values.xml files.
 * The constructor creates that folder for each test, and Dispose removes it with everything below
 * it.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace GamingAssistant.Tests
{
    /// <summary>
    /// Starts the built helper as the installer class does, with the cmd.exe stand-in first on PATH
    /// (set by make test). Mono keeps HKLM under MONO_REGISTRY_PATH and HKCU under HOME, both in a
    /// temporary folder here, and the key is read from Mono's store files.
    /// </summary>
    public class InstallHelperTests : IDisposable
    {
        /// <summary>
        /// Written lowercase with slashes because it is joined into file system paths below, not
        /// opened through a registry API.
        /// </summary>
        private const string ProductKey = "software/briveria/gaming assistant";
        private readonly string root = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
        /// <summary>
        /// These two paths follow the MONO_REGISTRY_PATH and HOME values that RunHelper gives the
        /// child.
        /// </summary>
        private string MachineKey => Path.Combine(root, "machine", "LocalMachine", ProductKey);
        private string UserKey => Path.Combine(root, ".mono", "registry", "CurrentUser", ProductKey);

        public InstallHelperTests() => Directory.CreateDirectory(root);

        public void Dispose() => Directory.Delete(root, true);

        private string RunHelper(string argument)
        {
            // UseShellExecute must be false to redirect output and set environment variables, and
            // the working directory puts the GamingAssistant.dll written by the install test where
            // the helper runs.
            var info = new ProcessStartInfo(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "GamingAssistantInstallHelper.exe"), argument)
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                WorkingDirectory = root,
            };
            info.EnvironmentVariables["MONO_REGISTRY_PATH"] = Path.Combine(root, "machine");
            info.EnvironmentVariables["HOME"] = root;
            // German dates use dots, so the fixed InstalledTime pattern checked later shows that
            // the written format does not follow the culture.
            info.EnvironmentVariables["LC_ALL"] = "de_DE.UTF-8";
            using (Process process = Process.Start(info))
            {
                // Output is read to the end before waiting, because a child blocked on a full pipe
                // would never exit.
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return output;
            }
        }

        /// <summary>
        /// Single throws when the value is missing or written twice, which fails the test.
        /// </summary>
        private string MachineValue(string name) =>
            XDocument.Load(Path.Combine(MachineKey, "values.xml")).Root.Elements("value")
                .Single(v => (string)v.Attribute("name") == name).Value;

        [Fact]
        public void InstallRegistersTheLibraryAndWritesTheProductValues()
        {
            // An empty file is enough here; its content is never read by these tests.
            File.WriteAllText(Path.Combine(root, "GamingAssistant.dll"), "");

            string output = RunHelper("-Install");

            Assert.Contains("Types registered successfully", output);
            Assert.Equal("1.0.3", MachineValue("DisplayVersion"));
            // 16777219 is 0x01000003, that is 1 << 24 plus 3, the version 1.0.3 with the major
            // part in the top byte and the 3 in the low bits.
            Assert.Equal("16777219", MachineValue("Version"));
            Assert.Matches(@"^\d\d:\d\d:\d\d \d\d/\d\d/\d{4}$", MachineValue("InstalledTime"));
        }

        [Fact]
        public void InstallWithoutTheLibraryWritesNoValues()
        {
            string output = RunHelper("-Install");

            Assert.DoesNotContain("Types registered successfully", output);
            Assert.Contains("Unable to locate input assembly 'GamingAssistant.dll'", output);
            Assert.False(Directory.Exists(MachineKey));
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void UninstallRemovesTheKeyFromBothHives(bool machineKeyExists)
        {
            // A subkey checks that uninstall removes a key that has children, and the false case
            // checks that a missing machine key does not stop removal of the user key.
            if (machineKeyExists)
                Directory.CreateDirectory(Path.Combine(MachineKey, "subkey"));
            Directory.CreateDirectory(UserKey);

            RunHelper("-Uninstall");

            Assert.False(Directory.Exists(MachineKey));
            Assert.False(Directory.Exists(UserKey));
        }

        [Fact]
        public void AnUnknownArgumentWritesNoKey()
        {
            // Only the machine key is checked, since no argument but -Install writes one.
            RunHelper("-Repair");

            Assert.False(Directory.Exists(MachineKey));
        }
    }
}
