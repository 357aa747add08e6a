/*
 * Small wait window labelled from the current UI strings; it can be dragged with the mouse.
 */
using SmartConference.Utils;
using System.Windows;

namespace SmartConference.View
{
    /// <summary>
    /// Shown while the meeting minutes are written.
    /// </summary>
    public partial class Loading : Window
    {
        public Loading()
        {
            InitializeComponent();
            // LangConfig.paras must already hold the wait key.
            wait.Text = LangConfig.paras["wait"];
        }

        private void BackGround_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            try
            {
                this.DragMove();
            }
            catch { }
        }
    }
}
