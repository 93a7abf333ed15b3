/*
 * Sends free-text feedback through restUploadLog and briefly shows a confirmation hint, and hides
 * or re-images parts of the contact section by customization key. Feedback_Click prepares the text
 * and calls InitTimer, which shows the hint, clears the box and starts a one-second
 * DispatcherTimer. DateAndTimerEvent counts the ticks, and on the fourth it hides the hint and
 * drops the timer. Init clears the box and the hint for a fresh visit.
 */
using log4net;
using FenmeVex.ViewModel;
using VellaLix.Module.RestAPI;
using VellaLix.Service;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace FenmeVex.View
{
    /// <summary>
    /// SettingsFeedbackPage.xaml 的交互逻辑
    /// </summary>
    public partial class SettingsFeedbackPage : Page
    {
        private DispatcherTimer mTimer;
        private int mTimerCounter = 0;
        private static readonly ILog log = LogManager.GetLogger(typeof(SettingsFeedbackPage).Name);

        public SettingsFeedbackPage()
        {
            InitializeComponent();

            this.DataContext = DataManager.GetInstance();
            // RENREDEXCustomizedName hides both the WeChat and website entries,
            // ValsaZaCustomizedName hides only the WeChat one, and LorleliaCustomizedName swaps in
            // its own WeChat image.
            if (AppUIState.getIntance().CustomerizedKey.Equals(AppUIState.getIntance().RENREDEXCustomizedName))
            {
                spWechat.Visibility = Visibility.Collapsed;
                spWebsite.Visibility = Visibility.Collapsed;
            }
            else if (AppUIState.getIntance().CustomerizedKey.Equals(AppUIState.getIntance().LorleliaCustomizedName))
            {
                WechatImage.Source = (BitmapImage)Application.Current.FindResource("imgLorleliaWechat");
            }
            else if (AppUIState.getIntance().CustomerizedKey.Equals(AppUIState.getIntance().ValsaZaCustomizedName))
            {
                spWechat.Visibility = Visibility.Collapsed;
            }
        }

        public void Init()
        {
            tbFeedback.Text = "";
            FeedbackHintBd.Visibility = Visibility.Collapsed;
        }

        private void Feedback_Click(object sender, RoutedEventArgs e)
        {
            string text = tbFeedback.Text;
            // Empty text sends nothing and shows no hint. Longer text is cut to 1024 characters
            // before '#' is stripped, so 1030 characters with two '#' in the first 1024 end up as
            // 1022.
            if (text.Length > 0)
            {
                if (text.Length > 1024)
                {
                    text = text.Substring(0, 1024);
                }
                text = text.Replace("#", "");
                log.Info("to send feedback with " + " comment " + text);

                NemoServiceFactory.getNemoService().restUploadLog(text);
                InitTimer();
            }
        }

        private void DateAndTimerEvent(object sender, EventArgs e)
        {
            this.Dispatcher.Invoke((Action)(() =>
            {
                ++mTimerCounter;
                // The counter reaches 4 on the fourth one-second tick, so the hint stays up for
                // about four seconds.
                if (mTimerCounter > 3)
                {
                    FeedbackHintBd.Visibility = Visibility.Collapsed;

                    mTimer.Stop();
                    mTimer = null;
                }
            }
            ));
        }

        private void InitTimer()
        {
            FeedbackHintBd.Visibility = Visibility.Visible;
            tbFeedback.Text = "";

            // Stopping the old timer and zeroing the counter lets a second send restart the
            // four-second window.
            if (mTimer != null)
            {
                mTimer.Stop();
            }
            mTimerCounter = 0;
            mTimer = new System.Windows.Threading.DispatcherTimer();
            mTimer.Tick += new EventHandler(DateAndTimerEvent);
            mTimer.Interval = new TimeSpan(0, 0, 0, 1);
            mTimer.Start();
        }

        private void register_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                System.Diagnostics.Process.Start(DataManager.GetInstance().OfficialSite);
            }
            catch (Exception exp)
            {
                log.Warn("fail to open forgetPassword url " + exp.Message);
            }
        }
    }
}
