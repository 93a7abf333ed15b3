using log4net;
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;

namespace FenmeVex.View
{
    /// <summary>
    /// Makes a WebBrowser's pages follow the display scaling: after each load the page zoom is
    /// set to the window's DPI scale (the IE control itself always draws at 96 DPI).
    /// </summary>
    public static class WebBrowserZoomInvoker
    {
        private static ILog log = LogManager.GetLogger(typeof(WebBrowserZoomInvoker).Name);

        /// <summary>
        /// OLECMDID_OPTICAL_ZOOM and OLECMDEXECOPT_DONTPROMPTUSER of IWebBrowser2.ExecWB.
        /// </summary>
        private const int OLECMDID_OPTICAL_ZOOM = 63;
        private const int OLECMDEXECOPT_DONTPROMPTUSER = 2;

        public static void AddZoomInvoker(WebBrowser webBrowser)
        {
            webBrowser.LoadCompleted += (sender, e) =>
            {
                PresentationSource source = PresentationSource.FromVisual(webBrowser);
                if (source == null)
                {
                    return;
                }
                int zoom = (int)(100 * source.CompositionTarget.TransformToDevice.M11);
                if (zoom == 100)
                {
                    return;
                }
                try
                {
                    object activeX = typeof(WebBrowser).GetProperty("ActiveXInstance", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(webBrowser, null);
                    activeX.GetType().InvokeMember("ExecWB", BindingFlags.InvokeMethod, null, activeX,
                        new object[] { OLECMDID_OPTICAL_ZOOM, OLECMDEXECOPT_DONTPROMPTUSER, zoom, IntPtr.Zero });
                }
                catch (Exception ex)
                {
                    log.Warn("fail to zoom web page to " + zoom, ex);
                }
            };
        }
    }
}
