/*
 * Writes a start entry with the arguments to a log file. It then clears read-only flags on all
 * files under a staging folder and a target folder, creating either folder if absent. Next it
 * copies staging into target with overwrite, removes staging, and runs a VBScript from the target
 * through the shell, waiting before it logs an end entry.
 */
using System;
using System.Linq;
using Microsoft.VisualBasic.FileIO;
using System.IO;
using System.Reflection;
using System.Diagnostics;

namespace DCOMDefaultProtocolWorkaround
{
    class Program
    {
        static void Main(string[] args)
        {
            string s = string.Format("{0} {1} {2} {3}\r\n" + "Arguments:\r\n" + "{4}\r\n", DateTime.Now.ToLongDateString(), DateTime.Now.ToLongTimeString(), "Starting", Assembly.GetExecutingAssembly().Location, string.Join(Environment.NewLine, args));
            File.AppendAllText(@"c:\CustomActionsLog.txt", s);

            var di = new DirectoryInfo(@"D:\NSInstallTemp");

            if (di.Exists)
            {
                FileInfo[] files = di.GetFiles("*", System.IO.SearchOption.AllDirectories);

                foreach (FileInfo f in files)
                {
                    // Clearing read-only lets the overwriting copy and the recursive delete
                    // replace or remove these files.
                    f.IsReadOnly = false;
                }
            }
            else
            {
                di.Create();
            }

            var di2 = new DirectoryInfo(@"D:\NSInstall");
            if (di2.Exists)
            {
                FileInfo[] files = di2.GetFiles("*", System.IO.SearchOption.AllDirectories);

                foreach (FileInfo f in files)
                {
                    f.IsReadOnly = false;
                }
            }
            else
            {
                di2.Create();
            }


            // Passing true overwrites files present in both folders, and target files absent from
            // staging are left in place.
            FileSystem.CopyDirectory(@"D:\NSInstallTemp", @"D:\NSInstall", true);

            try
            {
                // Delete failures are swallowed, so a leftover staging folder does not stop the
                // script from running.
                di.Delete(true);
            }
            catch { }

            if (File.Exists(@"D:\NSInstall\NSInstaller.vbs"))
            {

                Process process = new Process();

                process.StartInfo.FileName = @"D:\NSInstall\NSInstaller.vbs";

                // Shell execution lets Windows start the .vbs through its file association, since
                // a script is not itself an executable.
                process.StartInfo.UseShellExecute = true;
                process.Start();
                process.WaitForExit();
            }
            else
            {
                // Throwing here skips the end entry, so the log shows a start with no matching
                // end.
                throw new Exception("File Not Recognised");
            }




            s = string.Format("{0} {1} {2} {3}\r\n", DateTime.Now.ToLongDateString(), DateTime.Now.ToLongTimeString(), "Ending", Assembly.GetExecutingAssembly().Location);
            File.AppendAllText(@"c:\CustomActionsLog.txt", s);
        }
    }
}
