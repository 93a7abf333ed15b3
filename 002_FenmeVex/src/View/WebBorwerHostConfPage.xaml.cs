/*
 * Hosts an embedded browser that shows the host-meeting web page and starts meeting management
 * when the page navigates to the torrera scheme with host hostmeeting. OpenWebBrowser fills the
 * page template from shared AppUIState with a random value, the locale and the enterprise flag,
 * adds zoom support and navigates. WebBrowser_Navigating cancels the intercepted link, resets the
 * scheduled-meeting state and asks the service for call-URL information for the given number.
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
    /// WebBorwerHostConfPage.xaml 的交互逻辑
    /// </summary>
    public partial class WebBorwerHostConfPage : Page
    {

        public WebBorwerHostConfPage()
        {
            InitializeComponent();

            myWebBrowser.Navigating += new NavigatingCancelEventHandler(WebBrowser_Navigating);
        }


        private static ILog log = LogManager.GetLogger(typeof(WebBorwerHostConfPage).Name);


        public void CleanWebCache()
        {
            // Disposes the browser control, so the page cannot navigate again afterwards.
            myWebBrowser.Dispose();
        }

        public void OpenWebBrowser()
        {
            string shareCenterUrl = GetHostMeetingUrl();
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
            if (e.Uri == null || e.Uri.Scheme == null)
            {
                return;
            }

            // Only torrera links with host hostmeeting are intercepted; every other navigation
            // proceeds normally.
            if (e.Uri.Scheme.Equals("torrera") && e.Uri.Host.Equals("hostmeeting"))
            {
                e.Cancel = true;

                string conferenceID = FenmeVex.View.Common.StringHandle.AnalysisCommon(e.Uri.Query, "number=");
                if ((conferenceID != string.Empty) && (conferenceID.Length > 0))
                {
                    // The number is URL-encoded using GB2312 bytes, so plain digits such as "123"
                    // pass through unchanged, while other characters become %XX pairs from that
                    // encoding.
                    string es_Url_ConferenceID = System.Web.HttpUtility.UrlEncode(conferenceID, System.Text.Encoding.GetEncoding("GB2312"));

                    // Clears the scheduled-meeting flag and id, so the call is handled as an
                    // ordinary meeting. CallSessionMode is left as it was.
                    AppUIState.getIntance().IsScheduledMeeetingControl = false;
                    AppUIState.getIntance().ScheduledMeeetingId = string.Empty;

                    AppUIState.getIntance().CallType = FenmeVex.ViewModel.UIDialType.MeetingMgr;
                    AppUIState.getIntance().mAnonymousCall = false;

                    NemoServiceFactory.getNemoService().restGetCallUrlInfo(es_Url_ConferenceID);
                }
            }
        }


        private string GetHostMeetingUrl()
        {
            if (AppUIState.getIntance().Html5Urls.pcHostMeetingUrl.Length != 0)
            {
                Random r = new Random();
                // The random value lies in 1000 to 9998, because Next's upper bound is exclusive.
                int radom = r.Next(1000, 9999);
                string customArgs = "?random=" + radom + "&locale=" + System.Threading.Thread.CurrentThread.CurrentCulture.ToString() + "&userInEnterprise="
                    + (AppUIState.getIntance().UserInEnterprise ? "true" : "false");
                return string.Format(AppUIState.getIntance().Html5Urls.pcHostMeetingUrl, customArgs);
            }

            return string.Empty;
        }


    }
}
