/*
 * Opens a WSChannel for each started whiteboard at path /whiteboard/<id> on the push server's
 * address, taking the id and canvas size from the engine's state data. startDrawing begins a new
 * line by raising mSeq and sends its color and width with the first points; continueDrawing sends
 * further points under the same seq with no color and a width of 0, so a receiver can tell a
 * line's first piece by IsColorAndWidthDefined. Lines and clears sent by others come back through
 * onMessage to the callbacks; a stopped state closes the channel.
 */
using System;
using System.Collections.Generic;
using System.Net;
using log4net;
using Newtonsoft.Json.Linq;
using WinRTCSDK;
using VellaLix.Service.Types;
using VellaLix.Utils.Common;

namespace VellaLix.Module.WebSocket
{
    /// <summary>
    /// The whiteboard channel. When the engine reports a started whiteboard it joins the channel of
    /// that whiteboard (same host and security key as the push channel), sends this side's lines and
    /// clears, and reports the lines and clears of the others.
    /// The state's data is {"id":"...","width":W,"height":H}.
    /// </summary>
    public class WhiteboardMgr
    {
        private static ILog log = LogManager.GetLogger(typeof(WhiteboardMgr).Name);

        private RestAPI.RestAPI mRestAPI;
        private IWhiteboardMgrCallbacks mCallbacks;
        private WSChannel mChannel;
        private IWebProxy mProxy;
        /// <summary>
        /// Sequence number of this side's current line; it starts at 0, so the first line sent is
        /// seq 1, and it is not reset when another whiteboard opens.
        /// </summary>
        private int mSeq;

        public WhiteboardMgr(RestAPI.RestAPI restAPI, IWhiteboardMgrCallbacks callbacks, WinDeviceType winClientType)
        {
            mRestAPI = restAPI;
            mCallbacks = callbacks;
        }

        public void onWhiteboardStateChanged(WhiteboardStateInfoManaged info, bool openedBySelf)
        {
            log.Info("onWhiteboardStateChanged " + info.state + " openedBySelf " + openedBySelf + " data " + info.data);
            if (info.state == WhiteboardStateManaged.WHITEBOARD_STARTED)
            {
                // For example, data {"id":"a b","width":1920,"height":1080} gives size 1920x1080
                // and path /whiteboard/a%20b; a missing field throws to the caller.
                JObject data = JObject.Parse(info.data);
                int width = (int)data["width"];
                int height = (int)data["height"];
                // UriBuilder keeps the scheme, host, port and query of the push address and
                // replaces only the path.
                UriBuilder uri = new UriBuilder(mRestAPI.getPushServerUri());
                uri.Path = "/whiteboard/" + Uri.EscapeDataString((string)data["id"]);
                // The previous whiteboard's channel is closed first, so its events stop before the
                // new channel starts.
                disconnect();
                // Width and height are captured so that onWhiteboardOpened can report them once
                // the connection is up.
                mChannel = new WSChannel(uri.Uri, mProxy, onMessage, (connected) => onState(connected, width, height));
            }
            else if (info.state == WhiteboardStateManaged.WHITEBOARD_STOPPED)
            {
                disconnect();
                // Closed is reported at once, without waiting for the channel; any state other
                // than started or stopped is only logged.
                mCallbacks.onWhiteboardClosed();
            }
        }

        public void startDrawing(string color, int width, List<System.Windows.Point> pointList)
        {
            mSeq++;
            sendLine(color, width, pointList);
        }

        public void continueDrawing(List<System.Windows.Point> pointList, bool isComplete)
        {
            // A continuation piece keeps the current seq; null color and width 0 mark it as not
            // the first piece.
            sendLine(null, 0, pointList);
        }

        public void clearAllLines()
        {
            send("clear", null);
        }

        public void disconnect()
        {
            if (mChannel != null)
            {
                mChannel.close();
                mChannel = null;
            }
        }

        public void setWebProxy(string host, int port)
        {
            mProxy = (host == null || host == "") ? null : new WebProxy(host, port);
        }

        public void shutdown()
        {
            disconnect();
        }

        private void sendLine(string color, int width, List<System.Windows.Point> pointList)
        {
            DrawLineResponseData line = new DrawLineResponseData();
            line.seq = mSeq;
            line.c = color;
            line.w = width;
            // Converts WPF points to the wire form; an empty list still sends a piece, with no
            // points.
            line.p = new WhiteboardPoint[pointList.Count];
            for (int i = 0; i < pointList.Count; i++)
            {
                line.p[i] = new WhiteboardPoint();
                line.p[i].x = pointList[i].X;
                line.p[i].y = pointList[i].Y;
            }
            send("line", line);
        }

        private void send(string type, object content)
        {
            WSChannel channel = mChannel;
            if (channel == null)
            {
                log.Warn("whiteboard not open, " + type + " not sent");
                return;
            }
            WSMessage message = new WSMessage();
            message.type = type;
            message.content = content;
            channel.send(JsonUtil.toJson(message));
        }

        private void onState(bool connected, int width, int height)
        {
            WSConnectionStatus status = new WSConnectionStatus();
            status.IsConnected = connected;
            if (!connected)
            {
                // Whiteboard losses always read as no network; this channel keeps no refusal code.
                status.ErrorCode = WSError.E_NO_NEWTWORK;
            }
            mCallbacks.onWhiteboardServerConnChanged(status);
            if (connected)
            {
                // Opened is reported after the connection state and only on connect, with the size
                // captured when the channel was built.
                mCallbacks.onWhiteboardOpened(width, height);
            }
        }

        private void onMessage(string text)
        {
            JObject message = JObject.Parse(text);
            switch ((string)message["type"])
            {
                case "line":
                    // The content maps onto DrawLineResponseData by its field names id, seq, c, w
                    // and p.
                    mCallbacks.onWhiteboardLineDrawed(message["content"].ToObject<DrawLineResponseData>());
                    break;
                case "clear":
                    mCallbacks.onWhiteboardAllLinesCleared();
                    break;
                default:
                    log.Info("whiteboard message ignored: " + text);
                    break;
            }
        }
    }
}
