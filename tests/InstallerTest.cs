/*
 * Shared test scaffolding. A fixture starts a local FTP server process on a free port for the
 * whole "FTP" collection. A base class gives each test its own temporary root, points the
 * installer's folder variables at it and recopies the served files. Parallel runs are off because
 * both parts change process-wide state: environment variables, the current directory and the
 * single served folder.
 */
using IntegraInstaller;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace IntegraInstaller.Tests
{
    // Debian's pyftpdlib on 127.0.0.1, serving a copy of tests/ftp that each test lays anew;
    // it starts before ConnectionData is read and stops after the last test.
    [CollectionDefinition("FTP")]
    public class FtpServer : ICollectionFixture<FtpServer>, IDisposable
    {
        public static readonly string Served = Path.Combine(Path.GetTempPath(), "installer-ftp-" + Guid.NewGuid());
        private readonly Process server;

        public FtpServer()
        {
            // Binding port 0 lets the system pick a free port, which is read and released so the
            // server can take it.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            // This is set before ConnectionData is first used below.
            Environment.SetEnvironmentVariable("INSTALLER_FTP_ROOT", "ftp://127.0.0.1:" + port + "/");
            Directory.CreateDirectory(Served);
            server = Process.Start(new ProcessStartInfo("/usr/bin/python3",
                "-m pyftpdlib -i 127.0.0.1 -p " + port + " -u " + ConnectionData.FtpUser + " -P \"" + ConnectionData.FtpPass + "\" -d \"" + Served + "\"")
            { UseShellExecute = false, RedirectStandardError = true });
            // Reading stderr asynchronously drains the redirected pipe, so the server cannot block
            // on a full buffer.
            server.BeginErrorReadLine();
            // Polls up to 100 times, 100 ms apart, about 10 seconds in all. If the server never
            // answers, the constructor still returns and the tests fail later.
            for (int i = 0; i < 100; i++)
            {
                try
                {
                    new TcpClient("127.0.0.1", port).Close();
                    return;
                }
                catch (SocketException)
                {
                    Thread.Sleep(100);
                }
            }
        }

        public void Dispose()
        {
            server.Kill();
            server.WaitForExit();
            Directory.Delete(Served, true);
        }
    }

    // Each test gets its own Program Files, ApplicationData and desktop folders, and a fresh copy of the served files.
    public abstract class InstallerTest : IDisposable
    {
        protected static readonly string Data = AppDomain.CurrentDomain.BaseDirectory;
        protected static readonly string Served = FtpServer.Served;

        protected readonly string Root = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "installer-test-" + Guid.NewGuid())).FullName;
        protected string ProgramFiles { get { return Root + "/pf/"; } }
        protected string Desktop { get { return Root + "/desktop/"; } }

        protected InstallerTest()
        {
            // getCorrectProgramFiles reads ProgramW6432 on a 64-bit system, so installs land under
            // Root/pf. On non-Windows .NET, XDG_CONFIG_HOME and XDG_DESKTOP_DIR supply the
            // ApplicationData and Desktop folders, placing InstallDir under Root/config.
            Environment.SetEnvironmentVariable("ProgramW6432", Root + "/pf");
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Root + "/config");
            Environment.SetEnvironmentVariable("XDG_DESKTOP_DIR", Directory.CreateDirectory(Desktop).FullName);
            Environment.CurrentDirectory = Root;
            // Deleting the previous copy brings back anything an earlier test removed or changed.
            if (Directory.Exists(Served))
                Directory.Delete(Served, true);
            var source = Path.Combine(Data, "ftp");
            foreach (var file in Directory.GetFiles(source, "*", SearchOption.AllDirectories))
            {
                // The relative path is kept: source + "/integracad/update/x" becomes Served +
                // "/integracad/update/x".
                var target = Served + file.Substring(source.Length);
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(file, target);
            }
        }

        public void Dispose()
        {
            Directory.Delete(Root, true);
        }

        // every install log that ExceptionLogging wrote under this test's Program Files
        protected string Logs()
        {
            // Before anything is installed there are no logs, and an empty string lets Contains
            // checks fail cleanly.
            if (!Directory.Exists(ProgramFiles))
                return "";
            return string.Concat(Directory.GetFiles(ProgramFiles, "install_*.log", SearchOption.AllDirectories).Select(File.ReadAllText));
        }
    }
}
