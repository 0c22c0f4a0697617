/*
 * For each Items element, deletes a named shortcut file from the common Start Menu folder and from
 * the current user's desktop folder, then always reports success.
 */
using ActionFileProcessor;
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using IntegraInstaller.InstallProc;
using System.Windows;
using System.Windows.Forms;

namespace IntegraInstaller.Exceptions
{
    class ShortcutDeleteStrategy : ExceptionStrategy
    {
        public bool Handle(XElement exceptions)
        {
            var UninstallPath = InstallProc.InstallProc.getCorrectProgramFiles() + exceptions.Descendants("Path").First().Value.ToString().Substring(1);
            var exps = exceptions.Descendants("Items");
            var commonStartMenu = Environment.GetFolderPath(Environment.SpecialFolder.CommonStartMenu)+@"\";
            // SpecialFolder.Desktop is the current user's desktop, not the all-users one.
            var commonDesktop = Environment.GetFolderPath(Environment.SpecialFolder.Desktop) + @"\";
            foreach (var exp in exps)
            {
                // Only the first Item of each Items element is used, and its text is taken as the
                // full file name, extension included.
                var shortcutName = exp.Descendants("Item").First().Value.ToString();
                var shortcutPath = commonStartMenu + shortcutName;
                // A shortcut missing from either folder is skipped, so running this twice does
                // nothing more.
                if (File.Exists(shortcutPath))
                {
                    File.Delete(shortcutPath);
                }
                shortcutPath = commonDesktop + shortcutName;
                if (File.Exists(shortcutPath))
                {
                    File.Delete(shortcutPath);
                }
            }

            return true;
        }
    }
}
