using SmartConference.Utils;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using ComboBoxItem = SmartConference.Entity.ComboBoxItem;

namespace SmartConference.View
{
    /// <summary>
    /// Live subtitles, a panel per language. MeetingService calls in from the recognizer's
    /// threads, so the display goes through the Dispatcher. isPartial is true for a partial result
    /// that the next one replaces, false for a final line that stays.
    /// </summary>
    public partial class Subtitle : Window
    {
        public class NamedStackPanel : StackPanel
        {
            private const int shownLines = 5;
            /// <summary>
            /// The language code as it stands in tolangs.
            /// </summary>
            public string lang;
            /// <summary>
            /// Set by the panel's voice check box: this language's text goes to the text-to-speech server.
            /// </summary>
            public bool sendingVoice;
            private readonly TextBlock finalText = new TextBlock { TextWrapping = TextWrapping.Wrap, FontSize = 20 };
            private readonly TextBlock partialText = new TextBlock { TextWrapping = TextWrapping.Wrap, FontSize = 20, Foreground = Brushes.Gray };
            private readonly List<string> lines = new List<string>();
            // a partial line per speaker
            private readonly Dictionary<string, string> partials = new Dictionary<string, string>();

            public NamedStackPanel(ComboBoxItem language)
            {
                lang = language.Value;
                Margin = new Thickness(0, 0, 12, 0);
                var voice = new CheckBox { Content = LangConfig.paras["voice"] };
                voice.Checked += (s, e) => sendingVoice = true;
                voice.Unchecked += (s, e) => sendingVoice = false;
                var header = new DockPanel();
                DockPanel.SetDock(voice, Dock.Right);
                header.Children.Add(voice);
                header.Children.Add(new TextBlock { Text = language.Text, FontWeight = FontWeights.Bold });
                Children.Add(header);
                Children.Add(finalText);
                Children.Add(partialText);
            }

            internal void show(string name, string text, bool isPartial)
            {
                if (isPartial)
                {
                    partials[name] = text;
                }
                else
                {
                    partials.Remove(name);
                    lines.Add(text);
                    if (lines.Count > shownLines)
                    {
                        lines.RemoveAt(0);
                    }
                    finalText.Text = string.Join(Environment.NewLine, lines);
                }
                partialText.Text = string.Join(Environment.NewLine, partials.Values);
            }
        }

        public List<NamedStackPanel> lsNamedStackPanel = new List<NamedStackPanel>();
        private volatile bool mickStatus = true;

        public Subtitle(List<ComboBoxItem> languages)
        {
            InitializeComponent();
            sub_title.Text = LangConfig.paras["sub_title"];
            foreach (var language in languages)
            {
                var panel = new NamedStackPanel(language);
                lsNamedStackPanel.Add(panel);
                panels.Children.Add(panel);
            }
        }

        /// <summary>
        /// Each panel shows its language's text, keyed by translation code.
        /// </summary>
        public void displayBilingualSubtitles(Dictionary<string, string> translations, bool isPartial)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                foreach (var panel in lsNamedStackPanel)
                {
                    if (translations.TryGetValue(LangConfig.ConvertRegionWritelog(panel.lang), out string text))
                    {
                        panel.show("", text, isPartial);
                    }
                }
            }));
        }

        public void dynamicDisplaySubtitlesForSpeech(Dictionary<string, string> dic, bool isPartial)
        {
            displayBilingualSubtitles(dic, isPartial);
        }

        /// <summary>
        /// Conversation lines "name: content", from dictionaries with name, transMsg and content.
        /// </summary>
        public void dynamicDisplaySubtitles(string username, List<Dictionary<string, string>> transMsgLs, bool isPartial)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                foreach (var msg in transMsgLs)
                {
                    lsNamedStackPanel[0].show(msg["name"], msg["name"] + ": " + msg["content"], isPartial);
                }
            }));
        }

        public void showDisConnectLabel()
        {
            Dispatcher.BeginInvoke(new Action(() => status.Text = LangConfig.paras["disconnected"]));
        }

        public void showConnectLabel()
        {
            Dispatcher.BeginInvoke(new Action(() => status.Text = LangConfig.paras["connected"]));
        }

        /// <summary>
        /// True while the meeting's microphone is on, from the start until leaving.
        /// </summary>
        public bool getMickStatus()
        {
            return mickStatus;
        }

        public void setMickStatus(bool on)
        {
            mickStatus = on;
        }

        private void BackGround_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            try
            {
                this.DragMove();
            }
            catch { }
        }

        public void quit(object sender, RoutedEventArgs e)
        {
            this.Hide();
        }
    }
}
