/*
 * Page with a web browser that shows a live list page and hands one management path to the app.
 * OpenWebBrowser appends random and locale parameters to a configured base URL, adds zoom support
 * and navigates; it logs and returns when the URL is empty. The navigating handler cancels
 * navigation to a fixed manage path and, when a query is present, stores it in app state and opens
 * the host live window. CleanWebCache disposes the browser.
 */
using System;
using System.Windows;
using System.Windows.Media.Animation;
using System.Windows.Navigation;
using System.Net.NetworkInformation;
using log4net;
using System.Windows.Controls;
using FenmeVex.ViewModel;

namespace FenmeVex.View
{
    /// <summary>
    /// WebBorwerCreateLivePage.xaml 的交互逻辑
    /// </summary>
    public partial class WebBorwerCreateLivePage : Page
    {
        private static ILog log = LogManager.GetLogger(typeof(WebBorwerCreateLivePage).Name);
        public WebBorwerCreateLivePage()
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
            string url = GetNemoLiveUrl();
            // The URL is empty only when the configured base URL is empty.
            if (url == string.Empty)
            {
                WebBorwerCreateLivePage.log.Error("get share center url error !");
                return;
            }

            WebBorwerCreateLivePage.log.Info("nemo share center url: " + url);    
            try
            {
                // Zoom support is added inside the try, so a failure there is logged the same way
                // as a navigation failure.
                WebBrowserZoomInvoker.AddZoomInvoker(this.myWebBrowser);
                this.myWebBrowser.Navigate(url);
            }
            catch (Exception e)
            {
                log.Error("web brower navigate error, url: " + url, e);
            }
        }

        private void WebBrowser_Navigating(object sender, System.Windows.Navigation.NavigatingCancelEventArgs e)
        {
            if (e.Uri != null && e.Uri.Scheme != null)
            {
                // Equals is an exact, case-sensitive match, so a trailing slash stops the match;
                // the host is not checked.
                if (e.Uri.LocalPath.Equals("/live/liveVideo/pcclient/manage"))
                {
                    e.Cancel = true;
                    string query = e.Uri.Query;
                    // Navigation is cancelled even when the query is empty, and then nothing
                    // opens.
                    if (null != query && string.Empty != query)
                    {
                        AppUIState.getIntance().HostLiveQuery = query;
                        AppUIState.getIntance().OpenHostLiveWindow();
                    }
                }
            }
        }


        private string GetNemoLiveUrl()
        {
            if (AppUIState.getIntance().Html5Urls.liveListUrl.Length > 0)
            {
                Random rd = new Random();
                int RamNum = rd.Next(1000, 9999);
                // The parameters begin with '&', so they extend a query already in the base URL,
                // e.g. "...?a=1" becomes "...?a=1&random=5173&locale=en-US".
                string searchparm = "&random=" + RamNum + "&locale=" + System.Threading.Thread.CurrentThread.CurrentCulture.ToString();

                string searchUrl = AppUIState.getIntance().Html5Urls.liveListUrl + searchparm;
                return searchUrl;                
            }
            return string.Empty;
        }        
    }
}
