/*
 * Polls the content source while receiving is active and hands each new image to
 * IContentReceiverCallbacks as a frozen BitmapFrame. Every state change stops the running timer,
 * and only MS_CONTENT_RECEIVE_STARTED starts another. A poll is two chained GETs: the size query
 * yields a sequence number, and only a number that differs from mSeq leads to the image fetch,
 * after which mSeq moves on.
 */
using System;
using System.IO;
using System.Threading;
using System.Windows.Media.Imaging;
using log4net;
using Newtonsoft.Json.Linq;
using WinRTCSDK;
using VellaLix.Utils.Common;
using VellaLix.Utils.http;

namespace VellaLix.Module.ContentRecv
{
    /// <summary>
    /// Shows received image content while the engine reports content receiving: twice a second it
    /// asks the content source for the size and sequence of its last image ({"size":N,"seq":S}) and
    /// fetches the image when the sequence moved on.
    /// </summary>
    public class ContentReceiver
    {
        private static ILog log = LogManager.GetLogger(typeof(ContentReceiver).Name);

        private RestAPI.RestAPI mRestAPI;
        private IContentReceiverCallbacks mCallbacks;
        private Timer mTimer;
        /// <summary>
        /// 1 while a poll chain is in flight and 0 otherwise; it is claimed with CompareExchange,
        /// so an overlapping tick returns at once.
        /// </summary>
        private int mBusy;
        private long mSeq;

        public ContentReceiver(RestAPI.RestAPI restAPI, IContentReceiverCallbacks callbacks)
        {
            mRestAPI = restAPI;
            mCallbacks = callbacks;
        }

        public void onContentStateChanged(ContentStateInfoManaged info)
        {
            stop();
            if (info.contentState == ContentStateManaged.MS_CONTENT_RECEIVE_STARTED)
            {
                // Reset so that the first nonzero sequence after a restart is fetched, even if it
                // equals the last one shown.
                mSeq = 0;
                mTimer = new Timer(query, null, 0, 500);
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

        private void query(object state)
        {
            if (Interlocked.CompareExchange(ref mBusy, 1, 0) != 0)
            {
                return;
            }
            try
            {
                HttpConnector.getExecute(mRestAPI.getContentSourceQuerySizeUri(), (response) =>
                {
                    // A failed or missing response counts as seq 0. With mSeq 6, a body of
                    // {"size":900,"seq":7} leads to the fetch, and a later tick still reporting 7
                    // only clears mBusy.
                    long seq = (response != null && response.isSuccess()) ? (long)JObject.Parse(response.Body)["seq"] : 0;
                    if (seq == 0 || seq == mSeq)
                    {
                        mBusy = 0;
                        return;
                    }
                    HttpConnector.getExecute(mRestAPI.getContentSourceQueryUri(), (image) =>
                    {
                        // A null mTimer means stop() ran in the meantime, so a late image is
                        // dropped and mSeq is left alone.
                        if (image != null && image.isSuccess() && mTimer != null)
                        {
                            mSeq = seq;
                            frameReady(image.Data);
                        }
                        mBusy = 0;
                    }, 10);
                }, 10);
            }
            catch (Exception e)
            {
                log.Warn("content query failed: " + e.Message);
                mBusy = 0;
            }
        }

        private void frameReady(byte[] data)
        {
            try
            {
                // OnLoad decodes the whole image now, and Freeze lets the frame be used from a
                // thread other than this callback's.
                BitmapFrame frame = BitmapFrame.Create(new MemoryStream(data), BitmapCreateOptions.None, BitmapCacheOption.OnLoad);
                frame.Freeze();
                mCallbacks.onContentFrameReady(frame);
            }
            catch (Exception e)
            {
                log.Warn("content frame not shown: " + e.Message);
            }
        }
    }
}
