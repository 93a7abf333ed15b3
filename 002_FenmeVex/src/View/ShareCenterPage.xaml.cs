/*
 * Hosts a WPF WebBrowser that shows a share-center web page and handles the custom-scheme links
 * that page navigates to. Init creates the browser, hooks its load and navigation events, places
 * it in FolersBD and navigates to the page. CleanWebCache disposes the browser and clears the
 * field, so OpenShareCenterWebBrowser only has a browser to use between Init and CleanWebCache.
 * The request URL is built from a configured format string, and an "n-ua" header describing the
 * app version, device and OS is sent with it.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using System.Windows.Threading;
using log4net;
using mshtml;
using System.Net.NetworkInformation;
using System.Diagnostics;
using System.Threading;
using FenmeVex.View.Common;

using VellaLix.Utils.Common;

namespace FenmeVex.View
{
    /// <summary>
    /// Interaction logic for ShareCenterPage
    /// </summary>
    public partial class ShareCenterPage : Page
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(ShareCenterPage).Name);

        /// <summary>
        /// Null before Init and again after CleanWebCache.
        /// </summary>
        private WebBrowser mWebBrower;


        #region 外部接口

        public ShareCenterPage()
        {
            InitializeComponent();
        }

        public void Init()
        {
            mWebBrower = new WebBrowser();
            mWebBrower.LoadCompleted += WebBrowser_LoadCompleted;
            mWebBrower.Navigating += WebBrowser_Navigating;
            FolersBD.Child = mWebBrower;

            OpenShareCenterWebBrowser();
        }

        public void CleanWebCache()
        {
            if (mWebBrower != null)
            {
                mWebBrower.Dispose();
                mWebBrower = null;
            }
        }

        public void OpenShareCenterWebBrowser()
        {
            string url = GetShareCenterUrl();
            // GetShareCenterUrl returns string.Empty when no format string is configured, so
            // navigation is skipped and only an error is logged.
            if (url == string.Empty)
            {
                log.Error("get share center url error !");
                return;
            }

            log.Info("nemo share center url: " + url);

            try
            {
                WebBrowserZoomInvoker.AddZoomInvoker(mWebBrower);
                // The fourth Navigate argument is extra HTTP headers, so the n-ua line goes out
                // with the request. The empty target frame and null post data load the page in
                // place as a GET.
                mWebBrower.Navigate(url, "", null, nuaHeader());
            }
            catch (Exception e)
            {
                log.Error("web brower navigate error, url: " + url, e);
            }

        }
        /// <summary>
        /// Builds "n-ua:PL=Windows&amp;AV=..&amp;DR=..&amp;MF=..&amp;MO=..&amp;OS=..". A version
        /// with fewer than four dot-separated parts leaves out AV and DR. A non-numeric second or
        /// third part makes Convert.ToInt32 throw.
        /// </summary>
        public string nuaHeader()
        {
            string strPL = "PL=Windows";
            string swVersion = VersionUtil.getSoftwareVersion();
            if (swVersion.Contains("."))
            {
                string[] swVersionArray = swVersion.Split('.');
                if (swVersionArray.Length >= 4)
                {
                    // The second and third parts are zero-padded to two digits. For example,
                    // "3.5.7.1234" gives AV=30507 and DR=1234.
                    strPL = strPL
                         + "&AV=" + swVersionArray[0] + string.Format("{0:D2}", Convert.ToInt32(swVersionArray[1])) + string.Format("{0:D2}", Convert.ToInt32(swVersionArray[2]));
                    strPL = strPL + "&DR=" + swVersionArray[3];
                }
            }
            strPL = strPL + "&MF=" + SysInfoUtil.getManufacturer();
            strPL = strPL + "&MO=" + SysInfoUtil.getModel();
            strPL = strPL + "&OS=" + OperationSystem.getOSVersion();
            strPL = "n-ua:" + strPL;
            return strPL;
        }
        #endregion

        #region webrower 事件处理

        private void WebBrowser_LoadCompleted(object sender, NavigationEventArgs e)
        {
            // Hides the page's scrollbars by setting overflow hidden on the root element and
            // scroll="no" on the body. The cast expects an HTML document.
            HTMLDocument doc = (HTMLDocument)mWebBrower.Document;
            doc.documentElement.style.overflow = "hidden";
            doc.body.setAttribute("scroll", "no", 1);
        }

        private void WebBrowser_Navigating(Object sender, NavigatingCancelEventArgs e)
        {
            if (e.Uri != null && e.Uri.Scheme != null)
            {
                log.Info("folder operation scheme :" + e.Uri.Scheme);

                // Cancelling keeps the browser from following the custom scheme. The url= query
                // value is Base64-decoded as UTF-8 and stored in ShareCenterUrl before the play
                // window is opened.
                if (e.Uri.Scheme.Equals("obnerex-open"))
                {
                    e.Cancel = true;
                    string strUrl = View.Common.StringHandle.AnalysisCommon(e.Uri.Query, "url=");

                    AppUIState.getIntance().ShareCenterUrl = View.Common.StringHandle.DecodeBase64(Encoding.UTF8, strUrl);
                    AppUIState.getIntance().OpenShareCenterPlayWindow();
                }
            }

            // This link is cancelled too. Only an absolute http or https URL reaches
            // Process.Start, which hands it to the shell's default handler; anything else is
            // logged and dropped.
            if (e.Uri != null && e.Uri.Scheme != null && e.Uri.Scheme.Equals("torrera") && e.Uri.Host.Equals("openbrowser"))
            {
                e.Cancel = true;
                string strUrl = View.Common.StringHandle.AnalysisCommon(e.Uri.Query, "url=");
                string decodeEncoding = View.Common.StringHandle.DecodeBase64(Encoding.UTF8, strUrl);

                Uri browserUri;
                if (Uri.TryCreate(decodeEncoding, UriKind.Absolute, out browserUri)
                    && (browserUri.Scheme == Uri.UriSchemeHttp || browserUri.Scheme == Uri.UriSchemeHttps))
                {
                    Process.Start(browserUri.AbsoluteUri);
                }
                else
                {
                    log.Error("refuse to open non-web url: " + decodeEncoding);
                }
            }
        }
        #endregion

        #region private 

        private string GetShareCenterUrl()
        {
            // shareCenterUrl is a composite format string whose {0} receives the query. An example
            // query is "random=4821&locale=en-US&userInEnterprise=false".
            if(AppUIState.getIntance().Html5Urls.shareCenterUrl.Length != 0)
            {
                Random rd = new Random();
                // Next(1000, 9999) yields 1000 to 9998, so the URL differs between calls.
                int rdKey = rd.Next(1000, 9999);
                string lang = "random=" + rdKey + "&locale=" + Thread.CurrentThread.CurrentCulture.ToString() + "&userInEnterprise=" + (AppUIState.getIntance().UserInEnterprise ? "true" : "false");
                return string.Format(AppUIState.getIntance().Html5Urls.shareCenterUrl, lang);
            }

            return string.Empty;
           
        }
        #endregion
    }
}
