/*
 * Appends error reports and progress notices to one log file per calendar day, named
 * install_dd-MM-yy.log, inside ConnectionData.mainFolderPath. Both methods create the folder and
 * the file when needed, append a block framed by dashed lines with the current time, and catch any
 * exception raised while writing. For that reason mainFolderPath must be set before either method
 * is called, so the log goes to the intended folder.
 */
using IntegraInstaller;
using System;
using System.IO;

namespace IntegraInstaller
{
    public static class ExceptionLogging
    {
        /// <summary>
        /// These static fields are overwritten on every SendErrorToText call and are only read
        /// while that call builds its entry.
        /// </summary>
        private static string ErrorlineNo, Errormsg, extype, ErrorLocation;

        public static void SendErrorToText(Exception ex)
        {
            var line = Environment.NewLine + Environment.NewLine;
            ErrorlineNo = ex.StackTrace.Substring(ex.StackTrace.Length - 7, 7);
            Errormsg = ex.GetType().Name.ToString();
            extype = ex.GetType().ToString();
            ErrorLocation = ex.Message.ToString();

            try
            {
                // The dd-MM-yy date in the name starts a new file each day; entries from the same
                // day share one file.
                var filepath = String.Format($"{ConnectionData.mainFolderPath}\\install_{DateTime.Today.ToString("dd-MM-yy")}.log");

                if (!Directory.Exists(ConnectionData.mainFolderPath))
                {
                    Directory.CreateDirectory(ConnectionData.mainFolderPath);
                }
                if (!File.Exists(filepath))
                {
                    // Dispose releases the handle from File.Create so that AppendText can open the
                    // same file immediately after.
                    File.Create(filepath).Dispose();
                }
                using (var sw = File.AppendText(filepath))
                {
                    var sb = "Log Written Date: " + DateTime.Now.ToString()
                    + line + "Error Line No : " + ErrorlineNo
                    + line + "Error Message: " + Errormsg
                    + line + "Exception Type: " + extype
                    + line + "Error Location : " + ErrorLocation
                    + line;

                    sw.WriteLine("-----------Exception Details on  " + DateTime.Now.ToString() + "-----------------");
                    sw.WriteLine("-------------------------------------------------------------------------------------");
                    sw.WriteLine(line);
                    sw.WriteLine(sb);
                    sw.WriteLine("--------------------------------*End*------------------------------------------");
                    sw.WriteLine(line);
                    sw.Flush();
                    sw.Close();
                }
            }
            catch (Exception e)
            {
                e.ToString();
            }
        }

        // log msg
        public static void NotifyActionToText(string action)
        {
            var line = Environment.NewLine + Environment.NewLine;
            try
            {
                // Uses the same daily file as SendErrorToText, so notifications and error reports
                // interleave in one log.
                var filepath = String.Format($"{ConnectionData.mainFolderPath}\\install_{DateTime.Today.ToString("dd-MM-yy")}.log");

                if (!Directory.Exists(ConnectionData.mainFolderPath))
                {
                    Directory.CreateDirectory(ConnectionData.mainFolderPath);
                }
                if (!File.Exists(filepath))
                {
                    File.Create(filepath).Dispose();
                }
                using (var sw = File.AppendText(filepath))
                {
                    
                    sw.WriteLine("-------------------------------------------------------------------------------------");
                    var sb = "Log Written Date: " + DateTime.Now.ToString()
                    + line
                    + "Action : " + action;
                    sw.WriteLine("-----------Notification on  " + DateTime.Now.ToString() + "-----------------");
                    sw.WriteLine("-------------------------------------------------------------------------------------");
                    sw.WriteLine(line);
                    sw.WriteLine(sb);
                    sw.WriteLine("--------------------------------*End*------------------------------------------");
                    sw.WriteLine(line);
                    sw.Flush();
                    sw.Close();
                }
            }
            catch (Exception e)
            {
                e.ToString();
            }
        }
    }
}
