/*
 * Builds the two audio-source choices for a picker, with labels taken from the language table for
 * lang.
 */
using SmartConference.Utils;
using System.Collections.Generic;

namespace SmartConference.Entity
{
    class DataSourceComboBoxItem
    {
        public List<ComboBoxItem> dataSourceList { get; set; }

        public DataSourceComboBoxItem(string lang)
        {
            // The table must contain the keys Local and Remote, or the indexer below throws
            // KeyNotFoundException.
            Dictionary<string, string> langDic = LangConfig.GetAllPara(lang);
            List<ComboBoxItem> dataSourceList = new List<ComboBoxItem>();
            // The local entry starts checked and maps to mic, and the remote entry maps to
            // speaker.
            dataSourceList.Add(new ComboBoxItem { IsCheched = true, Text = langDic["Local"], Value = "mic" });
            dataSourceList.Add(new ComboBoxItem { IsCheched = false, Text = langDic["Remote"], Value = "speaker" });
            this.dataSourceList = dataSourceList;
        }
    }
}
