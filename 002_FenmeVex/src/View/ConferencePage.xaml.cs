/*
 * Switches a frame between six reusable sub-pages using pairs of plain and highlighted buttons.
 * Each click handler follows the same order. It stores its route in the shared AppUIState, calls
 * reset_status, swaps its own button pair, records the target in pageObj, navigates PageFrame and
 * then calls OpenWebBrowser on the target. Init replays the stored route so the page comes back on
 * the last chosen tab. Three handlers also clear a "new item" flag on the DataManager singleton.
 */
using System.Windows;
using System.Windows.Controls;
using FenmeVex.ViewModel;
using System.Windows.Navigation;

namespace FenmeVex.View
{
    /// <summary>
    /// ConferencePage.xaml 的交互逻辑
    /// </summary>
    public partial class ConferencePage : Page
    {
        /// <summary>
        /// Holds the sub-page last navigated to. OpenConferenceJoinWebBrowser compares it by
        /// reference to tell whether the join page is the one showing.
        /// </summary>
        private object pageObj;
        /// <summary>
        /// Each sub-page is built once with this page and reused on every switch, so its state
        /// persists between tab changes.
        /// </summary>
        WebBorwerJoinConfPage mJoinConfPage = new WebBorwerJoinConfPage();
        WebBorwerLaunchConfPage mLaunchConfPage = new WebBorwerLaunchConfPage();
        WebBorwerHostConfPage mHostConfPage = new WebBorwerHostConfPage();
        WebBorwerAppointmentPage mAppointmentPage = new WebBorwerAppointmentPage();
        WebBorwerCreateLivePage mCreateLivePage = new WebBorwerCreateLivePage();
        WebBorwerMySchedulePage mMySchedulePage = new WebBorwerMySchedulePage();

        private static log4net.ILog log = log4net.LogManager.GetLogger(typeof(ConferencePage).Name);

        public ConferencePage()
        {
            InitializeComponent();
            // The DataManager singleton becomes the binding source for this page's XAML.
            this.DataContext = DataManager.GetInstance();
            // None of the handlers reads sender or e, so calling one with nulls behaves like a
            // click. The join tab is therefore selected and its browser opened during
            // construction.
            JoinConferenceBtn_Click(null, null);
        }

        public void Init()
        {
            // ConfPageLabel is written by every handler below. For example, if My Schedule was the
            // last tab, Init runs MyScheduleBtn_Click again, which re-navigates, reopens the
            // browser and clears HaveNewSchedule. Any unlisted route falls back to the join tab.
            switch (AppUIState.getIntance().ConfPageLabel)
            {
                case ConfPageRoute.ConfAddPage:
                    JoinConferenceBtn_Click(null,null);
                    break;
                case ConfPageRoute.ConfLaunchPage:
                    LaunchConferenceBtn_Click(null,null);
                    break;
                case ConfPageRoute.ConfHostPage:
                    HostConferenceBtn_Click(null,null);
                    break;
                case ConfPageRoute.ConfMeetingPage:
                    AppointmentBtn_Click(null,null);
                    break;
                case ConfPageRoute.ConfLivePage:
                    NemoLiveBtn_Click(null,null);
                    break;
                case ConfPageRoute.ConfMySchedulePage:
                    MyScheduleBtn_Click(null,null);
                    break;
                default:
                    JoinConferenceBtn_Click(null, null);
                    break;
            }
        }

        public void OpenConferenceJoinWebBrowser()
        {
            // Does nothing unless the join page is the current sub-page.
            if (pageObj == mJoinConfPage)
            {
                mJoinConfPage.OpenWebBrowser();
            }
        }
        #region

        /// <summary>
        /// Shows every plain button and hides every highlighted one. Each handler calls this first
        /// and then flips only its own pair, so at most one highlighted button stays visible.
        /// Highlighted buttons are Hidden and keep their layout space, while the selected plain
        /// button is Collapsed and gives its space up.
        /// </summary>
        private void reset_status()
        {
            JoinConferenceBtn.Visibility = Visibility.Visible;
            JoinConferenceOnBtn.Visibility = Visibility.Hidden;

            LaunchConferenceBtn.Visibility = Visibility.Visible;
            LaunchConferenceOnBtn.Visibility = Visibility.Hidden;
            HostConferenceBtn.Visibility = Visibility.Visible;
            HostConferenceOnBtn.Visibility = Visibility.Hidden;
            AppointmentBtn.Visibility = Visibility.Visible;
            AppointmentOnBtn.Visibility = Visibility.Hidden;
            NemoLiveBtn.Visibility = Visibility.Visible;
            NemoLiveOnBtn.Visibility = Visibility.Hidden;
            MyScheduleBtn.Visibility = Visibility.Visible;
            MyScheduleOnBtn.Visibility = Visibility.Hidden;
        }

        private void JoinConferenceBtn_Click(object sender, RoutedEventArgs e)
        {
            // The route is saved before the switch so that a later Init restores this tab.
            AppUIState.getIntance().ConfPageLabel = ConfPageRoute.ConfAddPage;
            this.reset_status();
            JoinConferenceBtn.Visibility = Visibility.Collapsed;
            JoinConferenceOnBtn.Visibility = Visibility.Visible;
            pageObj = mJoinConfPage;
            // The frame navigates first and the web browser is opened afterwards on the page that
            // was just shown.
            PageFrame.NavigationService.Navigate(mJoinConfPage); //调用页面导航方法  
            mJoinConfPage.OpenWebBrowser();
        }

        private void LaunchConferenceBtn_Click(object sender, RoutedEventArgs e)
        {
            AppUIState.getIntance().ConfPageLabel = ConfPageRoute.ConfLaunchPage;
            this.reset_status();
            LaunchConferenceBtn.Visibility = Visibility.Collapsed;
            LaunchConferenceOnBtn.Visibility = Visibility.Visible;
            pageObj = mLaunchConfPage;
            PageFrame.NavigationService.Navigate(mLaunchConfPage); //调用页面导航方法  
            mLaunchConfPage.OpenWebBrowser();
        }

        private void HostConferenceBtn_Click(object sender, RoutedEventArgs e)
        {
            AppUIState.getIntance().ConfPageLabel = ConfPageRoute.ConfHostPage;
            this.reset_status();
            HostConferenceBtn.Visibility = Visibility.Collapsed;
            HostConferenceOnBtn.Visibility = Visibility.Visible;
            pageObj = mHostConfPage;
            PageFrame.NavigationService.Navigate(mHostConfPage); //调用页面导航方法  
            mHostConfPage.OpenWebBrowser();
        }

        private void AppointmentBtn_Click(object sender, RoutedEventArgs e)
        {
            AppUIState.getIntance().ConfPageLabel = ConfPageRoute.ConfMeetingPage;
            this.reset_status();
            AppointmentBtn.Visibility = Visibility.Collapsed;
            AppointmentOnBtn.Visibility = Visibility.Visible;
            pageObj = mAppointmentPage;
            PageFrame.NavigationService.Navigate(mAppointmentPage); //调用页面导航方法  
            mAppointmentPage.OpenWebBrowser();
            // Opening the tab clears HaveNewConf. The live and schedule handlers clear their own
            // flags in the same way.
            DataManager.GetInstance().HaveNewConf = false;
        }

        private void NemoLiveBtn_Click(object sender, RoutedEventArgs e)
        {
            AppUIState.getIntance().ConfPageLabel = ConfPageRoute.ConfLivePage;
            this.reset_status();
            NemoLiveBtn.Visibility = Visibility.Collapsed;
            NemoLiveOnBtn.Visibility = Visibility.Visible;
            pageObj = mCreateLivePage;
            PageFrame.NavigationService.Navigate(mCreateLivePage); //调用页面导航方法  
            mCreateLivePage.OpenWebBrowser();
            DataManager.GetInstance().HaveNewLive = false;      
        }

        private void MyScheduleBtn_Click(object sender, RoutedEventArgs e)
        {
            AppUIState.getIntance().ConfPageLabel = ConfPageRoute.ConfMySchedulePage;
            this.reset_status();
            MyScheduleBtn.Visibility = Visibility.Collapsed;
            MyScheduleOnBtn.Visibility = Visibility.Visible;
            pageObj = mMySchedulePage;
            PageFrame.NavigationService.Navigate(mMySchedulePage); //调用页面导航方法  
            mMySchedulePage.OpenWebBrowser();
            DataManager.GetInstance().HaveNewSchedule = false;
        }

        #endregion
    }
}
