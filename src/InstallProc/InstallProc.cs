/*
 * Runs a whole installation. It lists and downloads the installation folder into a temporary
 * folder, then walks the Exception steps of the downloaded install data file. Each step goes to
 * ExceptionDispatcher, and whatever WebCommunicator's list holds afterwards is downloaded before
 * the next step. installation_running is 1 while a run is in progress and is reset to 0 however
 * the run ends. The class also builds SQL connection strings and writes them into a config file.
 */
using ActionFileProcessor;
using System;
using System.Data.SqlClient;
using System.Xml.Linq;

namespace IntegraInstaller.InstallProc
{
    static class InstallProc
    {
        public static int installation_running = 0;

        private static string InstallDir
        {
            get { return Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\IntegraINSTALL\\"; }
        }

        public static string TemporaryDir
        {
            get { return InstallDir + "temporary\\"; }
        }

        public static string getCorrectProgramFiles()
        {
            // On a 64-bit system, ProgramW6432 names the native Program Files folder even for a
            // 32-bit process.
            if (Environment.Is64BitOperatingSystem)
                return Environment.GetEnvironmentVariable("ProgramW6432") + "\\";
            return Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles) + "\\";
        }

        public static void InitInstallProc()
        {
            installation_running = 1;
            try
            {
                ConnectionData.mainFolderPath = getCorrectProgramFiles() + "Garrino Ing\\";
                Console.WriteLine("InstallProc: downloading installation data");
                // The files go under InstallDir + "temporary\\", which is TemporaryDir, so the
                // install data file loaded below lands there. A failed listing leaves one empty
                // item whose download throws, which ends the run.
                WebCommunicator.createListOfFiles(ConnectionData.FtpInstallationRoot, "temporary", InstallDir);
                if (!downloadListedFiles())
                    return;

                // each step, then what it listed; a step or a download that fails ends the install
                foreach (var exception in XDocument.Load(TemporaryDir + ConnectionData.InstallDataProcFile).Root.Elements("Exception"))
                {
                    // Short-circuiting means the download runs only after the step succeeds.
                    if (!ExceptionDispatcher.Handle(exception) || !downloadListedFiles())
                        return;
                }
                Console.WriteLine("InstallProc: installation finished");
            }
            catch (Exception e)
            {
                ExceptionLogging.SendErrorToText(e);
            }
            finally
            {
                // This runs on the early returns too, not only when an exception is caught.
                installation_running = 0;
            }
        }

        private static bool downloadListedFiles()
        {
            // Folders must exist first, because WebClient.DownloadFile does not create them.
            WebCommunicator.createDirs();
            return WebCommunicator.DownloadAll();
        }

        public static string getConnString(string template_type, string db_server_name, string db_username, string db_password)
        {
            // The builder quotes values as needed, so a password containing ';' survives.
            var builder = new SqlConnectionStringBuilder();
            builder.DataSource = db_server_name;
            builder.InitialCatalog = template_type;
            builder.UserID = db_username;
            builder.Password = db_password;
            return builder.ConnectionString;
        }

        public static void changeConnStrings(string connString, string path)
        {
            try
            {
                var config = XDocument.Load(path);
                // Only add elements under a top-level connectionStrings are rewritten, all to the
                // same string. Errors are logged, not rethrown, so the caller cannot see a
                // failure.
                foreach (var add in config.Root.Elements("connectionStrings").Elements("add"))
                    add.SetAttributeValue("connectionString", connString);
                config.Save(path);
            }
            catch (Exception e)
            {
                ExceptionLogging.SendErrorToText(e);
            }
        }
    }
}
