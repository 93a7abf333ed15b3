/*
 * Hosts an embedded browser that shows the scheduled-meeting web page and turns certain
 * navigations from it into client actions. OpenWebBrowser builds the page address from a template
 * held in shared AppUIState, adds zoom support and navigates to it. WebBrowser_Navigating watches
 * every navigation. A query containing openDialog=true opens the scheduling window. The
 * obnerex-call and obnerex-controlmeeting schemes are cancelled, parsed into shared call state and
 * passed to the service as a call-URL lookup.
 */
using FenmeVex.View;
using log4net;
using VellaLix.Module.RestAPI;
using VellaLix.Service;
using VellaLix.Service.Types;
using VellaLix.Utils;
using VellaLix.Utils.Common;
using System;
using System.Web;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using FenmeVex.View.Common;

namespace FenmeVex.View
{
    /// <summary>
    /// WebBorwerAppointmentPage.xaml 的交互逻辑
    /// </summary>
    public partial class WebBorwerAppointmentPage : System.Windows.Controls.Page
    {

        public WebBorwerAppointmentPage()
        {
            InitializeComponent();

            myWebBrowser.Navigating += new NavigatingCancelEventHandler(WebBrowser_Navigating);
        }


        private static ILog log = LogManager.GetLogger(typeof(WebBorwerAppointmentPage).Name);


        /// <summary>
        /// Disposes the browser control itself, so a later OpenWebBrowser would work on a disposed
        /// control.
        /// </summary>
        public void CleanWebCache()
        {
            myWebBrowser.Dispose();
        }

        public void OpenWebBrowser()
        {
            string shareCenterUrl = GetConferenceSchedulerUrl();
            // An empty result means no template is configured; the failure is only logged and
            // nothing loads.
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

            // This query test runs before any scheme test and applies to any scheme. The
            // navigation is not cancelled, so the browser goes on to load it as well.
            if (e.Uri.Query.IndexOf("openDialog=true") != -1)
            {
                AppUIState.getIntance().EditScheduledMeeetingUrl = e.Uri.AbsoluteUri;
                AppUIState.getIntance().OpenScheduleMeetingWindow();
            }
            else if (e.Uri.Scheme.Equals("obnerex-call"))
            {
                // Cancelled so the browser does not try to open the custom scheme itself.
                e.Cancel = true;

                string nemoNumber = FenmeVex.View.Common.StringHandle.AnalysisCommon(e.Uri.Query, "nemoNumber=");
                string scheduledMeetingId = FenmeVex.View.Common.StringHandle.AnalysisCommon(e.Uri.Query, "scheduledMeetingId=");
                string scheduleMeetingPwd = FenmeVex.View.Common.StringHandle.AnalysisCommon(e.Uri.Query, "password=");
                // The password is stored even when the number or meeting id is missing and no call
                // follows.
                AppUIState.getIntance().ScheduledEvent.password = scheduleMeetingPwd;

                // Both the number and the meeting id must be present; otherwise no call state
                // changes.
                if ((nemoNumber != null) && (nemoNumber != string.Empty)
                    && (scheduledMeetingId != null) && (scheduledMeetingId != string.Empty))
                {
                    AppUIState.getIntance().IsScheduledMeeetingControl = true;
                    AppUIState.getIntance().ScheduledMeeetingId = scheduledMeetingId;
                    AppUIState.getIntance().CallType = FenmeVex.ViewModel.UIDialType.AudioVideo;

                    AppUIState.getIntance().CallSessionMode = FenmeVex.ViewModel.UICallSessionMode.CallOnly;

                    AppUIState.getIntance().mAnonymousCall = false;

                    // All the call state above is set before the lookup is requested.
                    NemoServiceFactory.getNemoService().restGetCallUrlInfo(nemoNumber);
                }

            }
            else if (e.Uri.Scheme.Equals("obnerex-controlmeeting"))  // 常规会议控制
            {
                e.Cancel = true;

                // Control-meeting links carry the room number under conferenceRoomNumber and also
                // keep the title. They use the MeetingMgr call type instead of AudioVideo and
                // leave the stored meeting password untouched.
                string nemoNumber = FenmeVex.View.Common.StringHandle.AnalysisCommon(e.Uri.Query, "conferenceRoomNumber=");
                string scheduledMeetingId = FenmeVex.View.Common.StringHandle.AnalysisCommon(e.Uri.Query, "scheduledMeetingId=");
                string scheduledMeetingTitle = FenmeVex.View.Common.StringHandle.AnalysisCommon(e.Uri.Query, "title=");
                if ((nemoNumber != null) && (nemoNumber != string.Empty)
                    && (scheduledMeetingId != null) && (scheduledMeetingId != string.Empty))
                {
                    AppUIState.getIntance().IsScheduledMeeetingControl = true;
                    AppUIState.getIntance().ScheduledMeeetingId = scheduledMeetingId;
                    AppUIState.getIntance().ScheduledMeeetingTitle = scheduledMeetingTitle;
                    AppUIState.getIntance().CallType = FenmeVex.ViewModel.UIDialType.MeetingMgr;

                    AppUIState.getIntance().CallSessionMode = FenmeVex.ViewModel.UICallSessionMode.CallOnly;

                    AppUIState.getIntance().mAnonymousCall = false;

                    NemoServiceFactory.getNemoService().restGetCallUrlInfo(nemoNumber);
                }
            }

        }

        private string GetConferenceSchedulerUrl()
        {
            if (AppUIState.getIntance().Html5Urls.pcScheduledMeetingUrl.Length != 0)
            {
                // A new Random is created on each call, and Next's upper bound is exclusive, so
                // the value lies in 1000 to 9998.
                Random r = new Random();
                int radom = r.Next(1000, 9999);
                string customArgs = "?random=" + radom + "&locale=" + System.Threading.Thread.CurrentThread.CurrentCulture.ToString() + "&userInEnterprise="
                    + (AppUIState.getIntance().UserInEnterprise ? "true" : "false");
                // The arguments go into the template's format placeholder. For example, a template
                // ending in {0} gets "?random=4821&locale=en-US&userInEnterprise=true" appended
                // there.
                return string.Format(AppUIState.getIntance().Html5Urls.pcScheduledMeetingUrl, customArgs);
            }

            return string.Empty;
        }


    }
}
