/*
 * Installs SQL Server Express from files listed over FTP, then attaches a database and gives a
 * login db_owner rights on it. Handle picks the folder named by Path and drops the setup files for
 * the other bitness. It downloads the rest into temporaryDir, edits the configuration .ini, runs
 * the extracted SETUP.exe and finally calls prepareDb. prepareDb reads the instance name and sa
 * password back from the same .ini, so the config edits must happen before installDB and
 * prepareDb. External programs are started through startProcess and waited on one at a time.
 */
using IntegraInstaller.InstallProc;
using System;
using System.Linq;
using System.Xml.Linq;
using System.Data.SqlClient;
using System.Diagnostics;


namespace IntegraInstaller
{
    class InstallSqlExpr2014 : ExceptionStrategy
    {
        readonly object locker = new object();
        /// <summary>
        /// The path under roaming AppData ends with a backslash, so file and folder names are
        /// appended directly.
        /// </summary>
        private string temporaryDir = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\IntegraINSTALL\\temporary\\";
        public bool Handle(XElement exceptions)
        {
            string osBit = Environment.Is64BitOperatingSystem ? "64" : "86";
            string wrongOsBit = Environment.Is64BitOperatingSystem ? "86" : "64";
            string finalPath = exceptions.Descendants("Path").First().Value.ToString();

            // get db stuff from internet
            string[] path = finalPath.ToString().Split('/');
            // Takes the second-to-last segment, so Path is expected to end with '/': for
            // "a/b/sql/" the split gives "a","b","sql","" and folderName is "sql".
            string folderName = path[path.Length - 2];

            Console.WriteLine("INSTALSQL: Searching ftp");

            var lstOfFiles = WebCommunicator.createListOfFiles(finalPath, folderName, temporaryDir);

            Console.WriteLine("INSTALSQL: Creating dirs");
            WebCommunicator.createDirs();

            FileItem fileToDelete = null;
            // Drops the setup pieces built for the other architecture from the download list; on a
            // 64-bit OS this removes the _x86 .ini and .exe.
            foreach (var el in lstOfFiles)
            {
                if (el.path.Contains("ConfigurationFile_x" + wrongOsBit + ".ini"))
                {
                    fileToDelete = el;
                    break;
                }
            }
            WebCommunicator.deleteFromFiles(fileToDelete);
            foreach (var el in lstOfFiles)
            {
                if (el.path.Contains("SqlExpr_x"+wrongOsBit+".exe"))
                {
                    fileToDelete = el;
                    break;
                }
            }
            WebCommunicator.deleteFromFiles(fileToDelete);


            Console.WriteLine("INSTALSQL: Start download");
            // Stops the whole step with false if any download fails; nothing has been installed at
            // that point.
            if (!WebCommunicator.DownloadAll())
            {
                return false;
            }
            Console.WriteLine("INSTALSQL: downloaded");
            var data = exceptions.Descendants("Items");

            // install db
            string pathToConf = temporaryDir + folderName + "\\" + "ConfigurationFile_x" + osBit + ".ini";
            // Writes the current Windows account into SQLSYSADMINACCOUNTS; prepareDb later reads
            // this value to get the server name.
            changeMachineUser(pathToConf);


            Console.WriteLine("INSTALSQL: changing instance name in config file");
            // Item 3 is the instance name here, while Items 0 to 2 below are the login, the
            // password and the database name.
            changeInstanceName(pathToConf, data.Descendants("Item").ElementAt(3).Value.ToString());
            installDB(temporaryDir + folderName + "\\" + "SqlExpr_x" + osBit + ".exe", pathToConf);


            string userName = data.Descendants("Item").ElementAt(0).Value.ToString();
            string password = data.Descendants("Item").ElementAt(1).Value.ToString();
            string dbName = data.Descendants("Item").ElementAt(2).Value.ToString();

            prepareDb(pathToConf, temporaryDir + folderName + "\\" + "database.cab", userName, password, dbName);
            return true;
        }
        public void changeMachineUser(string pathToFile)
        {
            string machineName = Environment.MachineName;
            string userName = Environment.UserName;
            ConfigurationFileHandler handler = new ConfigurationFileHandler();
            handler.changeValue(pathToFile, "OPTIONS", "SQLSYSADMINACCOUNTS", "\"" + machineName + "\\" + userName + "\"");
        }
        public void changeInstanceName(string pathToFile, string newName)
        {
            ConfigurationFileHandler handler = new ConfigurationFileHandler();
            handler.changeValue(pathToFile, "OPTIONS", "INSTANCENAME", "\"" + newName + "\"");
            handler.changeValue(pathToFile, "OPTIONS", "INSTANCEID", "\"" + newName + "\"");
            // The service account follows the instance name; for an instance named INTEGRA the
            // value becomes "NT Service\MSSQL$INTEGRA".
            handler.changeValue(pathToFile, "OPTIONS", "SQLSVCACCOUNT", "\"NT Service\\MSSQL$" + newName + "\"");
        }
        public void prepareDb(string pathToConf, string pathToDb, string userName, string password, string dbName)
        {
            Console.WriteLine("PcBrowser: prepareDB");
            string instanceName = "";
            ConfigurationFileHandler handler = new ConfigurationFileHandler();
            instanceName = handler.readValue(pathToConf, "OPTIONS", "INSTANCENAME");
            Console.WriteLine("PcBrowser: got instance name");

            // create temp direcotry
            var tmpDestination = temporaryDir + "database\\";
            System.IO.Directory.CreateDirectory(tmpDestination);
            // unpacks db in tmp directory
            copyAndUnpackCab(pathToDb, tmpDestination, dbName);
            Console.WriteLine("PcBrowser: unpacked");
            // move to the instance's DATA folder
            string pathToTempDb = System.IO.Directory.GetFiles(tmpDestination)[0];
            // The target sits under the MSSQL12.<instance> folder, and that name must match what
            // the setup created. Without an overwrite flag, File.Copy throws if the .mdf already
            // exists there.
            System.IO.File.Copy(pathToTempDb, InstallProc.InstallProc.getCorrectProgramFiles() + @"Microsoft SQL Server\MSSQL12." + instanceName + @"\MSSQL\DATA\" + dbName + ".mdf");
            Console.WriteLine("PcBrowser: copied");
            // go to SQL server and change privileg to dbo
            string dbServerName = handler.readValue(pathToConf, "OPTIONS", "SQLSYSADMINACCOUNTS").Split(new char[] { '\\' })[0];
            string connectionString =
            "Data Source=" + dbServerName + "\\" + instanceName + ";" +
            "Initial Catalog=master;" +
            " User Id=sa;" +
            " Password =" + handler.readValue(pathToConf, "OPTIONS", "SAPWD") + "; ";
            Console.WriteLine("PcBrowser: going to attach DB and create user");
            // Doubling ']' keeps a name inside its [ ] brackets, and doubling a quote keeps the
            // password inside N'...'. For example, user a]b becomes [a]]b] and password x'y
            // becomes 'x''y'.
            string sqlUser = userName.Replace("]", "]]");
            string sqlPassword = password.Replace("'", "''");
            string sqlDbName = dbName.Replace("]", "]]");
            using (SqlConnection sqlcon = new SqlConnection(connectionString))
            {
                using (SqlCommand cmd = new SqlCommand("sys.sp_attach_db", sqlcon))
                {
                    cmd.CommandType = System.Data.CommandType.StoredProcedure;
                    cmd.Parameters.AddWithValue("@dbname", dbName);
                    cmd.Parameters.AddWithValue("@filename1", InstallProc.InstallProc.getCorrectProgramFiles() + @"Microsoft SQL Server\MSSQL12." + instanceName + @"\MSSQL\DATA\" + dbName + ".mdf");
                    sqlcon.Open();
                    cmd.ExecuteNonQuery();
                    // Runs as one batch on the same open connection: it creates the server login,
                    // switches to the attached database, creates a matching user and adds it to
                    // db_owner. Any exception here leads to the shorter batch in the catch, which
                    // maps an existing user to the login and grants db_owner.
                    try
                    {
                        // for buisness type
                        SqlCommand command = new SqlCommand("CREATE LOGIN[" + sqlUser + "] " +
                        "WITH PASSWORD = N'" + sqlPassword + "', " +
                        "DEFAULT_DATABASE =[" + sqlDbName + "], " +
                        "CHECK_EXPIRATION = OFF, CHECK_POLICY = OFF " +
                        "USE [" + sqlDbName + "] " +
                        "CREATE USER[" + sqlUser + "] FOR LOGIN[" + sqlUser + "] " +
                        "USE[" + sqlDbName + "] " +
                        "ALTER ROLE[db_owner] ADD MEMBER[" + sqlUser + "]",
                        sqlcon);
                        command.ExecuteNonQuery();
                    }
                    catch
                    {
                        // for home type
                        SqlCommand command = new SqlCommand("ALTER USER[" + sqlUser + "] WITH LOGIN = [" + sqlUser + "] " +
                        "USE[" + sqlDbName + "] " +
                        "ALTER ROLE[db_owner] ADD MEMBER[" + sqlUser + "]",
                        sqlcon);
                        command.ExecuteNonQuery();
                    }

                    sqlcon.Close();
                }
            }
        }
        /// <summary>
        /// Runs the text through cmd.exe /C and returns the started process without waiting, so the
        /// caller owns and disposes it.
        /// </summary>
        public Process sendCommandToCmd(String cmd)
        {
            Process p = new Process();
            p.StartInfo = new ProcessStartInfo()
            {
                FileName = "cmd.exe",
                Arguments = "/C " + cmd
            };
            p.Start();
            return p;
        }
        /// <summary>
        /// With UseShellExecute false, fileName is run directly as an executable; every caller in
        /// this class waits for exit and disposes the process.
        /// </summary>
        private Process startProcess(string fileName, string arguments)
        {
            Process p = new Process();
            p.StartInfo = new ProcessStartInfo()
            {
                FileName = fileName,
                Arguments = arguments,
                UseShellExecute = false
            };
            p.Start();
            return p;
        }
        /// <summary>
        /// Deletes recursively; a failure is printed to the console instead of stopping the
        /// install.
        /// </summary>
        public void deleteDirectory(string extractionDir)
        {
            try
            {
                if (System.IO.Directory.Exists(extractionDir))
                {
                    System.IO.Directory.Delete(extractionDir, true);
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
            }
        }

        /// <summary>
        /// Returns false without running anything if destination is missing. destination must end
        /// with a backslash, because dbName is appended straight after it. The method returns true
        /// once expand.exe has exited.
        /// </summary>
        public bool copyAndUnpackCab(string source, string destination, string dbName)
        {
            if (!System.IO.Directory.Exists(destination))
            {
                return false;
            }

            using (Process p = startProcess("expand.exe", "\"" + source + "\" \"" + destination + dbName + ".mdf\""))
            {
                p.WaitForExit();
            }
            return true;
        }
        public void installDB(string pathToExe, string pathToConf)
        {
            Console.WriteLine("PcBrowser: starting db installation");
            string extractionDir = temporaryDir + "extraction\\";
            // prepare extraction path
            deleteDirectory(extractionDir);

            //unzip
            Console.WriteLine("PcBrowser: extracion");
            // The trailing backslash is trimmed because a backslash right before the closing quote
            // would escape that quote on the command line. For example, "...\extraction\" becomes
            // "...\extraction".
            using (Process p = startProcess(pathToExe, "/u /x:\"" + extractionDir.TrimEnd('\\') + "\""))
            {
                p.WaitForExit();
            }

            //install
            Console.WriteLine("PcBrowser: installation");
            // SETUP.exe comes from the folder extracted in the step before, so the two processes
            // must run in this order and each must finish first.
            using (Process p = startProcess(extractionDir + "SETUP.exe", "/ConfigurationFile=\"" + pathToConf + "\""))
            {
                p.WaitForExit();
            }
            Console.WriteLine("PcBrowser: end of isntallation");
        }
    }
}
