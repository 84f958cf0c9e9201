/*
 * Registers or unregisters a COM type library with RegAsm and keeps a product registry key in step
 * with it, depending on the command-line arguments. For install, Main runs do_typeLib_install,
 * which drives cmd.exe through redirected streams and judges success from RegAsm's text output.
 * Only after that succeeds does Main call write_installer_registry to fill the key under HKLM. For
 * uninstall, do_typeLib_uninstall runs RegAsm /unregister, and then delete_installer_registry
 * removes the key from both HKLM and HKCU whatever RegAsm reported. The static fields supply the
 * shared names: registry_path, the library base name and the default version.
 */
using System;
using System.IO;
using System.Text;
using System.Threading;
using Microsoft.Win32;



namespace GamingAssistantInstallHelper
{
    class Program
    {
        static string productName = "Gaming Assistant";
        /// <summary>
        /// Base name for both files RegAsm handles: {name}.dll is the assembly passed to RegAsm and
        /// {name}.tlb is the type library file named in the /tlb option.
        /// </summary>
        static string targetTypeLibName = "GamingAssistant";
        
        static string subRegedit = "GamingAssistantNotify";

        /// <summary>
        /// Default version, written when no other is given; it needs exactly three numeric parts
        /// for the packed Version DWORD to be written.
        /// </summary>
        static string productVersion = "1.0.3";
        /// <summary>
        /// Key path used in HKLM on install and in both HKLM and HKCU on uninstall; it is built
        /// from productName once, when the class is initialised.
        /// </summary>
        static string registry_path = @"Software\BRIVERIA\" + productName;

        static void Main(string[] args)
        {
            string iCamSetting = String.Empty;
            string version = String.Empty;

            bool install_flag = false;
            bool uninstall_flag = false;

            // Each argument is tested as a case-sensitive regular expression search, so any
            // argument containing -Install or -Uninstall counts, while -install does not. If both
            // kinds of argument appear, the install branch wins because it is checked first.
            foreach (string each_arg in args)
            {
                if (System.Text.RegularExpressions.Regex.IsMatch(each_arg, "-Install")) install_flag = true;
                else if (System.Text.RegularExpressions.Regex.IsMatch(each_arg, "-Uninstall")) uninstall_flag = true;
            }

            if (install_flag)
            {
                Console.WriteLine("Begin Install with version : {0} and CameraSetting :{1}", version, iCamSetting);
                // The product's values are written only once the type library is registered.
                if (do_typeLib_install())
                {
                    // An empty version falls back to productVersion, so DisplayVersion then reads
                    // 1.0.3.
                    if (string.IsNullOrEmpty(version))
                        write_installer_registry(productVersion, iCamSetting);
                    else
                        write_installer_registry(version, iCamSetting);
                }
            }
            else if (uninstall_flag)
            {
                Console.WriteLine("Begin UnInstall");
                // Unregistering runs first; the registry keys are removed afterwards whatever
                // RegAsm reported.
                do_typeLib_uninstall();

                delete_installer_registry();
            }

            Console.WriteLine("all over ... ");
        }

        /// <summary>
        /// Writes the product's values under HKLM\Software\BRIVERIA\Gaming Assistant. Writing to
        /// HKLM normally needs an elevated process.
        /// </summary>
        private static bool write_installer_registry(string productVersion, string cameraSetting)
        {
            bool res = false;

            RegistryKey reg;
            // On a 64-bit OS the 64-bit view is opened explicitly, so the key goes to the native
            // hive and not the WOW6432Node redirect, even if this process runs as 32-bit.
            if (Environment.Is64BitOperatingSystem)
                reg = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);
            else
                reg = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32);

            // The key is opened writable; if it is missing, CreateSubKey makes it along with any
            // missing parent keys. Exceptions here, such as a denied write without elevation, are
            // not caught and end the program before the closing message.
            RegistryKey rk = reg.OpenSubKey(registry_path, true);
            if (rk == null)
            {
                rk = reg.CreateSubKey(registry_path);
            }

            string rootPath = String.Empty;
            if (Environment.Is64BitOperatingSystem)
            {
                rootPath = @"C:\Program Files (x86)\ASUS";
            }
            else
                rootPath = @"C:\Program Files\BRIVERIA";

            // The path is rootPath plus productName, for example C:\Program Files\BRIVERIA\Gaming
            // Assistant on a 32-bit OS.
            string uninstallPath = Path.Combine(rootPath, productName);

            // DisplayName and UninstallPath both get the same install folder path.
            rk.SetValue("DisplayName", uninstallPath);
            rk.SetValue("UninstallPath", uninstallPath);
            rk.SetValue("DisplayVersion", productVersion);

            string[] versions = productVersion.Split('.');
            // The packed Version DWORD is written only for exactly three dot-separated parts;
            // int.Parse throws on a non-numeric part.
            if (versions.Length == 3)
            {
                int v1, v2, v3;
                v1 = int.Parse(versions[0]);
                v2 = int.Parse(versions[1]);
                v3 = int.Parse(versions[2]);

                // Each part is weighted by a power of 16, so 1.0.3 gives 0x01000003.
                long v1est = (long)Math.Pow(16, 6);
                long v2est = (long)Math.Pow(16, 4);
                // Another trace: 2.5.10 gives 2*16777216 + 5*65536 + 10 = 33882122, which is
                // 0x0205000A. The middle part has two hex digits and the last part four. A middle
                // part of 256 or more, or a last part of 65536 or more, spills into the part
                // above. A first part of 128 or more reaches bit 31, and the unchecked int cast
                // turns the value negative.
                rk.SetValue("Version", (int)(v1 * v1est + v2 * v2est + v3), RegistryValueKind.DWord);
            }

            
            rk.SetValue("CaptionName", productName);
            rk.SetValue("ReleaseTime", "HH:MM:SS MM/DD/YYYY");

            // The time uses the 24-hour clock with the month before the day, in the invariant
            // culture's separators whatever the current culture is.
            string install_time = DateTime.Now.ToString("HH:mm:ss MM/dd/yyyy", System.Globalization.CultureInfo.InvariantCulture);
            rk.SetValue("InstalledTime", install_time);

            rk.SetValue("Path", string.Empty);
            rk.SetValue("Description", productName);
            // The two resource IDs and the reboot flag are written as DWORD zeros.
            rk.SetValue("IconResourceId", 0, RegistryValueKind.DWord);
            rk.SetValue("TrayIconResourceId", 0, RegistryValueKind.DWord);
            rk.SetValue("UninstallReboot", 0, RegistryValueKind.DWord);
            
            rk.Close();
            res = true;
            // Returns true once every value is written; Main does not use the result.
            return res;
        }

        private static bool do_typeLib_install()
        {
            bool result = false;

            string tlbWorkingDir = string.Empty;



            // With UseShellExecute false, an empty WorkingDirectory starts cmd.exe in this
            // process's current directory, which is where the relative dll name in the RegAsm
            // command is looked up.
            var proc_Info = new System.Diagnostics.ProcessStartInfo
            {
                FileName = "cmd.exe",
                CreateNoWindow = true,
                WorkingDirectory = tlbWorkingDir,
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            };


            StringBuilder output = new StringBuilder();
            StringBuilder error = new StringBuilder();

            AutoResetEvent outputWaitHandle = new AutoResetEvent(false);
            AutoResetEvent errorWaitHandle = new AutoResetEvent(false);

            System.Diagnostics.Process process = new System.Diagnostics.Process { StartInfo = proc_Info };

            // Output lines are appended as they arrive on the reader thread; a null Data marks the
            // end of the stream and only signals the handle.
            process.OutputDataReceived += (sender, e) =>
            {
                if (e.Data == null)
                {
                    try
                    {
                        // The null-conditional and the empty catch cover a callback that arrives
                        // after the finally block has closed and nulled the handle, because Set on
                        // a closed handle throws ObjectDisposedException.
                        outputWaitHandle?.Set();
                    }
                    catch
                    {
                    }
                }
                else
                {
                    output.AppendLine(e.Data);
                }
            };
            process.ErrorDataReceived += (sender, e) =>
            {
                if (e.Data == null)
                {
                    try
                    {
                        errorWaitHandle?.Set();
                    }
                    catch
                    {
                    }
                }
                else
                {
                    error.AppendLine(e.Data);
                }
            };



            // ############################
            string exec_param = string.Format(@"C:\Windows\Microsoft.NET\Framework\v4.0.30319\RegAsm.exe {0}.dll /nologo /codebase /tlb:{0}.tlb", targetTypeLibName);

            // The command runs the 32-bit .NET 4 Framework RegAsm; /codebase records the dll's
            // path in the registration and /tlb exports and registers the type library. If cmd.exe
            // fails to start, control lands in the catch, output stays empty and the method
            // returns false.
            try
            {
                process.Start();
                process.StandardInput.AutoFlush = true;

                // chcp 437 switches the console code page before RegAsm runs, so its messages are
                // written in that code page.
                process.StandardInput.WriteLine("chcp 437");
                process.StandardInput.WriteLine(exec_param);

                // The wait gives RegAsm time to run. Output produced meanwhile stays buffered in
                // the pipes and is still read once BeginOutputReadLine and BeginErrorReadLine start.
                Thread.Sleep(3000);
                process.BeginOutputReadLine();
                process.BeginErrorReadLine();

                // exit ends cmd.exe so that WaitForExit can return; cmd reads these lines only
                // after the RegAsm command has finished.
                process.StandardInput.WriteLine("quit");
                process.StandardInput.WriteLine("exit");

                // WaitForExit without a timeout also waits for the asynchronous readers to reach
                // end of stream, so output is complete when it is read below.
                process.WaitForExit();
            }
            catch (Exception ex)
            {

                Console.WriteLine("[do_install]{0}", ex.Message);
            }
            finally
            {
                outputWaitHandle.Close();
                errorWaitHandle.Close();
                outputWaitHandle = null;
                errorWaitHandle = null;

                if (process != null)
                {
                    process.Close();
                    process = null;
                }
            }



            string res = output.ToString();
            Console.WriteLine(res);

            // Success rests only on this RegAsm message appearing in standard output; the exit
            // code and standard error are not consulted.
            if (System.Text.RegularExpressions.Regex.IsMatch(res, "Types registered successfully"))
            {
                Console.WriteLine("Register virtual cam successfually");
                result = true;
            }

            return result;
        }

        private static bool delete_installer_registry()
        {
            bool res = false;
            RegistryKey reg, reg_current_user;

            if (Environment.Is64BitOperatingSystem)
            {
                // Both hives use the same view choice as the install, so the keys written there
                // are the ones removed here.
                reg = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);
                reg_current_user = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Registry64);
            }
            else
            {
                reg = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32);
                reg_current_user = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Registry32);
            }

            // Any exception, such as a denied HKLM delete when not elevated, is swallowed, so the
            // uninstall still reaches the closing message.
            try
            {
                // DeleteSubKeyTree removes each key with its subkeys and ignores a missing key, so
                // the HKCU key goes whether or not the HKLM key exists.
                reg.DeleteSubKeyTree(registry_path, false);
                reg_current_user.DeleteSubKeyTree(registry_path, false);

                reg.Close();
                reg_current_user.Close();
            }
            catch
            {

            }

            return res;
        }


        private static bool do_typeLib_uninstall()
        {
            string tlbWorkingDir = string.Empty;


            // Same cmd.exe setup as do_typeLib_install, started in the current directory where
            // RegAsm looks for the dll to unregister.
            var proc_Info = new System.Diagnostics.ProcessStartInfo
            {
                FileName = "cmd.exe",
                CreateNoWindow = true,
                WorkingDirectory = tlbWorkingDir,
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            };

            StringBuilder output = new StringBuilder();
            StringBuilder error = new StringBuilder();

            AutoResetEvent outputWaitHandle = new AutoResetEvent(false);
            AutoResetEvent errorWaitHandle = new AutoResetEvent(false);

            System.Diagnostics.Process process = new System.Diagnostics.Process { StartInfo = proc_Info };

            process.OutputDataReceived += (sender, e) =>
            {
                if (e.Data == null)
                {
                    try
                    {
                        outputWaitHandle?.Set();
                    }
                    catch
                    {
                    }
                }
                else
                {
                    output.AppendLine(e.Data);
                }
            };
            process.ErrorDataReceived += (sender, e) =>
            {
                if (e.Data == null)
                {
                    try
                    {
                        errorWaitHandle?.Set();
                    }
                    catch
                    {
                    }
                }
                else
                {
                    error.AppendLine(e.Data);
                }
            };
            
            // ############################
            // unregister from comm dll
            string exec_param = string.Format(@"C:\Windows\Microsoft.NET\Framework\v4.0.30319\RegAsm.exe /unregister /nologo {0}.dll", targetTypeLibName);

            try
            {
                process.Start();
                process.StandardInput.AutoFlush = true;

                process.StandardInput.WriteLine("chcp 437");

                process.StandardInput.WriteLine(exec_param);

                // Same fixed wait and shutdown sequence as the install path; the collected output
                // is printed but not checked.
                Thread.Sleep(3000);
                process.BeginOutputReadLine();
                process.BeginErrorReadLine();

                process.StandardInput.WriteLine("quit");
                process.StandardInput.WriteLine("exit");

                process.WaitForExit();
            }
            catch (Exception ex)
            {

                Console.WriteLine("[do_uninstall] {0}", ex.Message);
            }
            finally
            {
                outputWaitHandle.Close();
                errorWaitHandle.Close();
                errorWaitHandle = null;
                outputWaitHandle = null;
                if (process != null)
                {
                    process.Close();
                    process = null;
                }
            }


            string res = output.ToString();
            
            Console.WriteLine(res);


            // Returns true whatever RegAsm printed or threw; Main ignores the value.
            return true;
        }

    


        private static bool read_registry()
        {
            bool res = false;


            return res;
        }
    }
}
