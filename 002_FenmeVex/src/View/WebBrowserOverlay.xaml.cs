// The browser overlay that ScheduleMeetingWindow uses. A WebBrowser
// cannot draw inside a window with AllowsTransparency, so the browser lives in this plain owned
// window, kept over the placement target of the transparent window.
using System;
using System.Windows;
using System.Windows.Navigation;
using log4net;
using FenmeVex.View.Common;

namespace FenmeVex.View
{
    /// <summary>
    /// WebBrowserOverlay.xaml 的交互逻辑
    /// </summary>
    public partial class WebBrowserOverlay : Window
    {
        private static ILog log = LogManager.GetLogger(typeof(WebBrowserOverlay).Name);

        public delegate void delegateBtnClicked(NavigatingCancelEventArgs e);

        /// <summary>
        /// Every navigation of the browser is handed to the host window.
        /// </summary>
        public event delegateBtnClicked DelegateNavigating;

        private FrameworkElement mPlacementTarget;
        private Window mHostWindow;
        private string mUrl = string.Empty;

        /// <summary>
        /// The host window is not shown yet when it builds the overlay, so it is only looked up
        /// here; it becomes the owner in Show.
        /// </summary>
        public WebBrowserOverlay(FrameworkElement placementTarget)
        {
            InitializeComponent();
            mPlacementTarget = placementTarget;
            mHostWindow = Window.GetWindow(placementTarget);

            mHostWindow.LocationChanged += new EventHandler(this.HostWindow_LocationChanged);
            mPlacementTarget.SizeChanged += new SizeChangedEventHandler(this.PlacementTarget_SizeChanged);
            _wb.Navigating += new NavigatingCancelEventHandler(this.WebBrowser_Navigating);
        }

        /// <summary>
        /// The page to load; it is navigated to when the overlay is shown.
        /// </summary>
        public string Url
        {
            set { mUrl = value; }
        }

        /// <summary>
        /// Shows the overlay over its target once the host window is shown (the host calls this
        /// before its own Show).
        /// </summary>
        public new void Show()
        {
            if (mHostWindow.IsVisible)
            {
                ShowOverHost();
            }
            else
            {
                mHostWindow.ContentRendered += new EventHandler(this.HostWindow_ContentRendered);
            }
        }

        private void HostWindow_ContentRendered(object sender, EventArgs e)
        {
            mHostWindow.ContentRendered -= new EventHandler(this.HostWindow_ContentRendered);
            ShowOverHost();
        }

        private void ShowOverHost()
        {
            this.Owner = mHostWindow;
            base.Show();
            UpdatePlacement();

            try
            {
                WebBrowserZoomInvoker.AddZoomInvoker(_wb);
                _wb.Navigate(mUrl);
            }
            catch (Exception ex)
            {
                log.Error("web brower navigate error, url: " + mUrl, ex);
            }
        }

        private void HostWindow_LocationChanged(object sender, EventArgs e)
        {
            UpdatePlacement();
        }

        private void PlacementTarget_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            UpdatePlacement();
        }

        /// <summary>
        /// Puts the overlay exactly over the target. PointToScreen gives device pixels, and Left and
        /// Top are in device-independent units.
        /// </summary>
        private void UpdatePlacement()
        {
            if (!this.IsVisible)
            {
                return;
            }

            PresentationSource source = PresentationSource.FromVisual(mPlacementTarget);
            Point topLeft = source.CompositionTarget.TransformFromDevice.Transform(mPlacementTarget.PointToScreen(new Point(0, 0)));
            this.Left = topLeft.X;
            this.Top = topLeft.Y;
            this.Width = mPlacementTarget.ActualWidth;
            this.Height = mPlacementTarget.ActualHeight;
        }

        private void WebBrowser_Navigating(object sender, NavigatingCancelEventArgs e)
        {
            if (null != DelegateNavigating)
            {
                DelegateNavigating(e);
            }
        }
    }
}
