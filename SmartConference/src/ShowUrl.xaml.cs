/*
 * Shows a shareable screen link for the current meeting's department, both as text and as a QR
 * code. Buttons copy the link or hide the window.
 */
using QRCoder;
using SmartConference.Service;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;

namespace SmartConference
{
    /// <summary>
    /// ShowUrl.xaml 的交互逻辑
    /// </summary>
    public partial class ShowUrl : Window
    {
        /// <summary>
        /// Built once, when the window is created, from the department in MeetingService.audioData
        /// at that moment.
        /// </summary>
        public string qrCodeUrl = "http://www.meeting-screen.example/screen_three-t.html?domain="+MeetingService.audioData.dept;

        public ShowUrl()
        {
            InitializeComponent();
            this.pcUrl.Text = "http://www.meeting-screen.example/screen_three-t.html?domain="+ MeetingService.audioData.dept
;
            this.genQrCode();
            DataContext = this;
        }




        //生成二维码
        public void genQrCode()
        {

            //填入网址
            PayloadGenerator.Url generator = new PayloadGenerator.Url(qrCodeUrl);

            string payload = generator.ToString();

            QRCodeGenerator qrGenerator = new QRCodeGenerator();
            // Error-correction level Q lets a scanner recover roughly a quarter of damaged
            // codewords.
            QRCodeData qrCodeData = qrGenerator.CreateQrCode(payload, QRCodeGenerator.ECCLevel.Q);
            PngByteQRCode qrCode = new PngByteQRCode(qrCodeData);
            // Each QR module is drawn 20 pixels wide in the PNG.
            byte[] qrCodeAsPngByteArr = qrCode.GetGraphic(20);

             // The PNG bytes are decoded into a WPF bitmap so the Image control can display them.
             BitmapSource bitmapSource = new PngBitmapDecoder(new System.IO.MemoryStream(qrCodeAsPngByteArr), BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default).Frames[0];


            this.qrCodeImg.Source = bitmapSource; // 将二维码图片显示在界面上
        }





        public void BackGround_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            try
            {
                this.DragMove();
            }
            catch { }
        }



        public void quit(object sender, System.Windows.RoutedEventArgs e)
        {

            // Hiding keeps the generated code and link for the next time the window is shown.
            this.Hide();
        }

        public void copy(object sender, System.Windows.RoutedEventArgs e)
        {
            string result = this.pcUrl.Text;
            if (result != "")
            {
                Clipboard.SetText(result);
                System.Windows.MessageBox.Show("Copy Successfully");
            }
        }

    }
}
