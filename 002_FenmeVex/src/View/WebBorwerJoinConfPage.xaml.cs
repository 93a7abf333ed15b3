/*
 * Page with a web browser that shows a join-meeting page and turns its "torrera" links into calls.
 * OpenWebBrowser fills the configured URL template with random, locale and enterprise parameters,
 * adds zoom support and navigates. The navigating handler reads number, autoMute and closeCamera
 * from the link query and stores call settings in DataManager and AppUIState. It then asks the
 * service for call URL info using the GB2312 URL-encoded number. CleanWebCache disposes the
 * browser.
 */
using System;
using System.Windows;
using System.Windows.Media.Animation;
using System.Windows.Navigation;
using System.Net.NetworkInformation;
using log4net;
using System.Windows.Controls;
using FenmeVex.ViewModel;
using FenmeVex.View.Common;

namespace FenmeVex.View
{
    /// <summary>
    /// WebBorwerJoinConfPage.xaml 的交互逻辑
    /// </summary>
    public partial class WebBorwerJoinConfPage : Page
    {
        private static ILog log = LogManager.GetLogger(typeof(WebBorwerJoinConfPage).Name);
        public WebBorwerJoinConfPage()
        {
            InitializeComponent();
            this.myWebBrowser.Navigating += new NavigatingCancelEventHandler(this.WebBrowser_Navigating);
        }

        public void CleanWebCache()
        {
            this.myWebBrowser.Dispose();
        }

        public void OpenWebBrowser()
        {           
            string url = GetJoinMeetingUrl();
            if (url == string.Empty)
            {
                // An empty URL means the join-meeting template is empty; the page is then left
                // unloaded.
                log.Error("get share center url error !");
                return;
            }

            log.Info("nemo share center url: " + url);    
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
        /// Handles "torrera" links: host "call" starts an audio-video call, host "sharecontent"
        /// starts a content-only call. Both are cancelled so the browser does not try to open the
        /// custom scheme.
        /// </summary>
        private void WebBrowser_Navigating(object sender, System.Windows.Navigation.NavigatingCancelEventArgs e)
        {
            if (e.Uri != null && e.Uri.Scheme != null)
            {
                // Equals is ordinal and case-sensitive, but Uri stores schemes in lower case, so
                // an upper-case scheme in the link still matches.
                if (e.Uri.Scheme.Equals("torrera"))
                {
                    if (e.Uri.Host.Equals("call"))
                    {
                        e.Cancel = true;
                        // Only the exact text "true" turns either mute flag on; any other value
                        // leaves it off.
                        string autoMute = StringHandle.AnalysisCommon(e.Uri.Query, "autoMute=");
                        string closeCamera = StringHandle.AnalysisCommon(e.Uri.Query, "closeCamera=");                        
                        string callDialNum = StringHandle.AnalysisCommon(e.Uri.Query, "number=");
                        // Without a number the navigation stays cancelled but no call starts.
                        if (callDialNum != string.Empty && callDialNum.Length > 0)
                        {
                            // DataManager keeps the raw number while the service gets the
                            // URL-encoded form; plain digits such as 9001234 encode unchanged.
                            string number = System.Web.HttpUtility.UrlEncode(callDialNum, System.Text.Encoding.GetEncoding("GB2312"));
                            DataManager.GetInstance().callNumber = callDialNum;
                            // The int and comparison steps reduce to closeCamera being "true"; the
                            // next line does the same for autoMute.
                            DataManager.GetInstance().InCallVideoMute = (closeCamera.Equals("true") ? 1 : 0) > 0 ? true : false;
                            DataManager.GetInstance().InCallMicMute = (autoMute.Equals("true") ? 1 : 0) > 0 ? true : false;
                            // All four AppUIState values are set before the request, so they are
                            // already in place when the service call is made.
                            AppUIState.getIntance().CallType = UIDialType.AudioVideo;
                            AppUIState.getIntance().IsScheduledMeeetingControl = false;
                            AppUIState.getIntance().CallSessionMode = UICallSessionMode.CallOnly;
                            AppUIState.getIntance().mAnonymousCall = false;
                            VellaLix.Service.NemoServiceFactory.getNemoService().restGetCallUrlInfo(number);
                        }
                    }
                    else if (e.Uri.Host.Equals("sharecontent"))
                    {
                        // Content-only calls leave the mute flags and the stored number unchanged;
                        // in AppUIState only CallType differs from the call branch.
                        e.Cancel = true;
                        string callDialNum = StringHandle.AnalysisCommon(e.Uri.Query, "number=");
                        if (callDialNum != string.Empty && callDialNum.Length > 0)
                        {
                            string number = System.Web.HttpUtility.UrlEncode(callDialNum, System.Text.Encoding.GetEncoding("GB2312"));
                            AppUIState.getIntance().CallType = UIDialType.ContentOnly;
                            AppUIState.getIntance().IsScheduledMeeetingControl = false;
                            AppUIState.getIntance().CallSessionMode = UICallSessionMode.CallOnly;
                            AppUIState.getIntance().mAnonymousCall = false;
                            VellaLix.Service.NemoServiceFactory.getNemoService().restGetCallUrlInfo(number);
                        }
                    }
                }
            }
        }


        private string GetJoinMeetingUrl()
        {
            if (AppUIState.getIntance().Html5Urls.pcJoinMeetingUrl.Length > 0)
            {
                Random rd = new Random();
                // Next excludes its upper bound, so the value is 1000 to 9998.
                int RamNum = rd.Next(1000, 9999);
                string parmLast = "?random=" + RamNum + "&locale=" + System.Threading.Thread.CurrentThread.CurrentCulture.ToString() + "&userInEnterprise="
                    + (AppUIState.getIntance().UserInEnterprise ? "true" : "false");

                // {0} receives the whole query with its leading '?', e.g.
                // "?random=2048&locale=en-US&userInEnterprise=false".
                string joinMeetingUrl = string.Format(AppUIState.getIntance().Html5Urls.pcJoinMeetingUrl, parmLast);

                return joinMeetingUrl;
            }
            return string.Empty;
        }        
    }
}
