/*
 * Shows meeting minutes for a chosen language and lets the user regenerate, copy or hide them. The
 * constructor's language list fills the combo box, and its first entry is preselected. Generating
 * reads the transcript log for the selected language and passes it to the chat service. If the log
 * text is empty, the service is asked to rework the minutes already in the text box. The
 * generating flag and the disabled window keep a second request from starting while one is
 * pending.
 */
using OpenAI.Chat;
using SmartConference.Entity;
using SmartConference.Service;
using SmartConference.Utils;
using SmartConference.View;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Shapes;
using ComboBoxItem = SmartConference.Entity.ComboBoxItem;

namespace SmartConference
{
    /// <summary>
    /// MeetingMinute.xaml 的交互逻辑
    /// </summary>
    public partial class MeetingMinute : Window
    {
        public List<ComboBoxItem> Items { get; set; }
        public string SelectedItemId { get; set; }
        private List<ComboBoxItem> langList = new List<ComboBoxItem>();
        /// <summary>
        /// Folder holding one transcript log per language value; getMeetingFile builds file names
        /// under it.
        /// </summary>
        private string translateFilePath = IniUtil.userInitializationPath;
        public ComboBoxItem selectedItem { get; set; }
        private Dictionary<string, string> minuteMap = new Dictionary<string, string>();
        private ChatGPTService gpt = new ChatGPTService();
        /// <summary>
        /// True while a request is pending; genMinute returns at once while it is set and clears it
        /// in its finally block.
        /// </summary>
        private bool generating = false;


        public MeetingMinute(List<ComboBoxItem> languages)
        {
            InitializeComponent();
            Items = languages;

            if (Items.Count > 0)
            {
                // 选择第一个
                selectedItem = languages.First();
                SelectedItemId = selectedItem.Value;
            }

            // The window is its own binding context, so bindings in the XAML resolve against these
            // public properties.
            DataContext = this;

        }
        private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var comboBox = sender as ComboBox;
            // Keeps the user's choice: genMinute uses its Value to find the log file and its Text
            // as the language passed to the service.
            selectedItem = comboBox.SelectedItem as ComboBoxItem;
        }

        public void click_gen(object sender, RoutedEventArgs e)
        {      
            
            genMinute();
        }


        /// <summary>
        /// This is async void and is called from the click handler, so every exception is caught
        /// here and shown in a message box instead of propagating.
        /// </summary>
        public async void genMinute()
        {
            if (generating)
            {
                return;
            }

            generating = true;
            this.Show();
            // The window is disabled during the call so the language cannot change under it; it is
            // enabled again however the call ends.
            this.IsEnabled = false;
            // 创建并显示等待窗体
            Loading Loading_win = new Loading();
            Loading_win.Show();
            try
            {
                // 生成会议纪要
                string meeting = getMeetingFile(selectedItem.Value);
                string minute;
                // An empty transcript, including the empty string returned for a language not in
                // Items, switches to refining the minutes already shown.
                if (meeting != "")
                {
                    minute = await gpt.getMeetingMinute(meeting, selectedItem.Text);
                }
                else
                {
                    minute = await gpt.reGetMeetingMinute(minuteeText.Text, selectedItem.Text);
                    
                }
                minuteeText.Text = minute;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            finally
            {
                Loading_win.Close();
                this.IsEnabled = true;
                
                generating = false;
            }
        }
        

        public string getMeetingFile(string langValue)
        { 
            // Only language values present in Items become a path. For example, value "en" gives
            // translateFilePath combined with "en", plus ".log".
            if(Items.Exists(item => string.Equals(item.Value, langValue)))
            {
                return FileUtil.read(System.IO.Path.Combine(translateFilePath, langValue) + ".log");
            }
            else
            {
                return "";
            }
        }

        private void BackGround_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            try
            {
                // DragMove throws when the left mouse button is not pressed, which is common
                // during mouse moves, so the exception is swallowed.
                this.DragMove();
            }
            catch { }
        }

       

        public void quit(object sender, System.Windows.RoutedEventArgs e)
        {

            // Hides rather than closes, so this instance and its text stay available when
            // genMinute shows the window again.
            this.Hide();
        }

        public void copy(object sender, System.Windows.RoutedEventArgs e)
        {
            string result = minuteeText.Text;
            if (result != "")
            {
                Clipboard.SetText(result);
                System.Windows.MessageBox.Show("Copy Successfully");
            }
        }

    }
}
