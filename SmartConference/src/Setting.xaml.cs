/*
 * Edits the user name, interface language and recording option kept in the Initialization section
 * of the user's initialization.ini. On opening, it loads the stored values into the controls and
 * remembers the stored language. Changing the language combo immediately relabels both this window
 * and the main window. Closing without saving relabels the main window with the remembered
 * language. Saving writes all three values and then has the main window reload its configuration.
 */
using SmartConference.Entity;
using SmartConference.Service;
using SmartConference.Utils;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;


namespace SmartConference
{
    public partial class Setting : Window
    {

        private MainWindow mainWindow;
        private List<ComboBoxItem> langList = new List<ComboBoxItem>();
        private LangComboBoxItem comboBoxItem = new LangComboBoxItem();
        /// <summary>
        /// Language value read from the file on opening; quit uses it to undo a previewed language.
        /// </summary>
        private string oldLang;
        /// <summary>
        /// Set only by the Save button handler, just before the window closes, so quit knows
        /// whether to revert.
        /// </summary>
        private Boolean IsSave = false;


        public Setting(MainWindow mainWindow)
        {
            InitializeComponent();
            this.mainWindow = mainWindow;
            langList = comboBoxItem.langList;
            j_lang.ItemsSource = langList;
            initCongfig();
            //将默认读取对象读入显示表达上
            SetViewPara();
        }


        public void SetViewPara()
        {
            //设置标题
            set_text.Text = LangConfig.paras["set_text"];
            //设置姓名(可自行修改)
            set_name.Content = LangConfig.paras["set_name"];
            //设置语言
            set_language.Content = LangConfig.paras["set_language"];
            //保存按钮
            but.Content = LangConfig.paras["but"];

            //录音设置
            set_isRecord.Content = LangConfig.paras["Recording"];
        }


        public void initCongfig()
        {   //读入initialization.ini的Initialization的分区key有username 和lang 对应值赋值控件展示界面
            Dictionary<string, string> map = IniUtil.ReadNameAndLang();
            if (map != null)
            {
                j_name.Text = map["username"];
                //这里比较输入框的语言的value值和配置文件里的值相等
                string selectTextValue = "";
                // Maps the stored language value to its display text; if nothing matches, the
                // combo text is set to an empty string.
                foreach (var item in langList)
                {

                    if (item.Value.Equals(map["lang"]))
                    {
                        selectTextValue = item.Text;
                        break;
                    }
                }
                oldLang = map["lang"];
                j_lang.Text = selectTextValue;

                //录音结果
                string isReocrd = map["isRecord"];
                bool check_isRcordValue = false;
                // Only the exact strings "True" and "False" are recognised; any other value leaves
                // the box unchecked.
                if (isReocrd.Equals("True"))
                {
                    check_isRcordValue = true;
                }
                else if (isReocrd.Equals("False"))
                {
                    check_isRcordValue = false;
                }
                IsRecord.IsChecked = check_isRcordValue;


            }
        }

        private void BackGround_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            try
            {
                this.DragMove();
            }
            catch { }
        }


        public void quit(object sender, System.Windows.RoutedEventArgs e)
        {
            if (!IsSave)
            {
                // Reverts the preview that excutor applied; otherwise a language that was chosen
                // but not saved would stay on the main window.
                mainWindow.SetViewPara(oldLang);
            }
            this.Close();
        }

        public void Save(object sender, RoutedEventArgs e)
        {
            // The file is written before the main window rereads its configuration, so it picks up
            // the new values.
            Save();
            mainWindow.initCongfig();
            this.IsSave = true;
            this.Close();
        }


        public void Save()
        {
            string name = j_name.Text;
            var item = (ComboBoxItem)j_lang.SelectedItem;

            string lang = item?.Value;
            bool? isRecord = IsRecord.IsChecked;

            //INI文件路径
            string path = IniUtil.userInitializationPath + "initialization.ini";
            //Section名称
            string section = "Initialization";
            // The path is built by plain concatenation, so userInitializationPath must already end
            // with a directory separator.
            IniUtil.IniWritevalue(path, section, "username", name);
            IniUtil.IniWritevalue(path, section, "lang", lang);
            // A bool? prints "True" or "False", matching what initCongfig parses; an unset value
            // prints an empty string.
            IniUtil.IniWritevalue(path, section, "isRecord", isRecord.ToString());
        }

        public void IsFill(object sender, RoutedEventArgs e)
        {
            but.IsEnabled = true;
        }


        private void excutor(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            var item = (ComboBoxItem)j_lang.SelectedItem;
            string lang = item?.Value;
            // The main window is relabelled first; this window then re-reads its own labels from
            // LangConfig.paras.
            this.mainWindow.SetViewPara(lang);
            this.SetViewPara();

        }


        private void IsRecord_Checked(object sender, RoutedEventArgs e)
        {
        }
    }
}
