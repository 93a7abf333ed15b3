// The share-centre player window. It plays
// AppUIState.ShareCenterUrl, the address a share-centre or schedule page link decoded.
using System;
using System.Windows;
using log4net;
using FenmeVex.View.Common;

namespace FenmeVex.View
{
    /// <summary>
    /// ShareCenterPlayWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ShareCenterPlayWindow : Window
    {
        private static ILog log = LogManager.GetLogger(typeof(ShareCenterPlayWindow).Name);

        public ShareCenterPlayWindow()
        {
            InitializeComponent();
            WebBrowserZoomInvoker.AddZoomInvoker(this.myWebBrowser);
        }

        /// <summary>
        /// AppUIState keeps one window and calls Show for every link, so each Show plays the
        /// current ShareCenterUrl.
        /// </summary>
        public new void Show()
        {
            string url = AppUIState.getIntance().ShareCenterUrl;
            log.Info("share center play url: " + url);

            try
            {
                this.myWebBrowser.Navigate(url);
            }
            catch (Exception e)
            {
                log.Error("web brower navigate error, url: " + url, e);
            }

            base.Show();
            this.Activate();
        }

        /// <summary>
        /// Disposing the browser stops the playback; AppUIState then drops this window.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            this.myWebBrowser.Dispose();
            AppUIState.getIntance().CloseShareCenterPlayWindow();
        }
    }
}
