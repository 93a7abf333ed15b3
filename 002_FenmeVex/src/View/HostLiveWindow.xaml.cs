// The live-hosting window. It shows the live
// manage page for AppUIState.HostLiveQuery (set by WebBorwerCreateLivePage); its link to a live's
// control page opens that page in the meeting manager window (live control), and its start-live
// link dials the live.
using System;
using System.Windows;
using System.Windows.Navigation;
using log4net;
using FenmeVex.View.Common;
using FenmeVex.ViewModel;

namespace FenmeVex.View
{
    /// <summary>
    /// HostLiveWindow.xaml 的交互逻辑
    /// </summary>
    public partial class HostLiveWindow : Window
    {
        private static ILog log = LogManager.GetLogger(typeof(HostLiveWindow).Name);

        /// <summary>
        /// Set by CloseHostLiveWeb, which AppUIState calls before it closes this window; when it is
        /// still false at Window_Closed, the user closed the window.
        /// </summary>
        private bool mWebClosed = false;

        /// <summary>
        /// AppUIState creates the window right after setting HostLiveQuery, so the page is loaded
        /// here.
        /// </summary>
        public HostLiveWindow()
        {
            InitializeComponent();
            this.myWebBrowser.Navigating += new NavigatingCancelEventHandler(this.WebBrowser_Navigating);

            OpenHostLiveWebBrowser();
        }

        public void CloseHostLiveWeb()
        {
            mWebClosed = true;
            this.myWebBrowser.Dispose();
        }

        private void OpenHostLiveWebBrowser()
        {
            string url = GetHostLiveUrl();
            if (url == string.Empty)
            {
                log.Error("get host live url error !");
                return;
            }
            log.Info("host live url: " + url);

            try
            {
                WebBrowserZoomInvoker.AddZoomInvoker(this.myWebBrowser);
                this.myWebBrowser.Navigate(url);
            }
            catch (Exception e)
            {
                log.Error("web brower navigate error, url: " + url, e);
            }
        }

        /// <summary>
        /// liveHostUrl holds "{0}" right after its "manage" path; HostLiveQuery is the query of the
        /// manage link, starting with "?".
        /// </summary>
        private string GetHostLiveUrl()
        {
            if (AppUIState.getIntance().Html5Urls.liveHostUrl.Length > 0)
            {
                return string.Format(AppUIState.getIntance().Html5Urls.liveHostUrl, AppUIState.getIntance().HostLiveQuery);
            }
            return string.Empty;
        }

        /// <summary>
        /// The link to a live's control page is not loaded here: its query becomes LiveInfoQuery and
        /// the meeting manager window opens that page for live control. The "torrera" start-live
        /// link ("torrera://startlive?liveId=…&amp;number=…") dials the number in live mode, so the
        /// call starts that live.
        /// </summary>
        private void WebBrowser_Navigating(object sender, NavigatingCancelEventArgs e)
        {
            if (e.Uri != null && e.Uri.Scheme != null)
            {
                if (e.Uri.Scheme.Equals("torrera") && e.Uri.Host.Equals("startlive"))
                {
                    e.Cancel = true;
                    string liveId = StringHandle.AnalysisCommon(e.Uri.Query, "liveId=");
                    string callDialNum = StringHandle.AnalysisCommon(e.Uri.Query, "number=");
                    if (callDialNum != string.Empty && callDialNum.Length > 0)
                    {
                        string number = System.Web.HttpUtility.UrlEncode(callDialNum, System.Text.Encoding.GetEncoding("GB2312"));
                        AppUIState.getIntance().NemoLiveId = liveId;
                        AppUIState.getIntance().LiveAction = "start";
                        AppUIState.getIntance().CallType = UIDialType.AudioVideo;
                        AppUIState.getIntance().IsScheduledMeeetingControl = false;
                        AppUIState.getIntance().CallSessionMode = UICallSessionMode.GalvelioLive;
                        AppUIState.getIntance().mAnonymousCall = false;
                        VellaLix.Service.NemoServiceFactory.getNemoService().restGetCallUrlInfo(number);
                    }
                }
                else if (e.Uri.LocalPath.Equals("/live/liveVideo/pcclient/control"))
                {
                    e.Cancel = true;
                    string query = e.Uri.Query;
                    if (null != query && string.Empty != query)
                    {
                        AppUIState.getIntance().LiveInfoQuery = query;
                        AppUIState.getIntance().OpenMeetingMgrWindow(true);
                    }
                }
            }
        }

        /// <summary>
        /// Opening this window hid the main window, so closing it by the user brings the main window
        /// back.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            if (!mWebClosed)
            {
                AppUIState.getIntance().CloseHostLiveWindow();
                AppUIState.getIntance().OpenMainControlWindow();
            }
        }
    }
}
