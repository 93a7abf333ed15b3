/*
 * Page with a web browser that shows a calendar page and opens share center content from its
 * links. OpenWebBrowser fills the configured calendar template with random, locale and enterprise
 * parameters, adds zoom support and navigates. When the template is empty it logs an error and
 * does not navigate. The navigating handler cancels "obnerex-open" links, decodes their url
 * parameter into app state and opens the play window. CleanWebCache disposes the browser.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Navigation;
using System.Net.NetworkInformation;
using log4net;
using FenmeVex.ViewModel;
using FenmeVex.View.Common;

namespace FenmeVex.View
{
    /// <summary>
    /// WebBorwerMySchedulePage.xaml 的交互逻辑
    /// </summary>
    public partial class WebBorwerMySchedulePage : Page
    {
        private static ILog log = LogManager.GetLogger(typeof(WebBorwerMySchedulePage).Name);
        public WebBorwerMySchedulePage()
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
            string url = GetCalendarUrl();
            if (url == string.Empty)
            {
                log.Error("get share center url error !");
                return;
            }

            log.Info("nemo share center url: " + url);    
            try
            {
                // Zoom support is added inside the try, so its failure is logged like a navigation
                // failure.
                WebBrowserZoomInvoker.AddZoomInvoker(this.myWebBrowser);
                this.myWebBrowser.Navigate(url);
            }
            catch (Exception e)
            {
                log.Error("web brower navigate error, url: " + url, e);
            }
        }

        /// <summary>
        /// Only "obnerex-open" links are intercepted; the "url=" parameter is Base64 decoded as
        /// UTF-8 and passed to the share center play window.
        /// </summary>
        private void WebBrowser_Navigating(object sender, System.Windows.Navigation.NavigatingCancelEventArgs e)
        {
            if (e.Uri != null && e.Uri.Scheme != null)
            {               
                // Any other scheme, including ordinary http links in the page, navigates normally.
                if (e.Uri.Scheme.Equals("obnerex-open"))
                {
                    e.Cancel = true;
                    string shareCenterUrl = StringHandle.AnalysisCommon(e.Uri.Query, "url=");
                    // ShareCenterUrl is set before the play window is opened, so the decoded value
                    // is in place when the next line runs.
                    AppUIState.getIntance().ShareCenterUrl = StringHandle.DecodeBase64(System.Text.Encoding.UTF8, shareCenterUrl);
                    AppUIState.getIntance().OpenShareCenterPlayWindow();
                }
            }
        }


        private string GetCalendarUrl()
        {
            // Only the template's length is checked; a non-empty template without {0} loads
            // without the added parameters.
            if (AppUIState.getIntance().Html5Urls.pcCalendarUrl.Length > 0)
            {
                Random rd = new Random();
                int RamNum = rd.Next(1000, 9999);
                // Next excludes its upper bound, giving 1000 to 9998, e.g.
                // "?random=3310&locale=zh-CN&userInEnterprise=true".
                string parmLast = "?random=" + RamNum + "&locale=" + System.Threading.Thread.CurrentThread.CurrentCulture.ToString() + "&userInEnterprise="
                    + (AppUIState.getIntance().UserInEnterprise ? "true" : "false");

                string calendarUrl = string.Format(AppUIState.getIntance().Html5Urls.pcCalendarUrl, parmLast);
     
                return calendarUrl;                
            }
            return string.Empty;
        }        
    }
}
