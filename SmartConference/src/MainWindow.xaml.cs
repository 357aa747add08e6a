/*
 * Runs the conference client's main window. It loads the saved user name, UI language and
 * recording flag, logs in over HTTP once the window has loaded, then opens a WebSocket and fills
 * the language lists from the login reply. Starting a meeting sends the chosen languages over that
 * socket and starts recognition with a subtitle window. Joining instead adds the user to the
 * conversation's participant list in object storage. loginResult, wsService, subtitle and
 * meetingLangs are shared by these handlers, so start and join depend on a completed login, and
 * leaving depends on a subtitle window from start or join.
 */
using Newtonsoft.Json;
using SmartConference.Entity;
using SmartConference.Service;
using SmartConference.Utils;
using SmartConference.View;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using System.Windows;

namespace SmartConference
{
    public partial class MainWindow : Window
    {
        private string username;
        private string lang;
        private bool isRecord;
        private LoginResult loginResult;
        private WebSocketService wsService;
        /// <summary>
        /// Replaced by a new window at each start or join; leaveMeeting turns off the microphone
        /// flag of the current one.
        /// </summary>
        private Subtitle subtitle;
        /// <summary>
        /// Made on the first click of the URL button and shown again on later clicks.
        /// </summary>
        private ShowUrl showUrl;
        /// <summary>
        /// Cleared at each new meeting so that the next minute click builds it from that meeting's
        /// languages.
        /// </summary>
        private MeetingMinute meetingMinute;
        /// <summary>
        /// The languages of the running meeting, the spoken one first.
        /// </summary>
        private List<ComboBoxItem> meetingLangs;

        public MainWindow()
        {
            InitializeComponent();
            initCongfig();
            // Login runs once the window has loaded, after the saved settings and UI strings are
            // applied, and the handler awaits it without blocking the window.
            Loaded += async (s, e) => await login();
        }

        public void initCongfig()
        {
            Dictionary<string, string> map = IniUtil.ReadNameAndLang();
            // Without a saved settings file map is null, so the defaults apply: the Windows user
            // name, the zh-CN UI language and no recording, as a null isRecord is not "True".
            username = map?["username"] ?? Environment.UserName;
            lang = map?["lang"] ?? "zh-CN";
            isRecord = map?["isRecord"] == "True";
            userName.Text = username;
            SetViewPara(lang);
        }

        public void SetViewPara(string lang)
        {
            // null when nothing was picked or saved yet: the shown language stays
            lang = lang ?? this.lang;
            LangConfig.paras = LangConfig.GetAllPara(lang);
            main_title.Text = LangConfig.paras["main_title"];
            lbl_source.Content = LangConfig.paras["source"];
            lbl_target.Content = LangConfig.paras["target"];
            lbl_dataSource.Content = LangConfig.paras["dataSource"];
            lbl_convId.Content = LangConfig.paras["convId"];
            but_start.Content = LangConfig.paras["start"];
            but_create.Content = LangConfig.paras["create"];
            but_join.Content = LangConfig.paras["join"];
            but_leave.Content = LangConfig.paras["leave"];
            but_setting.Content = LangConfig.paras["setting"];
            but_url.Content = LangConfig.paras["url"];
            but_minute.Content = LangConfig.paras["minute"];
            // SelectedIndex is -1 before anything is chosen, so the first call selects item 0;
            // later calls keep the position, e.g. index 2 stays 2 when the list is rebuilt for the
            // new language.
            int selected = Math.Max(dataSource.SelectedIndex, 0);
            dataSource.ItemsSource = new DataSourceComboBoxItem(lang).dataSourceList;
            dataSource.SelectedIndex = selected;
        }

        private async Task login()
        {
            try
            {
                using (var client = new HttpClient())
                {
                    var content = new FormUrlEncodedContent(new Dictionary<string, string> { { "username", username } });
                    HttpResponseMessage response = await client.PostAsync(Const.loginURL, content);
                    loginResult = JsonConvert.DeserializeObject<LoginResult>(await response.Content.ReadAsStringAsync());
                }
            }
            catch (Exception ex)
            {
                // A failed request or an unreadable reply ends the login with its message, and the
                // meeting buttons are left as they are.
                MessageBox.Show(ex.Message);
                return;
            }
            // The code is compared as text, so only exactly "200" counts as success.
            if (loginResult.code != "200")
            {
                MessageBox.Show(loginResult.msg);
                return;
            }
            MeetingService.region = loginResult.data.region;
            // it waits for the connection
            wsService = await Task.Run(() => new WebSocketService(loginResult.data.jwt));
            // The socket was built on a pool thread so the window stays responsive while it
            // connects; its warnings are posted to the Dispatcher so the message box shows on the
            // UI thread, with flag "1" giving warn1 and any other value warn2.
            wsService.OnValueChanged += (s, e) =>
                Dispatcher.BeginInvoke(new Action(() => MessageBox.Show(LangConfig.paras[wsService.Warningflag == "1" ? "warn1" : "warn2"])));
            // Both combo boxes share this one list, so the items checked in targetLangs are the
            // same objects sourceLang shows, and the source language may be among the checked
            // ones.
            List<ComboBoxItem> langs = new LangComboBoxItem(loginResult.data.languageModelList).langList;
            sourceLang.ItemsSource = langs;
            sourceLang.SelectedIndex = 0;
            targetLangs.ItemsSource = langs;
            // Enables start, create and join and disables leave now that the login has succeeded.
            setMeeting(false);
        }

        private void setMeeting(bool running)
        {
            but_start.IsEnabled = !running;
            but_create.IsEnabled = !running;
            but_join.IsEnabled = !running;
            but_leave.IsEnabled = running;
        }

        private void start(object sender, RoutedEventArgs e)
        {
            var source = (ComboBoxItem)sourceLang.SelectedItem;
            var targets = ((List<ComboBoxItem>)targetLangs.ItemsSource).Where(item => item.IsCheched).ToList();
            // A meeting needs a source language and at least one checked target, or the choose
            // prompt is shown.
            if (source == null || targets.Count == 0)
            {
                MessageBox.Show(LangConfig.paras["choose"]);
                return;
            }
            // Targets go as one comma-joined string, e.g. en-US and ja-JP give "en-US,ja-JP".
            MeetingService.audioData = new AudioData(0, 0, wsService.conversationId, source.Value, string.Join(",", targets.Select(item => item.Value)), loginResult.data.deptid);
            wsService.Send(MeetingService.audioData);
            // the handlers read the spoken language's text from the translations too
            meetingLangs = new List<ComboBoxItem> { source }.Concat(targets.Where(item => item.Value != source.Value)).ToList();
            // meetingLangs sets the panels of the new subtitle window: with source zh-CN and
            // checked zh-CN and en-US it holds zh-CN then en-US, one panel each.
            startSubtitle();
            but_url.IsEnabled = true;
            // Recognition gets the source as its only language and meetingLangs, source first, as
            // targets; it is not awaited, and a fault shows the inner exception's message.
            MeetingService.StartSpeechAsync(new List<string> { source.Value }, meetingLangs.Select(item => item.Value).ToArray(), subtitle, this, username, loginResult, isRecord, ((ComboBoxItem)dataSource.SelectedItem).Value)
                .ContinueWith(t => MessageBox.Show(t.Exception.InnerException.Message), TaskContinuationOptions.OnlyOnFaulted);
        }

        private void create(object sender, RoutedEventArgs e)
        {
            // A new conversation is a generated id followed by the same steps as joining a typed
            // one.
            convId.Text = MeetingService.GenerateConversationId(4);
            join(sender, e);
        }

        private void join(object sender, RoutedEventArgs e)
        {
            var source = (ComboBoxItem)sourceLang.SelectedItem;
            string id = convId.Text.Trim();
            if (id == "")
            {
                MessageBox.Show(LangConfig.paras["convId"]);
                return;
            }
            // Participants live in the object "<id>_participants.txt", one "user|language" line
            // each; the list is read, extended and written back whole, so user li with zh-CN adds
            // "li|zh-CN", and joining again adds a second line.
            string participants = id + "_participants.txt";
            List<string> lines = FileUtil.ReadOssFileByLines(participants);
            lines.Add(username + "|" + source.Value);
            FileUtil.writeOssFile(Encoding.UTF8.GetBytes(string.Join("\n", lines)), participants);
            string[] tolangs = MeetingService.getToLangsFromParticipant(id).ToArray();
            // A joined meeting shows a single panel, for the user's own language.
            meetingLangs = new List<ComboBoxItem> { source };
            startSubtitle();
            // from the UI thread, as its polling timer runs on this dispatcher
            _ = MeetingService.StartSpeechForConvAsync(source.Value, tolangs, subtitle, this, username, loginResult, isRecord, ((ComboBoxItem)dataSource.SelectedItem).Value, id, username);
        }

        private void startSubtitle()
        {
            // Each meeting gets a new subtitle window; an earlier one is not closed here.
            subtitle = new Subtitle(meetingLangs);
            subtitle.Show();
            meetingMinute = null;
            but_minute.IsEnabled = true;
            setMeeting(true);
        }

        private async void leave(object sender, RoutedEventArgs e)
        {
            await leaveMeeting();
        }

        private async Task leaveMeeting()
        {
            // off first, so that the stopped session does not reconnect
            subtitle.setMickStatus(false);
            // The buttons switch back only after leaving has finished, so no new meeting can start
            // meanwhile.
            await MeetingService.leaveAsync();
            setMeeting(false);
        }

        private void setting(object sender, RoutedEventArgs e)
        {
            new Setting(this).ShowDialog();
        }

        private void url(object sender, RoutedEventArgs e)
        {
            if (showUrl == null)
            {
                showUrl = new ShowUrl();
            }
            showUrl.Show();
        }

        private void minute(object sender, RoutedEventArgs e)
        {
            if (meetingMinute == null)
            {
                meetingMinute = new MeetingMinute(meetingLangs);
            }
            meetingMinute.genMinute();
        }

        private void BackGround_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // DragMove throws unless the left button is down, which a mouse move does not ensure,
            // so the exception is ignored.
            try
            {
                this.DragMove();
            }
            catch { }
        }

        private async void quit(object sender, RoutedEventArgs e)
        {
            // An enabled leave button means a meeting is running, which is left before the
            // application shuts down.
            if (but_leave.IsEnabled)
            {
                await leaveMeeting();
            }
            Application.Current.Shutdown();
        }
    }
}
