/*
 * Keeps two kinds of storage for a meeting: local files in the user's program folder, and objects
 * of one OSS bucket named in the app settings. Locally it appends dictation lines per language and
 * a timestamped meeting record, and it overwrites a working subtitle file whose path openOssFile
 * chooses and the path-less write overloads reuse. recordPath and ossFilePath are static and
 * shared by all callers. ZipOldFile archives the old dictation files and makes the next record
 * line open a new record file.
 */
using Aliyun.OSS;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;

namespace SmartConference.Utils
{
    public static class FileUtil
    {
        private static readonly string bucketName = ConfigurationManager.AppSettings["OssBucket"];
        /// <summary>
        /// The bucket and client are made from the app settings when the class is first used and
        /// shared by every call.
        /// </summary>
        private static readonly OssClient ossClient = new OssClient(ConfigurationManager.AppSettings["OssEndpoint"], ConfigurationManager.AppSettings["OssAccessKeyId"], ConfigurationManager.AppSettings["OssAccessKeySecret"]);
        // the local working file of the shared subtitles that write(text) and write(dictionary) overwrite
        private static string ossFilePath;
        /// <summary>
        /// Null until the first record line of a meeting names the file.
        /// </summary>
        private static string recordPath;

        public static string read(string path)
        {
            // A missing file reads as an empty string rather than an error.
            return File.Exists(path) ? File.ReadAllText(path) : "";
        }

        /// <summary>
        /// Appends a line to the dictation file of the language, which the minutes are made from.
        /// </summary>
        public static void WriteToFile(string lang, string text)
        {
            // The path is the folder plus the language code plus .log, e.g. en-US gives en-US.log,
            // which ZipOldFile later collects.
            File.AppendAllText(IniUtil.userInitializationPath + lang + ".log", text + Environment.NewLine);
        }

        /// <summary>
        /// Appends a line to the meeting's text record, beside the recorded wav.
        /// </summary>
        public static void write(string text, bool isTranslation)
        {
            if (recordPath == null)
            {
                string folder = Path.Combine(IniUtil.userInitializationPath, "Record");
                Directory.CreateDirectory(folder);
                // The name carries the date and minute of the first line, so a meeting started
                // within the same minute appends to the same file.
                recordPath = Path.Combine(folder, "MeetingRecord_" + DateTime.Now.ToString("yyyyMMdd_HHmm") + ".txt");
            }
            // Spoken lines start with the time, as "[09:30:15] ", and translations are indented
            // with "    > " beneath them.
            File.AppendAllText(recordPath, (isTranslation ? "    > " : DateTime.Now.ToString("[HH:mm:ss] ")) + text + Environment.NewLine);
        }

        public static string openOssFile(bool isTranslated)
        {
            ossFilePath = getOssFilePath(isTranslated ? "translated" : "translating");
            // The chosen path stays in ossFilePath for the write overloads that take no path,
            // which throw if this has not been called.
            return ossFilePath;
        }

        public static void write(string text)
        {
            // The whole file is replaced each time, not appended to.
            File.WriteAllText(ossFilePath, text);
        }

        public static void write(Dictionary<string, string> translations)
        {
            write(ossFilePath, translations);
        }

        /// <summary>
        /// One "translation code:text" line per language.
        /// </summary>
        public static void write(string path, Dictionary<string, string> translations)
        {
            // The file is rewritten whole, e.g. en: Hello and de: Hallo give the lines "en:Hello"
            // and "de:Hallo".
            File.WriteAllLines(path, translations.Select(pair => pair.Key + ":" + pair.Value));
        }

        public static string getOssFilePath(string name)
        {
            // Plain concatenation, which relies on the folder path ending with a separator.
            return IniUtil.userInitializationPath + name;
        }

        public static void writeOssFile(byte[] content, string name)
        {
            // Uploading under an existing name replaces that object.
            ossClient.PutObject(bucketName, name, new MemoryStream(content));
        }

        public static string DownloadOssFile(string name)
        {
            // A missing object gives null; otherwise it is copied into a local file of the same
            // name, replacing any earlier copy, and that path is returned.
            if (!ossClient.DoesObjectExist(bucketName, name))
            {
                return null;
            }
            string path = getOssFilePath(name);
            using (Stream content = ossClient.GetObject(bucketName, name).Content)
            using (FileStream file = File.Create(path))
            {
                content.CopyTo(file);
            }
            return path;
        }

        public static List<string> ReadOssFileByLines(string name)
        {
            if (!ossClient.DoesObjectExist(bucketName, name))
            {
                // A missing object reads as an empty list, so the first participant starts a new
                // list.
                return new List<string>();
            }
            using (var reader = new StreamReader(ossClient.GetObject(bucketName, name).Content, Encoding.UTF8))
            {
                // Splitting on both CR and LF and dropping empty parts accepts LF and CRLF endings
                // alike and skips blank lines.
                return reader.ReadToEnd().Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries).ToList();
            }
        }

        /// <summary>
        /// Called when a meeting starts: the last meeting's dictation files go into History/&lt;date_time&gt;.zip.
        /// </summary>
        public static void ZipOldFile()
        {
            // a new meeting starts a new text record
            recordPath = null;
            string[] logs = Directory.GetFiles(IniUtil.userInitializationPath, "*.log");
            // Only .log files directly in the folder count, and with none no archive is made.
            if (logs.Length == 0)
            {
                return;
            }
            string history = Path.Combine(IniUtil.userInitializationPath, "History");
            Directory.CreateDirectory(history);
            // The archive is named by the second it was made, and Update mode creates it when
            // missing.
            using (ZipArchive zip = ZipFile.Open(Path.Combine(history, DateTime.Now.ToString("yyyyMMdd_HHmmss") + ".zip"), ZipArchiveMode.Update))
            {
                foreach (var log in logs)
                {
                    zip.CreateEntryFromFile(log, Path.GetFileName(log));
                }
            }
            // The logs are deleted only after the archive has been closed, so a failure while
            // zipping leaves them in place.
            foreach (var log in logs)
            {
                File.Delete(log);
            }
        }
    }
}
