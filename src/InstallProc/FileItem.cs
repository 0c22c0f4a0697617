namespace IntegraInstaller.InstallProc
{
    class FileItem
    {
        // remote path, relative to ConnectionData.FtpRoot
        public string path { get; set; }
        // local file it is saved to
        public string destination { get; set; }
    }
}
