/*
 * Keeps one push connection to the access server open through a WSChannel that each connect builds
 * anew. register and sendSignalMessage wrap their content in the type/content envelope and send it
 * as JSON. Each incoming message arrives on the channel's own thread and goes by its type to one
 * IAccessMgrCallbacks method or to the log uploader. A "refused" message is only stored, so that
 * the next loss of the connection reports that refusal instead of no network. The proxy from
 * setWebProxy is read when a channel is built, so it applies from the next connect on.
 */
using System;
using System.Net;
using System.Net.Sockets;
using log4net;
using Newtonsoft.Json.Linq;
using VellaLix.Module.DataCenter;
using VellaLix.Module.Log;
using VellaLix.Module.RestAPI;
using VellaLix.Service.Types;
using VellaLix.Utils.Common;

namespace VellaLix.Module.WebSocket
{
    /// <summary>
    /// The push channel to the access server. It reports the connection state, turns each pushed
    /// message into its callback and carries the engine's call signalling out.
    /// </summary>
    public class AccessMgr
    {
        private static ILog log = LogManager.GetLogger(typeof(AccessMgr).Name);

        /// <summary>
        /// Used only when the server asks for a log upload in onMessage.
        /// </summary>
        private LogUploader mLogUploader;
        private IAccessMgrCallbacks mCallbacks;
        private WSChannel mChannel;
        /// <summary>
        /// Null means a direct connection; it is read only in connect, so a change needs a new
        /// connect.
        /// </summary>
        private IWebProxy mProxy;
        /// <summary>
        /// The refusal code the server pushed in the current session; connect resets it, and
        /// onState reads it when the connection drops.
        /// </summary>
        private WSError mRefusal = WSError.E_NOERROR;

        public AccessMgr(RestAPI.RestAPI restAPI, LogUploader logUploader, IDatabaseMgr dbMgr, IAccessMgrCallbacks callbacks, WinDeviceType winClientType)
        {
            mLogUploader = logUploader;
            mCallbacks = callbacks;
        }

        /// <summary>
        /// The address is null until the server config is known; then nothing is opened.
        /// </summary>
        public void connect(Uri uri)
        {
            // Closes the previous channel before anything else, even when the new address is null;
            // a closed WSChannel reports no more state or messages, so only the new channel's
            // events reach the callbacks.
            disconnect();
            if (uri == null)
            {
                log.Warn("connect: no push server address yet");
                return;
            }
            // Reset so that a refusal from an earlier session does not colour a plain loss of this
            // one.
            mRefusal = WSError.E_NOERROR;
            // The lambda captures uri so that onState can find the local address toward that same
            // host; state and message callbacks come on the channel's thread.
            mChannel = new WSChannel(uri, mProxy, onMessage, (connected) => onState(uri, connected));
        }

        public void disconnect()
        {
            if (mChannel != null)
            {
                mChannel.close();
                mChannel = null;
            }
        }

        public void shutdown()
        {
            // Shutting down is the same as disconnecting: the channel is closed and dropped.
            disconnect();
        }

        public void setWebProxy(string host, int port)
        {
            // A null or empty host clears the proxy; any other host makes a WebProxy from host and
            // port.
            mProxy = (host == null || host == "") ? null : new WebProxy(host, port);
        }

        public void register(RegisterVersionInfo info)
        {
            send("register", info);
        }

        public void sendSignalMessage(string message)
        {
            // Outgoing signalling uses the same "callMsg" type under which onMessage receives the
            // server's call messages.
            send("callMsg", message);
        }

        private void send(string type, object content)
        {
            // Read once into a local so that a disconnect on another thread between the check and
            // the send cannot null it; a channel closed meanwhile only logs the failed send.
            WSChannel channel = mChannel;
            if (channel == null)
            {
                log.Warn("push channel not open, " + type + " not sent");
                return;
            }
            WSMessage message = new WSMessage();
            message.type = type;
            message.content = content;
            channel.send(JsonUtil.toJson(message));
        }

        /// <summary>
        /// LocalIP is the address this machine uses toward the server.
        /// A loss after the server's refusal carries the refusal; any other loss reads as no network.
        /// </summary>
        private void onState(Uri uri, bool connected)
        {
            WSConnectionStatus status = new WSConnectionStatus();
            status.IsConnected = connected;
            if (connected)
            {
                status.LocalIP = localAddress(uri);
            }
            else
            {
                // For example, a {"type":"refused","content":N} message followed by the server
                // closing gives ErrorCode (WSError)N; a drop with no refusal gives E_NO_NEWTWORK.
                status.ErrorCode = (mRefusal != WSError.E_NOERROR) ? mRefusal : WSError.E_NO_NEWTWORK;
            }
            log.Info("push channel connected: " + connected + " " + status.ErrorCode);
            mCallbacks.onAccessServerConnChanged(status);
        }

        private static string localAddress(Uri uri)
        {
            try
            {
                // Constructing a UdpClient with host and port connects a UDP socket, which sends
                // no packet but makes the system choose the route and so the local endpoint read
                // on the next line.
                using (UdpClient udp = new UdpClient(uri.Host, uri.Port))
                {
                    return ((IPEndPoint)udp.Client.LocalEndPoint).Address.ToString();
                }
            }
            catch (Exception e)
            {
                log.Warn("local address unknown: " + e.Message);
                // An empty string on failure matches the default of LocalIP.
                return string.Empty;
            }
        }

        private void onMessage(string text)
        {
            // A parse error or a missing field throws here; WSChannel catches and logs it for this
            // one message and keeps receiving.
            JObject message = JObject.Parse(text);
            JToken content = message["content"];
            switch ((string)message["type"])
            {
                case "refused":
                    // The content must be an integer, cast to WSError; no callback runs until the
                    // connection actually drops.
                    mRefusal = (WSError)(int)content;
                    break;
                case "callMsg":
                    mCallbacks.onAccessServerCallMsgReceived((string)content);
                    break;
                case "validateMail":
                    mCallbacks.onAccessServerValidateMailSuccessed();
                    break;
                case "deviceConfig":
                    mCallbacks.onAccessServerDeviceConfigChangedNotify(content.ToObject<DeviceConfigs>());
                    break;
                case "userDevice":
                    mCallbacks.onAccessServerUserDeviceChanged(content["op"].ToObject<DeviceUpdateOp>(), content["device"].ToObject<UserDevice>());
                    break;
                case "scheduleEvent":
                    mCallbacks.onAccessServerScheduleEventNotify(content["event"].ToObject<ScheduledEvent>(), content["eventType"].ToObject<ScheduledEventType>());
                    break;
                case "scheduleMeeting":
                    mCallbacks.onAccessServerScheduleMeetingNotify(content["meeting"].ToObject<ScheduleMeetingContent>(), content["msgType"].ToObject<ScheduledMeetingMsgType>());
                    break;
                case "inviteCall":
                    mCallbacks.onAccessServerInviteCallNotify(content.ToObject<CallUrlInfoResponse>());
                    break;
                case "reboot":
                    mCallbacks.onAccessServerRebootNotify();
                    break;
                case "upgrade":
                    mCallbacks.onAccessServerUpgradeNotify();
                    break;
                case "recordControl":
                    // The content is a bare JSON boolean, passed on as isStart.
                    mCallbacks.onAccessServerRecordControlNotify((bool)content);
                    break;
                case "contentControl":
                    mCallbacks.onAccessServerContentControlNotify((bool)content);
                    break;
                case "caption":
                    mCallbacks.onAccessServerCaptionNotify(content.ToObject<CaptionNotify>());
                    break;
                case "handDown":
                    mCallbacks.onAccessServerHandDownNotify();
                    break;
                case "uploadLog":
                    // A log the server asks for is sent without telling the user.
                    mLogUploader.uploadLog((string)content, true);
                    break;
                default:
                    // Unknown types get no callback; the whole text is logged.
                    log.Info("push message ignored: " + text);
                    break;
            }
        }
    }
}
