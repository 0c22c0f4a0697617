/*
 * Checks the database setup step and the INI editor it relies on. The step test runs it with four
 * items and expects false with a Win32Exception logged, so the setup is fetched and prepared but
 * cannot run here. It checks that only this machine's bitness was fetched and that the INI gained
 * the instance name, instance id, service account and admin account. The editor test checks that
 * reads and writes stay inside one section.
 */
using ActionFileProcessor;
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace IntegraInstaller.Tests
{
    [Collection("FTP")]
    public class SqlExpressTests : InstallerTest
    {
        [Fact]
        public void SqlExpressStepPreparesThisBitnessAndLogsTheFailedSetup()
        {
            ConnectionData.mainFolderPath = ProgramFiles + "Garrino Ing\\";
            var step = XElement.Parse("<Exception><Name>InstallSqlExpr2014</Name><Path>integracad/sql/SqlExpr2014/</Path>"
                + "<Items><Item>integra</Item><Item>secret</Item><Item>IntegraCAD</Item><Item>INTEGRA</Item></Items></Exception>");

            Assert.False(ExceptionDispatcher.Handle(step));

            // Files are named x64 or x86, so a 32-bit system gives "86".
            var bit = Environment.Is64BitOperatingSystem ? "64" : "86";
            var folder = InstallProc.InstallProc.TemporaryDir + "SqlExpr2014";
            Assert.Equal(new[] { "ConfigurationFile_x" + bit + ".ini", "SqlExpr_x" + bit + ".exe" },
                Directory.GetFiles(folder).Select(Path.GetFileName).OrderBy(name => name));
            var ini = File.ReadAllLines(folder + "/ConfigurationFile_x" + bit + ".ini");
            Assert.Contains("SQLSYSADMINACCOUNTS=\"" + Environment.MachineName + "\\" + Environment.UserName + "\"", ini);
            Assert.Contains("INSTANCENAME=\"INTEGRA\"", ini);
            Assert.Contains("INSTANCEID=\"INTEGRA\"", ini);
            Assert.Contains("SQLSVCACCOUNT=\"NT Service\\MSSQL$INTEGRA\"", ini);
            Assert.Contains("Win32Exception", Logs());
        }

        [Fact]
        public void ConfigurationFileHandlerReadsAndChangesOnlyItsSection()
        {
            var ini = Root + "/ConfigurationFile.ini";
            File.WriteAllLines(ini, new[] { "[OPTIONS]", "INSTANCENAME=\"SQLEXPRESS\"", "", "[OTHER]", "SAPWD=\"old\"" });
            var handler = new ConfigurationFileHandler();

            Assert.Equal("SQLEXPRESS", handler.readValue(ini, "OPTIONS", "INSTANCENAME"));
            // SAPWD is absent from OPTIONS, so it is inserted after the blank line, before
            // [OTHER], while OTHER's SAPWD stays "old".
            handler.changeValue(ini, "OPTIONS", "SAPWD", "\"new\"");

            Assert.Equal(new[] { "[OPTIONS]", "INSTANCENAME=\"SQLEXPRESS\"", "", "SAPWD=\"new\"", "[OTHER]", "SAPWD=\"old\"" }, File.ReadAllLines(ini));
            Assert.Equal("new", handler.readValue(ini, "OPTIONS", "SAPWD"));
            Assert.Equal("old", handler.readValue(ini, "OTHER", "SAPWD"));
        }
    }
}
