// Stand-in for the Windows Script Host's COM library IWshRuntimeLibrary (there is no COM here):
// a shortcut is saved as a small text file holding its target and its description.
using System;
using System.IO;

namespace IWshRuntimeLibrary
{
    public interface IWshShortcut
    {
        string Description { get; set; }
        string TargetPath { get; set; }
        void Save();
    }

    public class WshShell
    {
        public IWshShortcut CreateShortcut(string path)
        {
            return new WshShortcut(path);
        }
    }

    class WshShortcut : IWshShortcut
    {
        private readonly string path;

        public WshShortcut(string path)
        {
            this.path = path;
        }

        public string Description { get; set; }
        public string TargetPath { get; set; }

        public void Save()
        {
            File.WriteAllText(path, TargetPath + Environment.NewLine + Description + Environment.NewLine);
        }
    }
}
