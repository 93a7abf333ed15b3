using System;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Threading;
using log4net;
using WinRTCSDK;
using VellaLix.Utils.Common;
using VellaLix.Utils.http;

namespace VellaLix.Module.ContentMgr
{
    /// <summary>
    /// Sends the shared screen as images to the content source while the engine reports content
    /// sending: once a second it captures the selected screen rectangle and posts it as PNG. An
    /// upload slower than LARGE_DELAY_MS is reported as a large send delay.
    /// </summary>
    public class ContentMgr
    {
        private static ILog log = LogManager.GetLogger(typeof(ContentMgr).Name);
        private const long LARGE_DELAY_MS = 2000;

        private RestAPI.RestAPI mRestAPI;
        private IContentSenderCabllbacks mCallbacks;
        private Rectangle mRect = Rectangle.Empty;
        private Timer mTimer;
        private int mBusy;

        public ContentMgr(RestAPI.RestAPI restAPI, IContentSenderCabllbacks callbacks)
        {
            mRestAPI = restAPI;
            mCallbacks = callbacks;
        }

        public void setSeleteScreenRect(Rectangle rect)
        {
            mRect = rect;
        }

        public void onContentStateChanged(ContentStateInfoManaged info)
        {
            stop();
            if (info.contentState == ContentStateManaged.MS_CONTENT_SEND_STARTED)
            {
                mTimer = new Timer(sendFrame, null, 0, 1000);
            }
        }

        public void shutdown()
        {
            stop();
        }

        private void stop()
        {
            if (mTimer != null)
            {
                mTimer.Dispose();
                mTimer = null;
            }
        }

        /// <summary>
        /// One upload at a time: a tick that finds the last upload unanswered is skipped.
        /// </summary>
        private void sendFrame(object state)
        {
            Rectangle rect = mRect;
            if (rect.IsEmpty || Interlocked.CompareExchange(ref mBusy, 1, 0) != 0)
            {
                return;
            }
            try
            {
                byte[] image;
                using (Bitmap bitmap = new Bitmap(rect.Width, rect.Height))
                using (MemoryStream png = new MemoryStream())
                {
                    using (Graphics graphics = Graphics.FromImage(bitmap))
                    {
                        graphics.CopyFromScreen(rect.Location, Point.Empty, rect.Size);
                    }
                    bitmap.Save(png, ImageFormat.Png);
                    image = png.ToArray();
                }
                // The upload sits beside the query on the content source.
                HttpPost post = new HttpPost(new Uri(mRestAPI.getContentSourceQueryUri(), "upload"));
                post.ContentType = "image/png";
                post.setData(image);
                Stopwatch watch = Stopwatch.StartNew();
                HttpConnector.postExecute(post, (response) =>
                {
                    if (watch.ElapsedMilliseconds > LARGE_DELAY_MS)
                    {
                        mCallbacks.onContentSendLargeDelayDetected(watch.ElapsedMilliseconds);
                    }
                    mBusy = 0;
                }, 10);
            }
            catch (Exception e)
            {
                log.Warn("content frame not sent: " + e.Message);
                mBusy = 0;
            }
        }
    }
}
