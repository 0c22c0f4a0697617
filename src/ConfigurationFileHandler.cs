/*
 * Edits one key of an INI file. It loads every line, finds the key among the lines between its
 * [section] header and the next header, and writes the whole file back. Both public methods use
 * findKey, so they agree on where a section ends.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace IntegraInstaller
{
    // reads and writes KEY=value lines of an INI file's [section], such as SQL Server's ConfigurationFile_x64.ini
    class ConfigurationFileHandler
    {
        public void changeValue(string file, string section, string key, string value)
        {
            var lines = File.ReadAllLines(file).ToList();
            int sectionEnd;
            int index = findKey(lines, section, key, out sectionEnd);
            // A missing key is inserted just before the next header, or at the end of the file,
            // after any blank line that closes the section.
            if (index < 0)
                lines.Insert(sectionEnd, key + "=" + value);
            else
                lines[index] = key + "=" + value;
            File.WriteAllLines(file, lines);
        }

        public string readValue(string file, string section, string key)
        {
            var lines = File.ReadAllLines(file).ToList();
            int sectionEnd;
            // A missing key makes findKey return -1, and indexing with it throws.
            var line = lines[findKey(lines, section, key, out sectionEnd)];
            // The value is everything after the first '=', trimmed and then stripped of double
            // quotes: INSTANCENAME="SQLEXPRESS" gives SQLEXPRESS.
            return line.Substring(line.IndexOf('=') + 1).Trim().Trim('"');
        }

        private static int findKey(List<string> lines, string section, string key, out int sectionEnd)
        {
            int start = lines.FindIndex(line => line.Trim() == "[" + section + "]") + 1;
            sectionEnd = lines.FindIndex(start, line => line.TrimStart().StartsWith("["));
            if (sectionEnd < 0)
                sectionEnd = lines.Count;
            return lines.FindIndex(start, sectionEnd - start, line => line.Split('=')[0].Trim() == key);
        }
    }
}
