using SmartConference.Entity;
using System;
using System.Collections.Generic;
using System.IO;

namespace SmartConference.Utils
{
    public static class LangConfig
    {
        /// <summary>
        /// The UI strings of the current language.
        /// </summary>
        public static Dictionary<string, string> paras = new Dictionary<string, string>();

        private static readonly Dictionary<string, string> regionDicWriteLog = new TransLanguage().regionDicWriteLog;

        /// <summary>
        /// All UI strings of one UI language, from Resources/LangConfig.ini.
        /// </summary>
        public static Dictionary<string, string> GetAllPara(string lang)
        {
            return IniUtil.ReadSection(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resources", "LangConfig.ini"), lang);
        }

        /// <summary>
        /// The translation code of a language code (zh-CN gives zh-Hans); any other code comes back as it is.
        /// </summary>
        public static string ConvertRegionWritelog(string code)
        {
            return regionDicWriteLog.TryGetValue(code, out string translationCode) ? translationCode : code;
        }
    }
}
