/*
 * Handles one XML install entry by rewriting connection strings. It reads a relative Path and four
 * Item values, builds a connection string with InstallProc.getConnString, and hands it to
 * InstallProc.changeConnStrings together with the path under ConnectionData.mainFolderPath.
 */
using IntegraInstaller.InstallProc;
using System;
using System.Linq;
using System.Xml.Linq;
using static System.Environment;

namespace IntegraInstaller
{
    class ChangeConnString : ExceptionStrategy
    {
        public bool Handle(XElement exceptions)
        {
            bool is64bit = Environment.Is64BitOperatingSystem;
            var temporaryDir = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\IntegraINSTALL\\temporary\\";
            var rootSource = InstallProc.InstallProc.getCorrectProgramFiles() + "Garrino Ing\\";

            string finalPath = exceptions.Descendants("Path").First().Value.ToString();
            var connSourceData = exceptions.Descendants("Items");
            // Items are read by position: 0 is the server, 1 the user name, 2 the password and 3
            // the template type. With fewer than four Item elements, ElementAt throws.
            string db_server_name = connSourceData.Descendants("Item").ElementAt(0).Value.ToString();
            string db_username = connSourceData.Descendants("Item").ElementAt(1).Value.ToString();
            string db_password = connSourceData.Descendants("Item").ElementAt(2).Value.ToString();
            string template_type = connSourceData.Descendants("Item").ElementAt(3).Value.ToString();

            string connString = InstallProc.InstallProc.getConnString(template_type, db_server_name, db_username, db_password);
            Console.WriteLine("ChangeConnString: changing conn string");
            // The two parts are joined with no separator, so mainFolderPath must end with a
            // backslash or Path must start with one.
            InstallProc.InstallProc.changeConnStrings(connString, ConnectionData.mainFolderPath+finalPath);

            return true;
        }
    }
}
