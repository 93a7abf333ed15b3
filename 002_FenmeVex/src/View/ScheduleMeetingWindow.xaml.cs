/*
 * Hosts a web page for editing a scheduled meeting in a browser overlay placed over a border of
 * the window. Callers construct the window and then call Init, which picks the URL and shows both
 * the overlay and the window. A navigation whose query contains closeDialog=true closes the
 * window. On close, the overlay's browser is disposed, the overlay is closed, and app state is
 * told the window is gone. The URL is a stored edit URL when one is set, otherwise a format
 * template filled with generated query parameters.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using FenmeVex.ViewModel;
using FenmeVex.View.Common;
using System.Windows.Navigation;
using VellaLix;
using System.Windows.Threading;
using log4net;
using VellaLix.Service;

namespace FenmeVex.View
{
    /// <summary>
    /// ScheduleMeetingWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ScheduleMeetingWindow : Window
    {
        private WebBrowserOverlay mWebBrowserOverlay;
        public ScheduleMeetingWindow()
        {
            InitializeComponent();
            this.mWebBrowserOverlay = new WebBrowserOverlay(this.bdMeetinMgrInRecv);

            // Navigation events from the overlay's browser come here so a page link can close the
            // window.
            this.mWebBrowserOverlay.DelegateNavigating	+= new WebBrowserOverlay.delegateBtnClicked(WebBrowser_Navigating);
        }

        public void Init()
        {
            OpenEditScheduleMeetingWebBrowser();
        }

        private void OpenEditScheduleMeetingWebBrowser()
        {
            string url = this.GetEditConferenceSchedulerUrl();
            // An empty URL leaves the overlay hidden, but the window is still shown.
            if (url.Length != 0)
            {
                this.mWebBrowserOverlay.Url = url;
                this.mWebBrowserOverlay.Show();
            }

            // Setting Normal before Show brings back a window that was minimized.
            this.WindowState = WindowState.Normal;
            this.Show();
        }

        public void CloseEditScheduleMeettingWeb()
        {
            this.mWebBrowserOverlay._wb.Dispose();
            this.mWebBrowserOverlay.Close();
        }


        private string GetEditConferenceSchedulerUrl()
        {
            // A stored edit URL is used as it stands, without the random, locale and enterprise
            // parameters.
            if (string.Empty != AppUIState.getIntance().EditScheduledMeeetingUrl)
            {
                return AppUIState.getIntance().EditScheduledMeeetingUrl;
            }
            else if (AppUIState.getIntance().Html5Urls.pcEditScheduledMeetingUrl.Length > 0)
            {
                Random rd = new Random();
                // Next(1000, 9999) excludes the upper bound, giving 1000 to 9998.
                int RamNum = rd.Next(1000, 9999);
                string parmLast = "?random=" + RamNum + "&locale=" + System.Threading.Thread.CurrentThread.CurrentCulture.ToString() + "&userInEnterprise="
                   + (AppUIState.getIntance().UserInEnterprise ? "true" : "false");

                // {0} receives the whole query, leading '?' included, e.g.
                // "?random=4821&locale=zh-CN&userInEnterprise=true".
                string calendarUrl = string.Format(AppUIState.getIntance().Html5Urls.pcEditScheduledMeetingUrl, parmLast);
                return calendarUrl;
            }
            return string.Empty;
        }

        private void WebBrowser_Navigating(NavigatingCancelEventArgs e)
        {
            if (e.Uri != null && e.Uri.Scheme != null)
            {
                // This is a plain substring test on the query; scheme and path are not checked,
                // and the navigation is not cancelled before closing.
                if (e.Uri.Query.IndexOf("closeDialog=true") != -1)
                {
                    this.Close();
                }
            }
        }


        #region Title
        private void TitleBar_MouseMove(object sender, MouseEventArgs e)
        {
            if (Mouse.LeftButton == MouseButtonState.Pressed)
                this.DragMove();
        }

        private void BtnMainClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        #endregion

        private void Window_Closed(object sender, EventArgs e)
        {
            // Every way of closing ends here, so the browser is released and app state updated
            // whichever path closed the window.
            this.CloseEditScheduleMeettingWeb();

            AppUIState.getIntance().CloseScheduleMeetingWindow();
        }

       
    }
}
