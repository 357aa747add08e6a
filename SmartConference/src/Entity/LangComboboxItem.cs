/*
 * Builds a language picker list in one of three ways: a fixed list of three languages, a list of
 * language models, or an existing dictionary. Each entry keeps the display name as Text and the
 * language code as Value, and no entry starts checked. langDic keeps names and codes alongside the
 * list, but which one is the key depends on the constructor used.
 */
using System.Collections.Generic;

namespace SmartConference.Entity
{
    class LangComboBoxItem
    {
        public List<ComboBoxItem> langList { get; set; }

        public Dictionary<string, object> langDic { get; set; }

        public LangComboBoxItem()
        {
            List<ComboBoxItem> langList = new List<ComboBoxItem>();
            langList.Add(new ComboBoxItem { IsCheched = false, Text = "中文", Value = "zh-CN" });
            langList.Add(new ComboBoxItem { IsCheched = false, Text = "日本語", Value = "ja-JP" });
            langList.Add(new ComboBoxItem { IsCheched = false, Text = "English", Value = "en-US" });
            this.langList = langList;
            // The default constructor leaves langDic empty, so no name or code can be found in it.
            this.langDic = new Dictionary<string, object>();
        }

        /// <summary>
        /// Set langlist
        /// </summary>
        /// <param name="languageModelList">List of language</param>
        public LangComboBoxItem(List<LanguageModel> languageModelList)
        {
            List<ComboBoxItem> langList = new List<ComboBoxItem>();
            this.langDic = new Dictionary<string, object>();
            string langName = "";
            string langCode = "";
            foreach (LanguageModel languageModel in languageModelList)
            {
                langName = languageModel.language.languageName;
                langCode = languageModel.language.languageCode;
                langList.Add(new ComboBoxItem { IsCheched =false, Text = langName, Value = langCode });
                // Keyed from name to code, for example English to en-US, so Add throws
                // ArgumentException if two models share a name.
                this.langDic.Add(langName, langCode);
            }
            this.langList = langList;
        }

        /// <summary>
        /// Set langlist
        /// </summary>
        /// <param name="selectedDic">Selected languages</param>
        public LangComboBoxItem(Dictionary<string,object> selectedDic)
        {
            List<ComboBoxItem> langList = new List<ComboBoxItem>();
            string langName = "";
            string langCode = "";
            foreach (var item in selectedDic)
            {
                // This dictionary is read as code to name, the reverse of the model constructor,
                // so the entry ja-JP with value 日本語 gives Text 日本語 and Value ja-JP.
                langName = item.Value.ToString();
                langCode = item.Key;
                langList.Add(new ComboBoxItem { IsCheched = false, Text = langName, Value = langCode });
            }
            this.langList = langList;
            // The caller's dictionary object itself is kept, so later changes to it show through
            // langDic.
            this.langDic = selectedDic;
        }
    }
}
