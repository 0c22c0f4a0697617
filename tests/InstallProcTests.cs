/*
 * Runs the installer against the served tree and checks what the steps leave behind. A full run
 * must install the updater, write a desktop shortcut whose first line names an existing target,
 * remove an older shortcut and log no error. Deleting the served updater folder must stop the run
 * with a logged error.
 */
using ActionFileProcessor;
using System.IO;
using System.Xml.Linq;
using Xunit;

namespace IntegraInstaller.Tests
{
    [Collection("FTP")]
    public class InstallProcTests : InstallerTest
    {
        [Fact]
        public void InstallRunsEveryStepOfSetupXml()
        {
            // This shortcut exists before the run, so the test can see a step delete it.
            File.WriteAllText(Desktop + "IntegraCAD_2016.lnk", "old shortcut");

            InstallProc.InstallProc.InitInstallProc();

            var updater = ProgramFiles + "Garrino Ing/IntegraUPDATE/";
            Assert.True(File.Exists(updater + "IntegraUPDATE.exe"));
            Assert.True(File.Exists(updater + "lang/hr.xml"));
            var target = File.ReadAllLines(Desktop + "IntegraUPDATE.lnk")[0];
            Assert.EndsWith("IntegraUPDATE.exe", target);
            Assert.True(File.Exists(target));
            Assert.False(File.Exists(Desktop + "IntegraCAD_2016.lnk"));
            Assert.DoesNotContain("Exception Details", Logs());
            Assert.Equal(0, InstallProc.InstallProc.installation_running);
        }

        [Fact]
        public void InstallStopsWhenUpdaterFolderIsMissing()
        {
            // Served is the server's root, so removing this folder makes a later listing or
            // download fail.
            Directory.Delete(Served + "/integracad/update", true);

            InstallProc.InstallProc.InitInstallProc();

            Assert.False(File.Exists(Desktop + "IntegraUPDATE.lnk"));
            Assert.Contains("Exception Details", Logs());
            Assert.Equal(0, InstallProc.InstallProc.installation_running);
        }

        [Fact]
        public void StartMenuShortcutMakesNoDesktopShortcut()
        {
            ConnectionData.mainFolderPath = ProgramFiles + "Garrino Ing\\IntegraUPDATE\\";
            // The step runs without InitInstallProc, so mainFolderPath must be set by hand.
            var step = XElement.Parse("<Exception><Name>shortcut_startmenu</Name><Items><Item>.\\IntegraUPDATE.exe</Item></Items></Exception>");

            Assert.True(ExceptionDispatcher.Handle(step));
            Assert.False(File.Exists(Desktop + "IntegraUPDATE.lnk"));

            // Renaming the same element keeps its Items, so only the shortcut kind changes.
            step.Element("Name").Value = "shortcut";
            Assert.True(ExceptionDispatcher.Handle(step));
            Assert.True(File.Exists(Desktop + "IntegraUPDATE.lnk"));
        }
    }
}
