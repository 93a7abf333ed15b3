/*
 * Runs one ClientWebSocket on a background thread that connects and then joins received frames
 * into whole UTF-8 text messages. Each instance serves a single connection; the managers close it
 * and build a new one rather than reuse it. mClosed is the one flag shared between the caller's
 * thread and the reader thread: close sets it so the reader stops delivering, and the reader sets
 * it itself when the connection ends on its own, so a loss is reported at most once.
 */
using System;
using System.Net;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using log4net;

namespace VellaLix.Module.WebSocket
{
    /// <summary>
    /// One websocket connection of the push or whiteboard channel, on its own thread: it connects,
    /// hands each text message to onMessage and tells onState when it is open and when it is gone.
    /// After close() it reports nothing more.
    /// </summary>
    internal class WSChannel
    {
        private static ILog log = LogManager.GetLogger(typeof(WSChannel).Name);

        private ClientWebSocket mSocket = new ClientWebSocket();
        private Uri mUri;
        private Action<string> mOnMessage;
        private Action<bool> mOnState;
        private volatile bool mClosed;
        /// <summary>
        /// Sends are serialized because ClientWebSocket allows only one send in progress at a time,
        /// and the managers may send from different threads.
        /// </summary>
        private object mSendLock = new object();

        public WSChannel(Uri uri, IWebProxy proxy, Action<string> onMessage, Action<bool> onState)
        {
            mUri = uri;
            mOnMessage = onMessage;
            mOnState = onState;
            if (proxy != null)
            {
                mSocket.Options.Proxy = proxy;
            }
            // The thread starts inside the constructor, so onState may run before the caller has
            // stored the returned object.
            Thread thread = new Thread(run);
            thread.Name = "WSChannel " + uri.AbsolutePath;
            thread.IsBackground = true;
            thread.Start();
        }

        public void send(string message)
        {
            byte[] data = Encoding.UTF8.GetBytes(message);
            try
            {
                lock (mSendLock)
                {
                    // Blocks the caller until the frame is sent; a send before the connection is
                    // open or after it is gone throws, and that is logged and dropped.
                    mSocket.SendAsync(new ArraySegment<byte>(data), WebSocketMessageType.Text, true, CancellationToken.None).Wait();
                }
            }
            catch (Exception e)
            {
                log.Warn("send failed: " + e.Message);
            }
        }

        public void close()
        {
            mClosed = true;
            try
            {
                // Waits at most one second for the close frame to go out; Abort then tears the
                // socket down either way, which also makes the pending receive in run fail and end
                // its loop.
                mSocket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, "", CancellationToken.None).Wait(1000);
            }
            catch (Exception e)
            {
                log.Info("close: " + e.Message);
            }
            mSocket.Abort();
        }

        private void run()
        {
            try
            {
                // Wait wraps failures in an AggregateException, which is why the message is taken
                // from GetBaseException.
                mSocket.ConnectAsync(mUri, CancellationToken.None).Wait();
            }
            catch (Exception e)
            {
                log.Warn("connect " + mUri.AbsolutePath + " failed: " + e.GetBaseException().Message);
                if (!mClosed)
                {
                    mOnState(false);
                }
                return;
            }
            if (!mClosed)
            {
                mOnState(true);
            }

            // Reads up to 64 KiB at a time; a longer message is built up over several reads until
            // EndOfMessage.
            byte[] buffer = new byte[64 * 1024];
            StringBuilder message = new StringBuilder();
            try
            {
                while (true)
                {
                    WebSocketReceiveResult result = mSocket.ReceiveAsync(new ArraySegment<byte>(buffer), CancellationToken.None).Result;
                    if (result.MessageType == WebSocketMessageType.Close)
                    {
                        break;
                    }
                    message.Append(Encoding.UTF8.GetString(buffer, 0, result.Count));
                    if (result.EndOfMessage)
                    {
                        string text = message.ToString();
                        // Cleared before the handler runs so that the next message starts empty
                        // even if the handler throws.
                        message.Clear();
                        try
                        {
                            if (!mClosed)
                            {
                                mOnMessage(text);
                            }
                        }
                        catch (Exception e)
                        {
                            // A failing handler costs only this message; the loop goes on to the
                            // next one.
                            log.Warn("message not handled: " + text + " " + e.Message);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                log.Info("receive ended: " + e.GetBaseException().Message);
            }
            // Only a loss nobody asked for is reported: after close() mClosed is already true and
            // nothing is said; otherwise the flag is set first so that a later close() stays
            // silent.
            if (!mClosed)
            {
                mClosed = true;
                mSocket.Abort();
                mOnState(false);
            }
        }
    }
}
