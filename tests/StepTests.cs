/*
 * Runs two steps directly through ExceptionDispatcher against files laid out in the test's own
 * Program Files. ChangeConnString must rewrite every connection string of a config file from its
 * four items and leave other sections as they were. UnpackCAB must unpack a whole archive, or one
 * named file into a chosen folder, and must fail on an archive that is not there.
 */
using ActionFileProcessor;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace IntegraInstaller.Tests
{
    [Collection("FTP")]
    public class StepTests : InstallerTest
    {
        [Fact]
        public void ChangeConnStringRewritesEveryConnectionString()
        {
            ConnectionData.mainFolderPath = ProgramFiles + "Garrino Ing\\";
            // The config is created under the main folder, where the step's relative Path points.
            var config = Directory.CreateDirectory(ProgramFiles + "Garrino Ing/IntegraCAD").FullName + "/IntegraCAD.exe.config";
            File.WriteAllText(config, "<configuration><appSettings><add key=\"lang\" value=\"hr\" /></appSettings><connectionStrings>"
                + "<add name=\"main\" connectionString=\"old\" /><add name=\"archive\" connectionString=\"old\" /></connectionStrings></configuration>");
            // The items are server, user, password and database, in that order. "pa;ss" checks
            // that a separator inside a value survives quoting.
            var step = XElement.Parse("<Exception><Name>ChangeConnString</Name><Path>IntegraCAD\\IntegraCAD.exe.config</Path>"
                + "<Items><Item>vm\\INTEGRA</Item><Item>integra</Item><Item>pa;ss</Item><Item>IntegraCAD</Item></Items></Exception>");

            Assert.True(ExceptionDispatcher.Handle(step));

            var doc = XDocument.Load(config);
            var connStrings = doc.Descendants("connectionStrings").Elements("add")
                .Select(add => new SqlConnectionStringBuilder((string)add.Attribute("connectionString"))).ToList();
            Assert.Equal(2, connStrings.Count);
            Assert.All(connStrings, connString =>
            {
                Assert.Equal("vm\\INTEGRA", connString.DataSource);
                Assert.Equal("IntegraCAD", connString.InitialCatalog);
                Assert.Equal("integra", connString.UserID);
                Assert.Equal("pa;ss", connString.Password);
            });
            // appSettings also holds an add element; it must be untouched, since only
            // connectionStrings entries are rewritten.
            Assert.Equal("<appSettings><add key=\"lang\" value=\"hr\" /></appSettings>", doc.Root.Element("appSettings").ToString(SaveOptions.DisableFormatting));
        }

        [Fact]
        public void UnpackCabUnpacksEveryFileOrTheNamedOneAndFailsOnAMissingArchive()
        {
            ConnectionData.mainFolderPath = ProgramFiles + "Garrino Ing\\";
            // UnpackCAB reads archives from TemporaryDir, so they are copied there first.
            Directory.CreateDirectory(InstallProc.InstallProc.TemporaryDir);
            foreach (var cab in new[] { "program.cab", "database.cab" })
                File.Copy(Path.Combine(Data, "cab", cab), InstallProc.InstallProc.TemporaryDir + cab);

            // With the second and third items empty, the whole archive goes into the folder named
            // by the fourth.
            Assert.True(ExceptionDispatcher.Handle(XElement.Parse("<Exception><Name>UnpackCAB</Name>"
                + "<Items><Item>program.cab</Item><Item></Item><Item></Item><Item>IntegraCAD</Item></Items></Exception>")));
            Assert.Equal("main program\n", File.ReadAllText(ProgramFiles + "Garrino Ing/IntegraCAD/program.exe"));
            Assert.Equal("help text\n", File.ReadAllText(ProgramFiles + "Garrino Ing/IntegraCAD/help.txt"));

            // Here "IntegraCAD" and "mdf" select IntegraCAD.mdf, and "Data\" is the target folder
            // under the main folder; the folder must end up holding only that file.
            Assert.True(ExceptionDispatcher.Handle(XElement.Parse("<Exception><Name>UnpackCAB</Name>"
                + "<Items><Item>database.cab</Item><Item>IntegraCAD</Item><Item>mdf</Item><Item>Data\\</Item></Items></Exception>")));
            Assert.Equal(new[] { "IntegraCAD.mdf" }, Directory.GetFiles(ProgramFiles + "Garrino Ing/Data").Select(Path.GetFileName));
            Assert.Equal("template data\n", File.ReadAllText(ProgramFiles + "Garrino Ing/Data/IntegraCAD.mdf"));

            // A missing archive must make the step fail, not pass silently.
            Assert.False(ExceptionDispatcher.Handle(XElement.Parse("<Exception><Name>UnpackCAB</Name>"
                + "<Items><Item>missing.cab</Item><Item></Item><Item></Item><Item>IntegraCAD</Item></Items></Exception>")));
        }
    }
}
