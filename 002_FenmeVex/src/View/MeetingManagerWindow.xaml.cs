// The meeting-control window. It shows the
// meeting-control web page of the current room (AppUIState.MeetingRoomNumber), or the live control
// page (AppUIState.LiveInfoQuery) when opened for a live.
using System;
using System.Windows;
using log4net;
using FenmeVex.View.Common;

namespace FenmeVex.View
{
    /// <summary>
    /// MeetingManagerWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MeetingManagerWindow : Window
    {
        private static ILog log = LogManager.GetLogger(typeof(MeetingManagerWindow).Name);

        /// <summary>
        /// Set by CloseMeettingMgrWeb, which AppUIState calls before it closes this window; when it
        /// is still false at Window_Closed, the user closed the window.
        /// </summary>
        private bool mWebClosed = false;

        public MeetingManagerWindow()
        {
            InitializeComponent();
        }

        public void OpenMeetingMgrWebBrowser(bool isLiveControl)
        {
            string url = isLiveControl ? GetLiveControlUrl() : GetMeetingControlUrl();
            if (url == string.Empty)
            {
                log.Error("get meeting control url error, isLiveControl: " + isLiveControl);
                return;
            }
            log.Info("meeting control url: " + url);

            if (AppUIState.getIntance().IsScheduledMeeetingControl && AppUIState.getIntance().ScheduledMeeetingTitle.Length > 0)
            {
                this.Title = AppUIState.getIntance().ScheduledMeeetingTitle;
            }

            try
            {
                WebBrowserZoomInvoker.AddZoomInvoker(myWebBrowser);
                myWebBrowser.Navigate(url);
            }
            catch (Exception ex)
            {
                log.Error("web brower navigate error, url: " + url, ex);
            }
        }

        public void CloseMeettingMgrWeb()
        {
            mWebClosed = true;
            myWebBrowser.Dispose();
        }

        /// <summary>
        /// meetingControlUrl holds "{0}" for the conference number. A scheduled meeting also passes
        /// its id, as the appointment page's links give it.
        /// </summary>
        private string GetMeetingControlUrl()
        {
            if (AppUIState.getIntance().Html5Urls.meetingControlUrl.Length > 0)
            {
                string url = string.Format(AppUIState.getIntance().Html5Urls.meetingControlUrl, AppUIState.getIntance().MeetingRoomNumber);
                if (AppUIState.getIntance().IsScheduledMeeetingControl && AppUIState.getIntance().ScheduledMeeetingId.Length > 0)
                {
                    url = url + "&scheduledMeetingId=" + AppUIState.getIntance().ScheduledMeeetingId;
                }
                return url;
            }
            return string.Empty;
        }

        /// <summary>
        /// liveInfoUrl holds "{0}" right after its "control" path; LiveInfoQuery is the query of the
        /// live-control link that HostLiveWindow intercepted, starting with "?".
        /// </summary>
        private string GetLiveControlUrl()
        {
            if (AppUIState.getIntance().Html5Urls.liveInfoUrl.Length > 0)
            {
                return string.Format(AppUIState.getIntance().Html5Urls.liveInfoUrl, AppUIState.getIntance().LiveInfoQuery);
            }
            return string.Empty;
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            if (!mWebClosed)
            {
                AppUIState.getIntance().CloseMeetingManagerWindow();
            }
        }
    }
}
