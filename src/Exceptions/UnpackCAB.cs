/*
 * Extracts a CAB archive from the installer's temporary directory into
 * ConnectionData.mainFolderPath, or into a subfolder of it. It does this by running the Windows
 * expand tool through cmd.exe. Handle calls ManageCab directly on the calling thread. ManageCab
 * reads the settings, UnpackCab builds and waits on the command, and sendCommandToCmd starts the
 * process. Any failure along this path is logged and returned as false rather than thrown.
 */
using ActionFileProcessor;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using IntegraInstaller.InstallProc;

namespace IntegraInstaller.Exceptions
{
    class UnpackCAB : ExceptionStrategy
    {
        public object Locker { get { return locker; } set { locker = value; } }

        private object locker = new object();

        public bool Handle(XElement exceptions)
        {
            BackgroundWorker bkg_wrk = new BackgroundWorker();

            bkg_wrk.WorkerReportsProgress = true;

            bkg_wrk.WorkerSupportsCancellation = true;

            bkg_wrk.DoWork += new DoWorkEventHandler(bkg_wrk_DoWork);

            bkg_wrk.ProgressChanged += new ProgressChangedEventHandler(bkg_wrk_ProgressChanged);

            bkg_wrk.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bkg_wrk_RunWorkerCompleted);

            return ManageCab(exceptions);
        }


        static void bkg_wrk_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (!e.Cancelled)
            {
                if (e.Error != null)
                {
                    
                }
            }
        }

        static void bkg_wrk_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
        }

        static void bkg_wrk_DoWork(object sender, DoWorkEventArgs e)
        {
            ManageCab(e.Argument as XElement);
        }


        /// <summary>
        /// Items are read by position: 0 is the CAB name relative to TemporaryDir, 1 the target
        /// file name, 2 its extension and 3 an optional subfolder. Fewer than four Items makes
        /// ElementAt throw, which is logged and returns false.
        /// </summary>
        internal static bool ManageCab(XElement exceptions) {
            try {
                var exps = exceptions.Descendants("Items");
                var Name = exps.Descendants("Item").ElementAt(0).Value.ToString();
                var FileName = exps.Descendants("Item").ElementAt(1).Value.ToString();
                var FileExt = exps.Descendants("Item").ElementAt(2).Value.ToString();
                var Folder = exps.Descendants("Item").ElementAt(3).Value.ToString();
                // An empty Folder unpacks straight into mainFolderPath. A Folder of "bin\" gives
                // mainFolderPath + "bin\", so Folder must end with a separator.
                return UnpackCab(InstallProc.InstallProc.TemporaryDir + Name, string.IsNullOrEmpty(Folder) ? ConnectionData.mainFolderPath : ConnectionData.mainFolderPath + Folder, FileName, FileExt);
            }catch(Exception e)
            {
                ExceptionLogging.SendErrorToText(e);
            }
            return false;
        }

        internal static bool UnpackCab(String source, String destination, String FileName, String FileExt)
        {
            try
            {
                // expand needs an existing destination, so the folder is created first.
                if (!Directory.Exists(destination))
                {
                    Directory.CreateDirectory(destination);
                }
                ExceptionLogging.NotifyActionToText(string.Format("Notification: Unpacking {0} to {1}{2}.{3}",source,destination,FileName,FileExt));
                string cmd;
                // With no extension, -r -f:* extracts every file under its own name. Otherwise a
                // single file is written to destination + FileName + "." + FileExt, e.g. "C:\X\" +
                // "a" + "dll" gives "C:\X\a.dll".
                if(string.IsNullOrEmpty(FileExt))
                    cmd = string.Format("expand -r \"{0}\" -f:* \"{1}\"", StripQuotes(source), StripQuotes(destination));
                else
                    cmd = string.Format("expand \"{0}\" \"{1}{2}.{3}\"", StripQuotes(source), StripQuotes(destination), StripQuotes(FileName), StripQuotes(FileExt));
                // If the process could not be started, WaitForExit throws, and the catch below
                // turns that into false.
                using (var proc = sendCommandToCmd(cmd))
                {
                    proc.WaitForExit();//This is using the method on the instance of proc which is created with the new keyword so it will work..
                    // cmd /C returns the exit code of the command it ran, so 0 here means expand
                    // succeeded.
                    return proc.ExitCode == 0;
                }
            }
            catch (Exception err)
            {
                ExceptionLogging.SendErrorToText(err);
            }

            return false;
        }

        /// <summary>
        /// Removing double quotes keeps each value inside the quotes the command wraps around it;
        /// null passes through unchanged.
        /// </summary>
        private static string StripQuotes(string value)
        {
            return value == null ? null : value.Replace("\"", "");
        }

        /// <summary>
        /// Starts cmd.exe /C with a hidden window and logs the full command line first. It returns
        /// without waiting, so the caller must wait on and dispose the process. If Start fails, the
        /// error is logged and the unstarted process is returned; if construction fails, null is
        /// returned.
        /// </summary>
        internal static Process sendCommandToCmd(string cmd)
        {
            Process proc = null;
            try
            {
                proc = new Process();
                proc.StartInfo.FileName = @"cmd.exe";
                proc.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                proc.StartInfo.Arguments = @"/C " + cmd;
                ExceptionLogging.NotifyActionToText(string.Format("Running command: {0} {1}", proc.StartInfo.FileName, proc.StartInfo.Arguments));
                proc.Start();
            }
            catch (Exception err)
            {
                Console.WriteLine(err.Message);
                ExceptionLogging.SendErrorToText(err);
            }
            return proc;
        }

    }
}
