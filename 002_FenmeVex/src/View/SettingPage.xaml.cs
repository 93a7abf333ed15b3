/*
 * Hosts the settings screen. Six sub-pages are created once with this page and shown in PageFrame
 * by the tab handlers. Each tab is a pair of buttons: a normal one and a selected "On" one, whose
 * visibility is swapped. The chosen tab is saved in AppUIState.SetPageLabel, and Init reads it
 * back to reopen that tab. Calls from outside are passed on to the sub-pages that need them, and
 * the general page's logout is raised again as LogoutClicked. The file also defines two converters
 * used by text inputs.
 */
using Microsoft.Win32;
using FenmeVex.Common;
using FenmeVex.ViewModel;
using VellaLix.Module.RestAPI;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Navigation;
using WinRTCSDK;

namespace FenmeVex.View
{
    /// <summary>
    /// SettingPage.xaml 的交互逻辑
    /// </summary>
    public partial class SettingPage : Page
    {
        private static log4net.ILog log = log4net.LogManager.GetLogger(typeof(ConferencePage).Name);

        /// <summary>
        /// Raised when the general page reports a logout; subscribers are whoever owns this
        /// SettingPage.
        /// </summary>
        public delegate void delLogoutClicked();
        public event delLogoutClicked LogoutClicked;

        /// <summary>
        /// Sub-pages live as long as this page and are reused on every navigation, so their state
        /// carries over between tab switches.
        /// </summary>
        private SettingsGeneralPage mSetGeneralPage = new SettingsGeneralPage();
        private SettingsCloudMeetingPage mSetCloudMeetingPage = new SettingsCloudMeetingPage();
        private SettingsVideoSetPage mSetVideoPage = new SettingsVideoSetPage();
        private SettingsAudioSetPage mSetAudioPage = new SettingsAudioSetPage();
        private SettingsFeedbackPage mSetFeedbackPage = new SettingsFeedbackPage();
        private SettingsAboutPage mSetAboutPage = new SettingsAboutPage();
        private object pageObj;

        public SettingPage()
        {
            InitializeComponent();
            mSetGeneralPage.LogoutClicked += LogoutDlgYesClicked;
            // The constructor opens the General tab. The tab handlers ignore sender and e, so
            // passing null is fine.
            GeneralSetBtn_Click(null, null);
        }

        /// <summary>
        /// Reopens the tab recorded in AppUIState.SetPageLabel; any value not listed falls back to
        /// the General tab.
        /// </summary>
        public void Init()
        {
            switch (AppUIState.getIntance().SetPageLabel)
            {
                case SetPageRoute.SetGereralPage:
                    GeneralSetBtn_Click(null, null);
                    break;
                case SetPageRoute.SetCloudPage:
                    CloudConferenceBtn_Click(null, null);
                    break;
                case SetPageRoute.SetAudioPage:
                    AudioBtn_Click(null, null);
                    break;
                case SetPageRoute.SetVideoPage:
                    VideoBtn_Click(null, null);
                    break;
                case SetPageRoute.SetFeedbackPage:
                    FeedbackBtn_Click(null, null);
                    break;
                case SetPageRoute.SetAboutPage:
                    AboutBtn_Click(null, null);
                    break;
                default:
                    GeneralSetBtn_Click(null, null);
                    break;
            }
        }

        private void LogoutDlgYesClicked()
        {
            // Without a subscriber the event is null, so the check avoids a NullReferenceException
            // and the logout is simply dropped.
            if (LogoutClicked != null)
            {
                this.LogoutClicked();
            }
        }

        /////////////////callback for setting page//////////////////
        public void onRestCheckRegisterFormatResult(RestAPIResults result)
        {
            mSetGeneralPage.onRestCheckRegisterFormatResult(result);
        }

        public void onRestBindEmailResult(RestAPIResults result)
        {
            mSetGeneralPage.onRestBindEmailResult(result);
        }

        public void onAccessServerValidateMailSuccessed()
        {
            mSetGeneralPage.onAccessServerValidateMailSuccessed();
        }

        public void ReleaseLocalCamera()
        {
            //如果在该界面卸载本地摄像头图像，可能无法及时释放
            mSetVideoPage.Uninit();
        }

        /// <summary>
        /// A profile change reaches the general, audio and video pages, but not the cloud, feedback
        /// or about pages.
        /// </summary>
        public void onUserProfileChanged(UserProfile profile)
        {
            mSetGeneralPage.onUserProfileChanged(profile);
            mSetAudioPage.onUserProfileChanged(profile);
            mSetVideoPage.onUserProfileChanged(profile);
        }

        /// <summary>
        /// Only the audio and video pages react to device plug or unplug events.
        /// </summary>
        public void onMediaDeviceChanged(MediaDevTypeManaged type, MediaDevEventManaged evt)
        {
            mSetAudioPage.onMediaDeviceChanged(type, evt);
            mSetVideoPage.onMediaDeviceChanged(type, evt);
        }

        //////////////set tab status///////////
        private void reset_status()
        {
            GeneralSetBtn.Visibility = Visibility.Visible;
            GeneralSetOnBtn.Visibility = Visibility.Hidden;

            CloudConferenceBtn.Visibility = Visibility.Visible;
            CloudConferenceOnBtn.Visibility = Visibility.Hidden;

            AudioBtn.Visibility = Visibility.Visible;
            AudioOnBtn.Visibility = Visibility.Hidden;

            VideoBtn.Visibility = Visibility.Visible;
            VideoOnBtn.Visibility = Visibility.Hidden;

            FeedbackBtn.Visibility = Visibility.Visible;
            FeedbackOnBtn.Visibility = Visibility.Hidden;

            AboutBtn.Visibility = Visibility.Visible;
            AboutOnBtn.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Each tab handler follows the same order: save the route, reset the tabs, mark this tab,
        /// navigate, then initialise the sub-page. The about tab skips the last step.
        /// </summary>
        private void GeneralSetBtn_Click(object sender, RoutedEventArgs e)
        {
            AppUIState.getIntance().SetPageLabel = SetPageRoute.SetGereralPage;
            reset_status();
            GeneralSetBtn.Visibility = Visibility.Hidden;
            GeneralSetOnBtn.Visibility = Visibility.Visible;
            pageObj = mSetGeneralPage;
            PageFrame.NavigationService.Navigate(mSetGeneralPage);
            mSetGeneralPage.InitAppSettingsInfo();
        }

        private void CloudConferenceBtn_Click(object sender, RoutedEventArgs e)
        {
            AppUIState.getIntance().SetPageLabel = SetPageRoute.SetCloudPage;
            reset_status();
            CloudConferenceBtn.Visibility = Visibility.Hidden;
            CloudConferenceOnBtn.Visibility = Visibility.Visible;
            pageObj = mSetCloudMeetingPage;
            PageFrame.NavigationService.Navigate(mSetCloudMeetingPage);
            mSetCloudMeetingPage.Init();
        }

        private void AudioBtn_Click(object sender, RoutedEventArgs e)
        {
            AppUIState.getIntance().SetPageLabel = SetPageRoute.SetAudioPage;
            reset_status();
            AudioBtn.Visibility = Visibility.Hidden;
            AudioOnBtn.Visibility = Visibility.Visible;
            pageObj = mSetAudioPage;
            PageFrame.NavigationService.Navigate(mSetAudioPage);
            mSetAudioPage.Init();
        }

        private void VideoBtn_Click(object sender, RoutedEventArgs e)
        {
            AppUIState.getIntance().SetPageLabel = SetPageRoute.SetVideoPage;
            reset_status();
            VideoBtn.Visibility = Visibility.Hidden;
            VideoOnBtn.Visibility = Visibility.Visible;
            pageObj = mSetVideoPage;
            PageFrame.NavigationService.Navigate(mSetVideoPage);
            mSetVideoPage.Init();
        }

        private void FeedbackBtn_Click(object sender, RoutedEventArgs e)
        {
            AppUIState.getIntance().SetPageLabel = SetPageRoute.SetFeedbackPage;
            reset_status();
            FeedbackBtn.Visibility = Visibility.Hidden;
            FeedbackOnBtn.Visibility = Visibility.Visible;
            pageObj = mSetFeedbackPage;
            PageFrame.NavigationService.Navigate(mSetFeedbackPage);
            mSetFeedbackPage.Init();
        }

        private void AboutBtn_Click(object sender, RoutedEventArgs e)
        {
            AppUIState.getIntance().SetPageLabel = SetPageRoute.SetAboutPage;
            reset_status();
            AboutBtn.Visibility = Visibility.Hidden;
            AboutOnBtn.Visibility = Visibility.Visible;
            pageObj = mSetAboutPage;
            PageFrame.NavigationService.Navigate(mSetAboutPage);
        }
    }

    //Visibility Converter
    public class TextInputToVisibilityConverter : IMultiValueConverter
    {
        /// <summary>
        /// values[0] is the input text and values[1] is its focus state. The placeholder is
        /// Collapsed when the box is focused or has text, so "" with false is Visible and "a" with
        /// false is Collapsed. It is also Visible whenever either value is not a string or bool.
        /// Fewer than two values throws IndexOutOfRangeException.
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (values[0] is string && values[1] is bool)
            {
                bool hasText = !(values[0] as string).Length.Equals(0);
                bool isFocused = (bool)values[1];

                if (isFocused || hasText)
                    return Visibility.Collapsed;
            }
            return Visibility.Visible;
        }

        /// <summary>
        /// One-way only; a two-way binding would hit this exception.
        /// </summary>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    //ToolTip Visibility Converter
    public class TextInputToolTipVisibilityConveter : IValueConverter
    {
        /// <summary>
        /// Returns a bool, not a Visibility: true only for a string longer than 28 characters. So
        /// 28 characters gives false and 29 gives true; null or a non-string gives false.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is string)
            {
                string text = (string)value as string;
                if (text != null)
                {
                    return text.Length > 28;
                }
            }
            return false;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
