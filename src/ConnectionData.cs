/*
 * Static settings shared across the installer: mainFolderPath and Executable_file are set inside
 * the assembly at run time, while the FTP values locate the installation folder and its setup.xml;
 * FtpRoot comes from INSTALLER_FTP_ROOT when that variable exists.
 */
namespace IntegraInstaller
{
    class ConnectionData
    {
        public static string mainFolderPath { get; internal set; }
        public static string Executable_file { get; internal set; } = null;

        public static string FtpUser { get; } = "installer";
        public static string FtpPass { get; } = "<FTP_PASSWORD>";
        public static string FtpRoot { get; } = System.Environment.GetEnvironmentVariable("INSTALLER_FTP_ROOT") ?? "ftp://files.example/";
        public static string FtpInstallationRoot { get; } = "integracad/install/IntegraCAD_2017/";
        public static string InstallDataProcFile { get; } = "setup.xml";
    }
}
