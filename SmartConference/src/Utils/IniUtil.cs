/*
 * Reads and writes the program's INI settings with plain line handling. The static constructor
 * creates the user folder on first use, so every path under userInitializationPath can be written.
 * IniWritevalue edits one key in place and rewrites the file. ReadSection returns a section's keys
 * and values, which ReadNameAndLang and the UI string lookup build on.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace SmartConference.Utils
{
    public static class IniUtil
    {
        /// <summary>
        /// The program's folder in the user's data, ending with a separator.
        /// </summary>
        public static string userInitializationPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "SmartConference") + Path.DirectorySeparatorChar;

        static IniUtil()
        {
            Directory.CreateDirectory(userInitializationPath);
        }

        /// <summary>
        /// Sets key=value in the section, creating the file and the section when needed.
        /// </summary>
        public static void IniWritevalue(string path, string section, string key, string value)
        {
            List<string> lines = File.Exists(path) ? File.ReadAllLines(path).ToList() : new List<string>();
            // The header must match the whole line exactly, and a missing section is appended at
            // the end.
            int start = lines.IndexOf("[" + section + "]");
            if (start < 0)
            {
                lines.Add("[" + section + "]");
                start = lines.Count - 1;
            }
            int end = start + 1;
            // The section runs up to the next line starting with [ or to the end of the file.
            while (end < lines.Count && !lines[end].StartsWith("["))
            {
                end++;
            }
            // Keys are matched trimmed, before the first =; e.g. in [Initialization], username=li,
            // lang=en-US, setting lang finds index 2 and replaces that line, while a new key goes
            // in at the section's end, ahead of the next section.
            int old = lines.FindIndex(start + 1, end - start - 1, line => line.Split('=')[0].Trim() == key);
            if (old >= 0)
            {
                lines[old] = key + "=" + value;
            }
            else
            {
                lines.Insert(end, key + "=" + value);
            }
            File.WriteAllLines(path, lines);
        }

        /// <summary>
        /// username, lang and isRecord of the saved settings; null before they are first saved.
        /// </summary>
        public static Dictionary<string, string> ReadNameAndLang()
        {
            string path = userInitializationPath + "initialization.ini";
            if (!File.Exists(path))
            {
                // Null, not an empty map, when no settings were ever saved; initCongfig takes this
                // as the sign to use its defaults.
                return null;
            }
            return ReadSection(path, "Initialization");
        }

        internal static Dictionary<string, string> ReadSection(string path, string section)
        {
            var values = new Dictionary<string, string>();
            bool inSection = false;
            foreach (var line in File.ReadAllLines(path))
            {
                if (line.StartsWith("["))
                {
                    // Each header line switches reading on or off, so keys come only from the
                    // named section, and a missing section gives an empty map.
                    inSection = line.Trim() == "[" + section + "]";
                }
                else if (inSection && line.Contains("="))
                {
                    int split = line.IndexOf('=');
                    // The value is everything after the first =, so it may itself contain =, and a
                    // repeated key keeps its last value.
                    values[line.Substring(0, split).Trim()] = line.Substring(split + 1).Trim();
                }
            }
            return values;
        }
    }
}
