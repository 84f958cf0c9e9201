/*
 * Installer hooks for setup. After files are committed, they run the helper executable with
 * -Install. The install is then kept only if a video adapter name contains a fixed vendor string
 * and the largest display mode reaches 3840x2160. On a pass the code writes a desktop shortcut and
 * registers a scheduled task from an XML template; on a fail it deletes the installed program
 * files instead. Progress goes to a log in a GamingAssistant folder under the parent of the common
 * documents folder. Uninstall runs the helper with -Uninstall, kills running copies, and then
 * removes that folder, a settings folder and the shortcut.
 */
#region

using System;
using System.Collections;
using System.ComponentModel;
using System.Configuration.Install;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Security.Principal;
using System.Threading;
using Microsoft.Win32.TaskScheduler;

#endregion

namespace GamingAssistantLib
{
    [RunInstaller(true)]
    public class GamingAssistantInstall : Installer
    {
        /// <summary>
        /// The parent of the common documents folder plus GamingAssistant. It holds the install log
        /// and is deleted on uninstall.
        /// </summary>
        private static readonly string appPath=Path.Combine(new DirectoryInfo(
            Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments)).Parent.FullName,
            "GamingAssistant");

        /// <summary>
        /// Built once when the type initializes, so every line logged during one process run goes
        /// to the same file, named by that moment in yyyyMMdd_HH_mm_ss form.
        /// </summary>
        private static readonly string silentInstallLog=Path.Combine(appPath,string.Format("GamingAssistantLog_{0}.txt",
            DateTime.Now.ToString("yyyyMMdd_HH_mm_ss")));

        private static readonly string installerHelperFile="GamingAssistantInstallHelper.exe";

        private static readonly string appName="Gaming Assistant";

        /// <summary>
        /// Folder of this assembly. SetAutoRun looks for the task XML here, and default_action
        /// writes its error file here.
        /// </summary>
        private static string installRootPath=Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

        private ComputerInfo computer;

       
        /// <summary>
        /// Starts true and is cleared by either hardware check in OnCommitted; only while it stays
        /// true are the shortcut and the task created.
        /// </summary>
        private bool isInstall=true;
        private bool isSilentInstall;
        

        /// <summary>
        /// Filled by GetMaxResolutionWithRefreshRate in OnCommitted and compared with dispWidthDef
        /// and dispHeightDef.
        /// </summary>
        private uint dispWidth;

        private uint dispHeight;
        private uint refreshRate;
        /// <summary>
        /// Minimum supported resolution, 3840x2160. A machine is rejected if its width or its
        /// height falls below these values.
        /// </summary>
        private uint dispWidthDef=3840;

        private uint dispHeightDef=2160;
       
        #region

        public GamingAssistantInstall()
        {
        }

        /// <summary>
        /// Creates the log folder before the first log write, then reads UILevel from the installer
        /// context. A value that parses and is 3 or less marks a silent install, and in that case
        /// administrator rights are checked. A missing or non-numeric value leaves isSilentInstall
        /// at its default of false and skips the check.
        /// </summary>
        protected override void OnBeforeInstall(IDictionary savedState)
        {
            string uiLevelStr=string.Empty;
            
            if(!Directory.Exists(appPath))
            {
                try
                {
                    // A failure here is swallowed; write_file also swallows its errors, so a
                    // missing folder only means no log is written.
                    Directory.CreateDirectory(appPath);
                }
                catch 
                {
                }
            }

            try
            {
                // A missing key gives null, which TryParse rejects, so neither silent-mode branch
                // runs.
                uiLevelStr=Context.Parameters["UILevel"];
                write_file(silentInstallLog,string.Format("UILevelStr : {0}",uiLevelStr));
                
            }
            catch(Exception)
            {
            }

            int uiLevel=int.MinValue;
            if(Int32.TryParse(uiLevelStr,out uiLevel))
            {
                write_file(silentInstallLog,uiLevel.ToString());

                // For example, UILevel 2 counts as silent, while 5 sets isSilentInstall to false.
                if(uiLevel <=3)
                {
                    isSilentInstall=true;
                    // A silent run without administrator rights calls Rollback here and then still
                    // goes on to the base handler.
                    if(IsAdmin())
                    {
                        write_file(silentInstallLog,"This is silent install mode");
                        
                    }
                    else
                    {
                        try
                        {
                            Rollback(savedState);
                        }
                        catch
                        {
                            throw;
                        }
                    }
                }
                else
                {
                    isSilentInstall=false;
                }
            }
            write_file(silentInstallLog,"Quit OnBeforeInstall");

            base.OnBeforeInstall(savedState);
        }

        protected override void OnCommitting(IDictionary savedState)
        {
            base.OnCommitting(savedState);
        }

        protected override void OnAfterInstall(IDictionary savedState)
        {
            base.OnAfterInstall(savedState);
        }

        /// <summary>
        /// First launches each file in the installer's folder whose name ends with the helper name,
        /// passing -Install and waiting for each one to exit. Then it runs the vendor and
        /// resolution checks and either finishes or undoes the install. Exceptions raised from the
        /// checks onward are caught, so the base handler is still reached after a failed check.
        /// </summary>
        protected override void OnCommitted(IDictionary savedState)
        {
            // AssemblyPath locates the installer assembly, so the helper is searched for in that
            // same folder.
            string currentProcessPath=Context.Parameters["AssemblyPath"];
            string currentDirectory=Path.GetDirectoryName(currentProcessPath);
            string[] currentfiles=Directory.GetFiles(currentDirectory);
            string helperFile=installerHelperFile.ToLower();
            foreach(string file in currentfiles)
            {
                string fileName=Path.GetFileName(file);
                // A case-insensitive suffix match, so any file whose name ends with the helper
                // name is run.
                if(fileName.ToLower().EndsWith(helperFile))
                {
                    Process process=null;
                    try
                    {
                        process=new Process {
                            StartInfo={
                                FileName=file,
                                Arguments="-Install",
                                CreateNoWindow=true,
                                UseShellExecute=false,
                                WorkingDirectory=currentDirectory,
                                Verb="runas"
                            }
                        };
                        process.Start();
                        // Waiting means the helper has finished before the hardware checks begin.
                        process.WaitForExit();
                        process.Close();
                    }
                    catch(Exception exc)
                    {
                    }
                }
            }

            try
            {
                string directory=System.IO.Path.GetDirectoryName(Context.Parameters["SourceDir"]);
                computer=new ComputerInfo();
                // The test is on the lowercased, concatenated names of all adapters, so one
                // matching adapter passes even when others are present.
                bool isNvidia=computer.GetVideoCardInfo().ToLower().Contains("nvidia");
                // The overload with no device name passes null, so the modes of the calling
                // thread's display device are the ones read.
                computer.GetMaxResolutionWithRefreshRate(out dispWidth,out dispHeight,out refreshRate);
                // The vendor check comes first; the resolution check runs only when it passes, so
                // at most one failure reason is logged.
                if(!isNvidia)
                {
                    try
                    {
                       
                        isInstall=false;
                      
                        // Removes this app's files from the install folder; the success flag it
                        // returns is not checked.
                        DelInstallFile();
                        write_file(silentInstallLog,"install fail,display name is not nvidia");
                    }
                    catch
                    {
                        throw;
                    }
                }
                else if(dispWidth < dispWidthDef || dispHeight < dispHeightDef)
                {
                   
                    try
                    {
                        // For example, 2560x1440 fails because 2560 < 3840, and 3840x1600 fails on
                        // height alone.
                        isInstall=false;
                       
                        DelInstallFile();
                        write_file(silentInstallLog,"install fail,resolution is not support");
                    }
                    catch
                    {
                        throw;
                    }
                }
                
             
                if(isInstall)
                {
                    try
                    {
                        // The shortcut points at Gaming Assistant.exe in this assembly's folder.
                        appShortcutToDesktop(appName,Path.GetDirectoryName(Assembly.GetExecutingAssembly()
                            .Location)+@"\gaming assistant.exe");
                        // SetAutoRun problems are written to SetAutoRunError.txt rather than
                        // thrown, so "install success" is normally still logged after them.
                        default_action();

                        write_file(silentInstallLog,"install success");
                    }
                    catch{}

                }
            }
            catch(Exception exc)
            {
            }

            base.OnCommitted(savedState);
        }

        /// <summary>
        /// Sets the current directory to this assembly's folder, then deletes each file there whose
        /// lowercased path ends with one of seven fixed names. Files that match none of them, such
        /// as this assembly, are kept. The method returns false if any delete throws, but it still
        /// tries the remaining files.
        /// </summary>
        protected bool  DelInstallFile()
        {
            bool isDel=true;
            Directory.SetCurrentDirectory(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location));

            string[] files=Directory.GetFiles(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location));

            foreach(string file in files)
            {
                // The suffix test runs on the full lowercased path, so a file named, for example,
                // "old gaming assistant.exe" would also be deleted.
                if(file.ToLower().EndsWith("gaming assistant.exe"))
                {
                    try
                    {
                        File.Delete(file);
                       
                    }
                    catch
                    {
                        isDel=false;
                    }
                }
                else if(file.ToLower().EndsWith("gaming assistant.ico"))
                {
                    try
                    {
                        File.Delete(file);
                    }
                    catch
                    {
                        isDel=false;
                    }
                }
                else if(file.ToLower().EndsWith("gamingassistantinstallhelper.exe"))
                {
                    try
                    {
                        File.Delete(file);
                    }
                    catch
                    {
                        isDel=false;
                    }
                }
                else if(file.ToLower().EndsWith("gamingassistantinstallhelper.exe.config"))
                {
                    try
                    {
                        File.Delete(file);
                    }
                    catch
                    {
                        isDel=false;
                    }
                }
                else if(file.ToLower().EndsWith("gamingassistanttask.exe"))
                {
                    try
                    {
                        File.Delete(file);
                    }
                    catch
                    {
                        isDel=false;
                    }
                }
                else if(file.ToLower().EndsWith("gamingassistantxml.xml"))
                {
                    try
                    {
                        File.Delete(file);
                    }
                    catch
                    {
                        isDel=false;
                    }
                }
                else if(file.ToLower().EndsWith("microsoft.win32.taskscheduler.dll"))
                {
                    try
                    {
                        File.Delete(file);
                    }
                    catch
                    {
                        isDel=false;
                    }
                }
            }

            return isDel;


        }
        #endregion

        #region

        /// <summary>
        /// Runs the helper with "-Uninstall", then stops running instances by process name before
        /// removing the settings folder, the log folder and the desktop shortcut.
        /// </summary>
        protected override void OnBeforeUninstall(IDictionary savedState)
        {
            // The same parent folder used for appPath; the GamingAssistantSetting folder sits
            // inside it next to GamingAssistant.
            string parentProcessPath=new DirectoryInfo(
                Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments)).Parent.FullName;

            string installSettingDir=parentProcessPath+@"\GamingAssistantSetting\";

            string currentProcessPath=Context.Parameters["AssemblyPath"];
            string currentDirectory=Path.GetDirectoryName(currentProcessPath);
            string[] currentfiles=Directory.GetFiles(currentDirectory);
            string helperFile=installerHelperFile.ToLower();

            foreach(string file in currentfiles)
            {
                if(file.ToLower().EndsWith(helperFile))
                {
                    Process process=null;
                    try
                    {
                        process=new Process {
                            StartInfo={
                                FileName=file,
                                Arguments="-Uninstall",
                                CreateNoWindow=true,
                                UseShellExecute=false,
                                WorkingDirectory=currentDirectory,
                                Verb="runas"
                            }
                        };
                        process.Start();
                        process.WaitForExit();
                        process.Close();
                    }
                    catch(Exception exc)
                    {
                    }

                    // Sleeps 300 ms after each matching helper, even when starting it threw.
                    Thread.Sleep(300);
                }
            }
            

            // Deletes type-library (.tlb) files using the folder listing taken before the helpers
            // ran, so files a helper created are not seen.
            foreach(string file in currentfiles)
            {
                if(file.ToLower().EndsWith(".tlb"))
                {
                    try
                    {
                        File.Delete(file);
                    }
                    catch(Exception excp)
                    {
                    }
                }
            }

            try
            {

                // GetProcessesByName takes a name without the ".exe" extension, so "Gaming
                // Assistant" matches "Gaming Assistant.exe". Running instances are stopped first,
                // so that they no longer hold files in the folders deleted below.
                Process[] ps=Process.GetProcessesByName(appName);
                if(ps.Length>0)
                {
                    foreach(Process p in ps)
                    {
                        p.Kill();
                        p.WaitForExit();
                    }
                }
                // The folder deletes are recursive and skip absent folders. They share one try
                // with the shortcut removal, so a failure in either delete skips every step after
                // it.
                DeleteDir(installSettingDir);
                DeleteDir(appPath);
                appDelShortcut(appName);
                

            }
            catch(Exception exc)
            {
            }

            base.OnBeforeUninstall(savedState);
        }

        public override void Commit(IDictionary savedState)
        {
            base.Commit(savedState);
        }

        public override void Rollback(IDictionary savedState)
        {
            base.Rollback(savedState);
        }
       
       

        #endregion

        #region

       
        /// <summary>
        /// True when the current Windows identity is in the built-in Administrators role. Under UAC
        /// this reflects the process token, so an unelevated administrator reports false.
        /// </summary>
        private bool IsAdmin()
        {
            WindowsIdentity current=WindowsIdentity.GetCurrent();
            WindowsPrincipal windowsPrincipal=new WindowsPrincipal(current);
            return windowsPrincipal.IsInRole(WindowsBuiltInRole.Administrator);
        }

        /// <summary>
        /// Deletes recursively, only when the folder exists; other errors go to the caller.
        /// </summary>
        private static void DeleteDir(string path)
        {
            if(Directory.Exists(path))
            {
                Directory.Delete(path,true);
            }
        }

        /// <summary>
        /// Appends one line, creating the file if it is absent, and lets other readers open the
        /// file meanwhile. Failures while opening or writing are swallowed.
        /// </summary>
        private void write_file(string filePath,string message)
        {
            Stream fs=null;
            StreamWriter sw=null;
            try
            {
                fs=new FileStream(filePath,FileMode.Append,FileAccess.Write,FileShare.Read);
                sw=new StreamWriter(fs);
                sw.WriteLine(message);
                sw.Flush();
            }
            catch
            {
            }
            finally
            {
                if(sw!=null)
                {
                    // Closing the writer also closes fs, so the later Close on fs has nothing left
                    // to release.
                    sw.Close();
                    sw=null;
                }

                if(fs!=null)
                {
                    fs.Close();
                    fs=null;
                }
            }
        }

        //GamingAssistantXML.xml
        private static void default_action()
        {
            // Calls SetAutoRun with the app path, the XML template name and the placeholder key.
            // It gathers SetAutoRun's error text or any exception message into str, and on error
            // it overwrites SetAutoRunError.txt in the install folder with that text.
            string str=null;
            bool isError=false;
            try
            {
                string errorMessage=null;
                if(!SetAutoRun(installRootPath+@"\Gaming Assistant.exe",@"GamingAssistantXML.xml","GamingAssistantPath",
                    appName,ref errorMessage))
                {
                    isError=true;
                    // str starts as null; += on a null string yields just the appended text.
                    str+=errorMessage;
                }
            }
            catch(Exception ex)
            {
                isError=true;
                str+=ex.Message;
            }
            finally
            {
                if(isError)
                {
                    StreamWriter sw=new StreamWriter(installRootPath+@"\SetAutoRunError.txt");
                    sw.WriteLine(str);
                    sw.Flush();
                    sw.Close();
                    sw=null;
                }
            }
        }
        #endregion

        #region
        /// <summary>
        /// Reads the XML template from the install folder and replaces every occurrence of keyStr
        /// with filePath, so "GamingAssistantPath" becomes the full program path. It then stops any
        /// running task of the same name and registers the XML under taskName in the root folder to
        /// run with the interactive user's token. Returns true only after registration succeeds;
        /// otherwise it appends a reason to errorMessage.
        /// </summary>
        public static bool SetAutoRun(string filePath,string taskXMLPath,string keyStr,string taskName,
            ref string errorMessage)
        {
            bool rtnStatus=false;
            //-- AutoRun
            if(File.Exists(installRootPath+@"\"+taskXMLPath)==true)
            {
                try
                {
                    StreamReader ObjReader=new StreamReader(installRootPath+@"\"+taskXMLPath);
                    string xmlString=ObjReader.ReadToEnd();
                    ObjReader.Close();

                    //replace gamingassistant path
                    xmlString=xmlString.Replace(keyStr,filePath);

                    using(TaskService taskSchs=new TaskService())
                    {
                        TaskFolder taskScheFlder=taskSchs.RootFolder;
                        Task task=null;
                        try
                        {
                            // Either a null result or an exception from the lookup leads on to
                            // registration.
                            task=taskScheFlder.Tasks[taskName];
                            if(task!=null)
                            {
                                task.Stop();
                            }
                        }
                        catch
                        {
                        }
                        // CreateOrUpdate replaces a task of the same name, so running the install
                        // again does not fail on a duplicate.
                        task=taskScheFlder.RegisterTask(taskName,xmlString,
                            TaskCreation.CreateOrUpdate,null,null,TaskLogonType.InteractiveToken,null);
                    }
                    rtnStatus=true;
                }
                catch(Exception ex)
                {
                    errorMessage+="RegisterTask get error : "+ex.Message;
                }
            }
            else
            {
                errorMessage+=taskXMLPath+" not exist!!";
            }
            return rtnStatus;
        }
       
        private void appShortcutToDesktop(string linkName,string filePath)
        {
            string deskTopDir=Environment.GetFolderPath(Environment.SpecialFolder.CommonDesktopDirectory);

            using(StreamWriter writer=new StreamWriter(deskTopDir+@"\"+linkName+".url"))
            {
                writer.WriteLine("[InternetShortcut]");
                writer.WriteLine("URL=file:///"+filePath);
                writer.WriteLine("IconIndex=0");
                string icon=filePath.Replace('\\','/');
                writer.WriteLine("IconFile="+icon);
                writer.Flush();
            }
        }

        /// <summary>
        /// Deletes the .url file that appShortcutToDesktop writes, ignoring any error.
        /// </summary>
        private void appDelShortcut(string linkName)
        {
            string desktopDir=Environment.GetFolderPath(Environment.SpecialFolder.CommonDesktopDirectory);

            try
            {
                System.IO.File.Delete(desktopDir+"\\"+linkName+".url");
            }
            catch
            {
                // Nothing
            }
        }

        #endregion
    }
}
