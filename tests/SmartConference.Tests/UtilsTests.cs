/*
 * Tests the utility classes against the real files in IniUtil.userInitializationPath, which is why
 * parallel runs are turned off for the whole assembly. IniUtilTests keeps any existing
 * initialization.ini in memory, deletes it before each test and puts it back afterwards.
 * LangConfigTests checks every UI language from LangComboBoxItem against the keys the windows
 * read. FileUtilTests writes dictation logs, OSS files and a history zip, then reads them back.
 */
using SmartConference.Entity;
using SmartConference.Utils;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using Xunit;

// the tests share the program's folder in the user's data
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SmartConference.Tests
{
    public class IniUtilTests : IDisposable
    {
        private readonly string path = IniUtil.userInitializationPath + "initialization.ini";
        private readonly string saved;

        /// <summary>
        /// xUnit creates a new instance for each test, so this constructor and Dispose run around
        /// every test.
        /// </summary>
        public IniUtilTests()
        {
            // A null here means there was no file, and in that case Dispose leaves none behind.
            saved = File.Exists(path) ? File.ReadAllText(path) : null;
            File.Delete(path);
        }

        public void Dispose()
        {
            File.Delete(path);
            if (saved != null)
            {
                File.WriteAllText(path, saved);
            }
        }

        [Fact]
        public void SettingsSavedAsSettingSavesThemAreReadBack()
        {
            // Once the constructor has deleted the file, ReadNameAndLang gives null rather than an
            // empty map.
            Assert.Null(IniUtil.ReadNameAndLang());

            // A lang key in another section shows that only the Initialization section is read,
            // and that writing a key there leaves the same key elsewhere alone.
            IniUtil.IniWritevalue(path, "Window", "lang", "other");
            IniUtil.IniWritevalue(path, "Initialization", "username", "alice");
            IniUtil.IniWritevalue(path, "Initialization", "lang", "en-US");
            IniUtil.IniWritevalue(path, "Initialization", "isRecord", "False");
            // saved again
            IniUtil.IniWritevalue(path, "Initialization", "lang", "ja-JP");

            var map = IniUtil.ReadNameAndLang();
            Assert.Equal("alice", map["username"]);
            Assert.Equal("ja-JP", map["lang"]);
            Assert.Equal("False", map["isRecord"]);
            // Writing lang a second time replaces its line instead of adding another one.
            Assert.DoesNotContain("lang=en-US", File.ReadAllLines(path));
            Assert.Contains("lang=other", File.ReadAllLines(path));
        }
    }

    public class LangConfigTests
    {
        [Fact]
        public void EveryUiLanguageHoldsTheStringsTheWindowsRead()
        {
            string[] keys =
            {
                "Local", "Remote", "set_text", "set_name", "set_language", "but", "Recording",
                "main_title", "source", "target", "dataSource", "convId", "start", "leave", "create", "join",
                "setting", "url", "minute", "choose", "warn1", "warn2", "sub_title", "voice", "connected",
                "disconnected", "wait"
            };
            foreach (var language in new LangComboBoxItem().langList)
            {
                var paras = LangConfig.GetAllPara(language.Value);
                Assert.All(keys, key => Assert.Contains(key, paras.Keys));

                var dataSources = new DataSourceComboBoxItem(language.Value).dataSourceList;
                // The two data-source items take their texts from the same language table, Local
                // first and then Remote, and their values are always mic and speaker.
                Assert.Equal(new[] { paras["Local"], paras["Remote"] }, dataSources.Select(item => item.Text));
                Assert.Equal(new[] { "mic", "speaker" }, dataSources.Select(item => item.Value));
            }
        }

        [Fact]
        public void ConvertRegionWritelogGivesTheTranslationCode()
        {
            // A region code maps to the translator's code, so zh-CN gives zh-Hans.
            Assert.Equal("zh-Hans", LangConfig.ConvertRegionWritelog("zh-CN"));
            // already a translation code
            Assert.Equal("ja", LangConfig.ConvertRegionWritelog("ja"));
        }
    }

    public class FileUtilTests
    {
        [Fact]
        public void DictationIsReadBackFromTheFileOfTheMinutes()
        {
            // the path that MeetingMinute.getMeetingFile builds
            string log = Path.Combine(IniUtil.userInitializationPath, "en-US") + ".log";
            // Deleting the log first makes the expected text exact, because WriteToFile appends
            // each line followed by a newline.
            File.Delete(log);

            FileUtil.WriteToFile("en-US", "We ship on Friday.");
            FileUtil.WriteToFile("en-US", "Alice writes the notes.");

            Assert.Equal("We ship on Friday." + Environment.NewLine + "Alice writes the notes." + Environment.NewLine, FileUtil.read(log));
            // A log that does not exist reads back as an empty string, not as null or an
            // exception.
            Assert.Equal("", FileUtil.read(Path.Combine(IniUtil.userInitializationPath, "xx-XX") + ".log"));
        }

        [Fact]
        public void ParticipantsAndSubtitlesGoThroughOss()
        {
            string conv = Guid.NewGuid().ToString("N");
            // Each participant line has the form name|language, and ReadOssFileByLines returns one
            // entry per line.
            FileUtil.writeOssFile(Encoding.UTF8.GetBytes("alice|ja-JP\nbob|en-US"), conv + "_participants.txt");
            Assert.Equal(new[] { "alice|ja-JP", "bob|en-US" }, FileUtil.ReadOssFileByLines(conv + "_participants.txt"));

            // shared as the recognizer shares a final result, read back as GetConvTranscribe reads it
            string local = FileUtil.openOssFile(true);
            // Each dictionary entry becomes one code:text line in the local file opened above.
            FileUtil.write(new Dictionary<string, string> { { "ja", "こんにちは" }, { "en", "Hello" } });
            FileUtil.writeOssFile(File.ReadAllBytes(local), conv + "_alice_ed.txt");
            string downloaded = FileUtil.DownloadOssFile(conv + "_alice_ed.txt");
            // DownloadOssFile returns the same local path that getOssFilePath gives for that name.
            Assert.Equal(FileUtil.getOssFilePath(conv + "_alice_ed.txt"), downloaded);
            Assert.Equal(new[] { "ja:こんにちは", "en:Hello" }, File.ReadAllLines(downloaded));

            // A name that was never written gives null from DownloadOssFile and an empty result
            // from ReadOssFileByLines.
            Assert.Null(FileUtil.DownloadOssFile(conv + "_bob_ed.txt"));
            Assert.Empty(FileUtil.ReadOssFileByLines(conv + "_bob_ing.txt"));
        }

        [Fact]
        public void ZipOldFileArchivesTheLastMeetingsDictation()
        {
            FileUtil.WriteToFile("ja-JP", "会議を始めます");
            FileUtil.WriteToFile("zh-CN", "会议开始");

            FileUtil.ZipOldFile();

            // After ZipOldFile no .log is left in the folder, and both logs appear as entries in
            // the new archive.
            Assert.Empty(Directory.GetFiles(IniUtil.userInitializationPath, "*.log"));
            // Max takes the file name that sorts last, which is treated as the archive just made.
            string zip = Directory.GetFiles(Path.Combine(IniUtil.userInitializationPath, "History"), "*.zip").Max();
            using (ZipArchive archive = ZipFile.OpenRead(zip))
            using (var reader = new StreamReader(archive.GetEntry("ja-JP.log").Open()))
            {
                Assert.NotNull(archive.GetEntry("zh-CN.log"));
                Assert.Contains("会議を始めます", reader.ReadToEnd());
            }
        }
    }
}
