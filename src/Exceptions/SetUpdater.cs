/*
 * Points the shared ConnectionData.mainFolderPath at an update folder under the program-files
 * base. It then asks WebCommunicator for a file list built from the first Path element and reports
 * success from that list. ShortcutStrategy and UnpackCAB read the same mainFolderPath, so running
 * this handler first makes their shortcuts and unpacked files target the update folder.
 */
using ActionFileProcessor;
using IntegraInstaller.Exceptions;
using IntegraInstaller.InstallProc;
using System;
using System.IO;
using System.IO.Packaging;
using System.Linq;
using System.Xml.Linq;

namespace IntegraInstaller.Exceptions
{
    class SetUpdater : ExceptionStrategy
    {
        
        public bool Handle(XElement exceptions)
        {
            var Path = exceptions.Descendants("Path").First().Value.ToString();
            var PathDir = Path.Split('/');
            var exps = exceptions.Descendants("Items");
            var exitIfError = exps.Descendants("Item").First().Value.ToString();
            var createFolder = exps.Descendants("Item").ElementAt(1).Value.ToString();
            var alwaysExecute = exps.Descendants("Item").ElementAt(2).Value.ToString();
            var ProgramFiles = InstallProc.InstallProc.getCorrectProgramFiles() + @"Garrino Ing\";
            // The folder ends in a backslash, so callers append names directly.
            ConnectionData.mainFolderPath = ProgramFiles + @"IntegraUPDATE\";
           
            Console.WriteLine("Searching files");
            // Download Application list
          
            var files = WebCommunicator.createListOfFiles(Path, "IntegraUPDATE", ProgramFiles);

            // ElementAt(0) throws on an empty list; otherwise success depends only on the first
            // entry having a non-null path.
            if (files.ElementAt(0).path != null)
            {
                foreach (FileItem file in files)
                {
                    if (file.path.Contains("installed_application.xml"))
                    {
                        break;
                    }
                }

                return true;
            }
            return false;
        }
    }
}
