/*
 * For each Items element, creates Windows .lnk shortcuts to a file under
 * ConnectionData.mainFolderPath. They go in the common Start Menu, the desktop or both, depending
 * on the caller string given at construction. Errors while creating a shortcut are only printed,
 * and Handle still returns true.
 */
using ActionFileProcessor;
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using IntegraInstaller.InstallProc;
using System.Windows;
using IWshRuntimeLibrary;

namespace IntegraInstaller.Exceptions
{
    class ShortcutStrategy : ExceptionStrategy
    {
        /// <summary>
        /// Matched by substring: a caller containing "desktop" skips the Start Menu, one containing
        /// "startmenu" skips the desktop, and any other caller gets both.
        /// </summary>
        private string Caller;
        private string ProgramFiles = InstallProc.InstallProc.getCorrectProgramFiles() + @"Garrino Ing\";
        public ShortcutStrategy(string caller) {
            this.Caller = caller;
        }
        public bool Handle(XElement exceptions)
        {
            var MainPath = ConnectionData.mainFolderPath;
            var exps = exceptions.Descendants("Items");
            foreach (var exp in exps)
            {
                // Drops the first two characters of the Item text, e.g. "./App.exe" becomes
                // "App.exe".
                var shortcutName = exp.Descendants("Item").First().Value.ToString().Substring(2);
                var shortcutFullPath = MainPath + @"\" + shortcutName;
                if (!Caller.Contains("desktop")) {
                    //Ceate startmenu folder shortcut
                    CreateShortcut(shortcutName, shortcutFullPath, Environment.GetFolderPath(System.Environment.SpecialFolder.CommonStartMenu));
                }
                if (!Caller.Contains("startmenu")) {
                    // Create desktop shortcut
                    CreateShortcut(shortcutName, shortcutFullPath, Environment.GetFolderPath(System.Environment.SpecialFolder.Desktop));
                }
                
            }
            
            return true;
        }
        private void CreateShortcut(string name, string fullPath, string shortcutPath)
        {
            try
            {
                // Swaps the last four characters for ".lnk", e.g. "App.exe" gives "App.lnk"; a
                // name shorter than four characters throws and is caught below.
                string shortcutLocation = Path.Combine(shortcutPath,name.Substring(0, name.Length - 4) + ".lnk");
                WshShell shell = new WshShell();
                // The returned object only describes the shortcut; nothing is written until Save
                // is called.
                IWshShortcut shortcut = (IWshShortcut)shell.CreateShortcut(shortcutLocation);
                shortcut.Description = name;
                shortcut.TargetPath = fullPath;
                shortcut.Save();
            }
            catch (Exception err)
            {
                Console.WriteLine(err.Message);
            }
        }
    }
}
