/*
 * Hosts four pages that are created once with the window, and swaps the Frame between them when a
 * sidebar button is clicked; each button pair shows an "on" image for the current page. Service
 * callbacks for REST results, profile changes, media devices and connection state come in through
 * public methods. These pass them on to the matching page and, in some cases, to the DataManager
 * singleton, even when that page is not on screen. On close, the app settings are saved. The app
 * then either shuts down or logs out, depending on the kick-out flag and on whether the settings
 * page's logout started the close.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media.Imaging;
using FenmeVex.ViewModel;
using VellaLix.Service;
using VellaLix.Service.Types;
using VellaLix;
using VellaLix.Module.RestAPI;
using WinRTCSDK;
using log4net;
using FenmeVex;
using System.Windows.Navigation;
namespace FenmeVex.View
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : Window
    {
        private static ILog log = LogManager.GetLogger(typeof(MainWindow).Name);
        /// <summary>
        /// The pages live as long as the window, so navigating back to one reuses the same instance
        /// and its state.
        /// </summary>
        ConferencePage conferencePage = new ConferencePage();
        ContactsPage contactPage = new ContactsPage();
        ShareCenterPage shareCenterPage = new ShareCenterPage();
        SettingPage settingPage = new SettingPage();
        Object pageObj;
        /// <summary>
        /// Cleared only by the settings page's logout, so that the close-time steps log out instead
        /// of shutting the application down.
        /// </summary>
        private bool exitAppOnClosed = true;
        /// <summary>
        /// Set through SetKitoutFlag; when it is true, closing logs out rather than exiting,
        /// whatever exitAppOnClosed holds.
        /// </summary>
        private bool mBKickout = false;
        /// <summary>
        /// True from Show until Window_Closed runs.
        /// </summary>
        public bool mIsShow = false;

        public MainWindow()
        {
            InitializeComponent();
            this.DataContext = DataManager.GetInstance();
            // The conference page is the first page shown.
            PageFrame.NavigationService.Navigate(conferencePage);
            settingPage.LogoutClicked += new SettingPage.delLogoutClicked(LogoutDlgYesClicked);
            // CustomerizedKey is checked against each branding name in turn, and the first match
            // picks the title resource. The TorreRa match, or no match at all, keeps the Title
            // that is already set.
            if (AppUIState.getIntance().CustomerizedKey.Equals(AppUIState.getIntance().TorreRaCustomizedName))
            {
                
            }
            else if (AppUIState.getIntance().CustomerizedKey.Equals(AppUIState.getIntance().RENREDEXCustomizedName))
            {
                Title = (String)Application.Current.FindResource("CUSTOM_RENREDEX_TITLE");
            }
            else if (AppUIState.getIntance().CustomerizedKey.Equals(AppUIState.getIntance().LorleliaCustomizedName))
            {
                Title = (String)Application.Current.FindResource("CUSTOM_LORLELIA_TITLE");
            }
            else if (AppUIState.getIntance().CustomerizedKey.Equals(AppUIState.getIntance().ValsaZaCustomizedName))
            {
                Title = (String)Application.Current.FindResource("CUSTOM_VALSAZA_TITLE");
            }
        }

        /// <summary>
        /// Forwards REST and mail-validation results to the settings page, which owns the
        /// account-binding UI.
        /// </summary>
        public void onRestCheckRegisterFormatResult(RestAPIResults result)
        {
            settingPage.onRestCheckRegisterFormatResult(result);
        }
        public void onRestBindEmailResult(RestAPIResults result)
        {
            settingPage.onRestBindEmailResult(result);
        }
        public void onAccessServerValidateMailSuccessed()
        {
            settingPage.onAccessServerValidateMailSuccessed();
        }

        public void ReleaseLocalCamera()
        {
            settingPage.ReleaseLocalCamera();
        }
        public void CleanFolersWeb()
        {
            shareCenterPage.CleanWebCache();
        }
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            if (!AppUIState.getIntance().UserInEnterprise)
            {
                AppUIState.getIntance().OpenEnterpriseGuideWindow();
            }
        }

        /// <summary>
        /// Hides Window.Show, so mIsShow is set only when Show is called through a MainWindow
        /// reference. Setting Topmost and then clearing it brings the window to the front without
        /// keeping it above other windows.
        /// </summary>
        public void Show()
        {
            mIsShow = true;
            Topmost = true;
            this.Focus();
            base.Show();
            Topmost = false;
        }
        /// <summary>
        /// The HWND exists only once SourceInitialized fires, so the message hook is installed
        /// here.
        /// </summary>
        private void Window_SourceInitialized(object sender, EventArgs e)
        {
            IntPtr handle = (new WindowInteropHelper(this)).Handle;
            HwndSource.FromHwnd(handle).AddHook(new HwndSourceHook(WindowProc));
        }

        /// <summary>
        /// Always returns zero and never sets handled, so WPF's default handling still runs for
        /// every message, WM_GETMINMAXINFO included.
        /// </summary>
        private IntPtr WindowProc(
              IntPtr hwnd,
              int msg,
              IntPtr wParam,
              IntPtr lParam,
              ref bool handled)
        {
            switch (msg)
            {
                case 0x0024:
                    /* WM_GETMINMAXINFO */
                    WmGetMinMaxInfo(hwnd, lParam);
                    break;
            }

            return (IntPtr)0;
        }

        private void WmGetMinMaxInfo(IntPtr hwnd, IntPtr lParam)
        {
            
        }
        private void TitleBar_MouseMove(object sender, MouseEventArgs e)
        {
            // DragMove throws unless the left button is down, so this check must come first.
            if (e.LeftButton == MouseButtonState.Pressed)
                this.DragMove();
        }

        private void BtnMainClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
        private void BtnMainMinimize_Click(object sender, RoutedEventArgs e)
        {
            this.WindowState = WindowState.Minimized;
        }

        /// <summary>
        /// Looks up the named Image inside the button's applied control template. Nothing changes
        /// if the template has no such element or the resource is not a BitmapImage.
        /// </summary>
        void changeButtonImageSource(Button button, string imageName, string sourceName)
        {
            Image imageBtn = button.Template.FindName(imageName, button) as Image;
            if (imageBtn != null)
            {
                imageBtn.Source = Application.Current.FindResource(sourceName) as BitmapImage;
            }
        }

        /// <summary>
        /// Each navigation handler records the route in AppUIState and resets every sidebar pair
        /// before showing the chosen "on" image. It then navigates and calls the page's Init.
        /// Conference and share center call Init after Navigate, while contacts and settings call
        /// it before.
        /// </summary>
        private void Conference_Click(object sender, RoutedEventArgs e)
        {
            AppUIState.getIntance().MainWindowLabel = MainWindowRoute.ConferencesPage;
            reset_status();
            Conference.Visibility = Visibility.Hidden;
            ConferenceOn.Visibility = Visibility.Visible;
            pageObj = conferencePage;
            PageFrame.NavigationService.Navigate(conferencePage);
            conferencePage.Init();
        }

        private void Contact_Click(object sender, RoutedEventArgs e)
        {
            AppUIState.getIntance().MainWindowLabel = MainWindowRoute.ContactsPage;
            reset_status();
            Contact.Visibility = Visibility.Hidden;
            ContactOn.Visibility = Visibility.Visible;
            contactPage.Init();
            pageObj = contactPage;
            PageFrame.NavigationService.Navigate(contactPage);
        }

        private void ShareCenter_Click(object sender, RoutedEventArgs e)
        {
            AppUIState.getIntance().MainWindowLabel = MainWindowRoute.FoldersPage;
            reset_status();
            ShareCenter.Visibility = Visibility.Hidden;
            ShareCenterOn.Visibility = Visibility.Visible;
            pageObj = shareCenterPage;
            PageFrame.NavigationService.Navigate(shareCenterPage);
            shareCenterPage.Init();
        }

        private void Setting_Click(object sender, RoutedEventArgs e)
        {
            AppUIState.getIntance().MainWindowLabel = MainWindowRoute.SettingsPage;
            reset_status();
            Setting.Visibility = Visibility.Hidden;
            SettingOn.Visibility = Visibility.Visible;
            pageObj = settingPage;
            settingPage.Init();
            PageFrame.NavigationService.Navigate(settingPage);
        }

        /// <summary>
        /// Puts all four sidebar buttons back into their "off" state, so that only one "on" image
        /// is visible at a time.
        /// </summary>
        private void reset_status()
        {
            Conference.Visibility = Visibility.Visible;
            ConferenceOn.Visibility = Visibility.Hidden;
            Contact.Visibility = Visibility.Visible;
            ContactOn.Visibility = Visibility.Hidden;
            ShareCenter.Visibility = Visibility.Visible;
            ShareCenterOn.Visibility = Visibility.Hidden;
            Setting.Visibility = Visibility.Visible;
            SettingOn.Visibility = Visibility.Hidden;
        }

        public void OpenConferenceJoinWebBrowser()
        {
            conferencePage.OpenConferenceJoinWebBrowser();
        }

        public void onEnterContactsEvent(EntContResponse enterpriseContacts, RestAPIResults err)
        {
            contactPage.onEnterContactsEvent(enterpriseContacts,err);
        }

        public void onCloudMeetingListChanged(List<CloudMeetingRoom> rooms, RestAPIResults err)
        {
            DataManager.GetInstance().onCloudMeetingListChanged(rooms, err);
        }

        /// <summary>
        /// A row height of 0 hides the status strip and 30 shows it. For example,
        /// setServerConnected(false) gives the strip a 30-pixel row.
        /// </summary>
        public void setServerConnected(bool bConnected)
        {
            DataManager.GetInstance().ServerConnected = bConnected;
            contactPage.setServerConnected(bConnected);
            if (bConnected)
                WebSocketStatusHeight.Height = new GridLength(0);
            else
                WebSocketStatusHeight.Height = new GridLength(30);
        }

        public void onCallUrlInfo(CallUrlInfoResponse urlInfo, RestAPIResults err)
        {
            // The DataManager also needs the current call type, which is read from AppUIState at
            // the moment the result arrives.
            DataManager.GetInstance().onCallUrlInfo(urlInfo, AppUIState.getIntance().CallType, err);
            contactPage.onCallUrlInfo(urlInfo, err);
        }

        public void onUserProfileChanged(UserProfile userProfile)
        {
            DataManager.GetInstance().onUserProfileChanged(userProfile);
            contactPage.onUserProfileChanged(userProfile);
            settingPage.onUserProfileChanged(userProfile);
        }

        public void onMediaDeviceChanged(MediaDevTypeManaged type, MediaDevEventManaged evt)
        {
            settingPage.onMediaDeviceChanged(type, evt);
        }

        public void SetKitoutFlag(bool isKickout)
        {
            mBKickout = isKickout;
        }
        /// <summary>
        /// App settings are written to the database and the upgrade window is closed on every path.
        /// It shuts down only when exitAppOnClosed is true and mBKickout is false. For example,
        /// after SetKitoutFlag(true), closing calls Logout instead.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            mIsShow = false;
            NemoServiceFactory.getNemoService().dbUpdateAppSettings(AppUIState.getIntance().AppSettingsInfo);
            AppUIState.getIntance().CloseUpgradeWindow();
            if (exitAppOnClosed && !mBKickout)
            {
                Application.Current.Shutdown();
            }
            else
            {
                AppUIState.getIntance().Logout();
            }
        }

        /// <summary>
        /// Clears exitAppOnClosed and then runs the close-time steps directly, without calling
        /// Close. Window_Closed never reads its arguments, so passing nulls is fine.
        /// </summary>
        void LogoutDlgYesClicked()
        {
            exitAppOnClosed = false;
            Window_Closed(null, null);
        }

        private void TitleBar_MouseRightBtnDown(object sender, MouseButtonEventArgs e)
        {
            // A triple right-click on the title bar opens the AEC debug window.
            if (e.ClickCount == 3)
            {
                AppUIState.getIntance().OpenAecDebugWindow();
            }
        }
    }
}
