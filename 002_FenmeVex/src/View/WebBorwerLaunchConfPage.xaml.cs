/*
 * Hosts an embedded browser that shows the invite-meeting web page and starts an audio-video call
 * when the page navigates to the torrera scheme with host call. OpenWebBrowser fills the page
 * template from shared AppUIState with a random value, the locale and the enterprise flag, adds
 * zoom support and navigates. WebBrowser_Navigating cancels the intercepted link, sets call-only,
 * non-anonymous call state and asks the service for call-URL information for the given number.
 */
using FenmeVex.View;
using log4net;
using VellaLix.Service;
using VellaLix.Service.Types;
using VellaLix.Utils;
using VellaLix.Utils.Common;
using System;
using System.Text;
using System.Web;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using FenmeVex.View.Common;

namespace FenmeVex.View
{
    /// <summary>
    /// WebBorwerLaunchConfPage.xaml 的交互逻辑
    /// </summary>
    public partial class WebBorwerLaunchConfPage : Page
    {

        public WebBorwerLaunchConfPage()
        {
            InitializeComponent();

            myWebBrowser.Navigating += new NavigatingCancelEventHandler(WebBrowser_Navigating);
        }


        private static ILog log = LogManager.GetLogger(typeof(WebBorwerLaunchConfPage).Name);


        public void CleanWebCache()
        {
            // Disposes the browser control, so the page cannot navigate again afterwards.
            myWebBrowser.Dispose();
        }

        public void OpenWebBrowser()
        {
            string shareCenterUrl = GetInviteMeetingUrl();
            if (shareCenterUrl == string.Empty)
            {
                log.Error("get share center url error !");
                return;
            }
            log.Info("nemo share center url: " + shareCenterUrl);

            try
            {

                WebBrowserZoomInvoker.AddZoomInvoker(myWebBrowser);
                myWebBrowser.Navigate(shareCenterUrl);
            }
            catch (Exception ex)
            {
                log.Error("web brower navigate error, url: " + shareCenterUrl, ex);
            }
        }


        private void WebBrowser_Navigating(object sender, NavigatingCancelEventArgs e)
        {
            if (e.Uri == null ||  e.Uri.Scheme == null)
            {
                return;
            }
            // Only torrera links with host call are intercepted; every other navigation proceeds
            // normally.
            if (e.Uri.Scheme.Equals("torrera") && e.Uri.Host.Equals("call"))
            {
                e.Cancel = true;
                
                string conferenceID = FenmeVex.View.Common.StringHandle.AnalysisCommon(e.Uri.Query, "number=");
                if ((conferenceID != string.Empty) && (conferenceID.Length > 0))
                {
                    // The number is URL-encoded using GB2312 bytes before the lookup, so plain
                    // digits pass through unchanged.
                    string es_Url_ConferenceID = System.Web.HttpUtility.UrlEncode(conferenceID, System.Text.Encoding.GetEncoding("GB2312"));

                    AppUIState.getIntance().CallType = FenmeVex.ViewModel.UIDialType.AudioVideo;
                    // Clears the scheduled-meeting flag but, unlike the host-meeting page, leaves
                    // ScheduledMeeetingId as it was.
                    AppUIState.getIntance().IsScheduledMeeetingControl = false;

                    AppUIState.getIntance().CallSessionMode = FenmeVex.ViewModel.UICallSessionMode.CallOnly;
                    AppUIState.getIntance().mAnonymousCall = false;

                    NemoServiceFactory.getNemoService().restGetCallUrlInfo(es_Url_ConferenceID);
                }
            }
        }


        private string GetInviteMeetingUrl()
        {
            if (AppUIState.getIntance().Html5Urls.pcInviteMeetingUrl.Length != 0)
            {
                Random r = new Random();
                // The random value lies in 1000 to 9998, because Next's upper bound is exclusive.
                int radom = r.Next(1000, 9999);
                string customArgs = "?random=" + radom + "&locale=" + System.Threading.Thread.CurrentThread.CurrentCulture.ToString() + "&userInEnterprise="
                    + (AppUIState.getIntance().UserInEnterprise ? "true" : "false");
                return string.Format(AppUIState.getIntance().Html5Urls.pcInviteMeetingUrl, customArgs);
            }

            return string.Empty;
        }

        /// <summary>
        /// Static method returning the server address stored in the service database. The WebMethod
        /// and ScriptMethod attributes mark it for ASP.NET script-service exposure.
        /// </summary>
        [System.Web.Services.WebMethod]
        [System.Web.Script.Services.ScriptMethod]
        public static string GetServerHost()
        {
            return NemoServiceFactory.getNemoService().dbGetServerAddress();
        }

    }
}
