/*
 * Maps full culture codes to shorter language codes, filled once in the constructor.
 */
using System.Collections.Generic;

namespace SmartConference.Entity
{
    class TransLanguage
    {
        public Dictionary<string, string> regionDicWriteLog;

        public TransLanguage()
        {
            this.regionDicWriteLog = new Dictionary<string, string>();
            // Region variants can share a target: en-US and en-GB both give en, while zh-CN, zh-TW
            // and zh-HK give zh-Hans, zh-Hant and yue. Looking up a code that is not listed here
            // with the indexer throws KeyNotFoundException.
            regionDicWriteLog.Add("ja-JP", "ja");
            regionDicWriteLog.Add("zh-CN", "zh-Hans");
            regionDicWriteLog.Add("en-US", "en");
            regionDicWriteLog.Add("ms-MY", "ms");
            regionDicWriteLog.Add("vi-VN", "vi");
            regionDicWriteLog.Add("zh-TW", "zh-Hant");
            regionDicWriteLog.Add("zh-HK", "yue");
            regionDicWriteLog.Add("en-GB", "en");
            regionDicWriteLog.Add("th-TH", "th");
            regionDicWriteLog.Add("id-ID", "id");
            regionDicWriteLog.Add("fr-FR", "fr");
            regionDicWriteLog.Add("ko-KR", "ko");
            regionDicWriteLog.Add("ru-RU", "ru");
            regionDicWriteLog.Add("hi-IN", "hi");
            regionDicWriteLog.Add("de-DE", "de");
            regionDicWriteLog.Add("el-GR", "el");
            regionDicWriteLog.Add("es-ES", "es");
        }
    }
}
