/*
 * Keeps one static list of files to fetch from the FTP server. createListOfFiles fills it by
 * walking a remote folder tree, createDirs makes the matching local folders, and DownloadAll
 * fetches every entry. Each listing replaces the list, so callers must list, create folders and
 * download in that order. The list is emptied only after a fully successful download.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;

namespace IntegraInstaller.InstallProc
{
    static class WebCommunicator
    {
        private static List<FileItem> files = new List<FileItem>();

        public static List<FileItem> createListOfFiles(string path, string folderName, string destination)
        {
            // Entries left from an earlier listing are dropped.
            files = new List<FileItem>();
            try
            {
                addFiles(path, destination + folderName + "\\");
            }
            catch (Exception e)
            {
                ExceptionLogging.SendErrorToText(e);
                // The partial listing is discarded. createDirs skips the empty item because its
                // destination is null, but DownloadAll fails on it, so the error shows up as a
                // failed download.
                files = new List<FileItem> { new FileItem() };
            }
            return files;
        }

        private static void addFiles(string path, string destination)
        {
            // path is relative to FtpRoot; a folder path ends in "/" so that names can be
            // appended.
            var request = (FtpWebRequest)WebRequest.Create(ConnectionData.FtpRoot + path);
            request.Credentials = new NetworkCredential(ConnectionData.FtpUser, ConnectionData.FtpPass);
            request.Method = WebRequestMethods.Ftp.ListDirectoryDetails;
            string[] lines;
            using (var reader = new StreamReader(request.GetResponse().GetResponseStream()))
                lines = reader.ReadToEnd().Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
            foreach (var line in lines)
            {
                // unix listing: permissions, links, owner, group, size, month, day, time, name
                var name = line.Split(new[] { ' ' }, 9, StringSplitOptions.RemoveEmptyEntries)[8];
                // Entries whose permissions start with 'd' are folders and are walked recursively;
                // everything else is queued as a file.
                if (line.StartsWith("d"))
                    addFiles(path + name + "/", destination + name + "\\");
                else
                    files.Add(new FileItem { path = path + name, destination = destination + name });
            }
        }

        public static void createDirs()
        {
            foreach (var file in files.Where(file => file.destination != null))
                Directory.CreateDirectory(Path.GetDirectoryName(file.destination));
        }

        public static void deleteFromFiles(FileItem item)
        {
            files.Remove(item);
        }

        public static bool DownloadAll()
        {
            try
            {
                using (var client = new WebClient())
                {
                    client.Credentials = new NetworkCredential(ConnectionData.FtpUser, ConnectionData.FtpPass);
                    foreach (var file in files)
                    {
                        Console.WriteLine("Downloading " + file.path);
                        client.DownloadFile(ConnectionData.FtpRoot + file.path, file.destination);
                    }
                }
                // The list is cleared only when every download succeeded; after a failure it keeps
                // all its entries.
                files = new List<FileItem>();
                return true;
            }
            catch (Exception e)
            {
                ExceptionLogging.SendErrorToText(e);
                return false;
            }
        }
    }
}
