// Stand-in for the native call engine (WinRTCSDK.dll), which is not to be had here.
// It places no real calls: prepareCall hands out call indexes, and call, roster, layout, content,
// dual-stream, whiteboard, recording and media-file requests are answered through IWinRTCSDKCallbacks
// (with the call's index where they carry one), one after another on a pool thread (never on the
// caller's stack). The far end of a call is the one dialled or answered: its URL ("number@TYPE")
// gives the meeting number of the call states and the one roster entry. Setters that nothing reads
// back do nothing.

using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace WinRTCSDK
{
    public delegate void LogCallback(string message);

    public class WinRTCSDK
    {
        // Every screen entry is "name,x,y,w,h"; entries are separated by ';'.
        private const string SCREEN_INFO = "\\\\.\\DISPLAY1,0,0,1920,1080";

        private const string STATISTICS_INFO = "{\"people\":{\"audioRxInfo\":[],\"audioTxInfo\":[],\"videoRxInfo\":[],\"videoTxInfo\":[]},"
            + "\"content\":{\"audioRxInfo\":[],\"audioTxInfo\":[],\"videoRxInfo\":[],\"videoTxInfo\":[]},"
            + "\"networkInfo\":{\"rtt\":0,\"rxDetectBw\":0,\"rxJitter\":0,\"rxLost\":0,\"txDetectBw\":0,\"txJitter\":0,\"txLost\":0}}";

        // The far end is the call's only other participant.
        private const uint FAR_END_PID = 1;

        private IWinRTCSDKCallbacks mCallbacks;
        private LogCallback mLog;
        private int mLastCallIndex = 0;
        private string mCallUrl = "";
        private object mReportLock = new object();
        private Task mReports = Task.FromResult(0);

        public WinRTCSDK(WinRTCSDKParamManaged param, IWinRTCSDKCallbacks callbacks, LogCallback log)
        {
            mCallbacks = callbacks;
            mLog = log;
        }

        /// <summary>
        /// Queues a report behind the ones before it, so the states of one call arrive in order.
        /// </summary>
        private void report(Action action)
        {
            lock (mReportLock)
            {
                mReports = mReports.ContinueWith(t => action(), TaskScheduler.Default);
            }
        }

        private void reportCallState(int callIndex, CallStateManaged state, string reason, string url)
        {
            CallStateChangedInfoManaged info = new CallStateChangedInfoManaged();
            info.callIndex = callIndex;
            info.state = state;
            info.reason = reason;
            info.meetingId = callNumber(url);
            info.vcnumber = callNumber(url);
            mCallbacks.onCallStateChanged(info);
        }

        /// <summary>
        /// The number of a call URL: what comes before the '@' of "number@TYPE".
        /// </summary>
        private static string callNumber(string url)
        {
            return url.Split('@')[0];
        }

        // Setup

        public void setContentSupport(bool enable)
        {
        }

        public void setAudioLpbSupported(bool enable)
        {
        }

        public void setDualStreamSupport(bool dualStreamSupport)
        {
        }

        public void setAELoggingFolder(string folder)
        {
        }

        public void setAudioFeatures(uint ecEnabled, uint featureFlags, uint reserved)
        {
        }

        public void setLayoutConfig(LayoutModeManaged mode, UILayoutResourceManaged[] resources)
        {
        }

        public void setVAProcessor4Encoder(IntPtr[] processors)
        {
        }

        public void setHWCodecFramework(HWCodecFrameworkManaged framework)
        {
        }

        public void setConfig(string configJson)
        {
        }

        public void setMicArrayProcess(MicArrayProcessManaged processingMode, int param)
        {
        }

        public void shutdown()
        {
        }

        // Calls

        public int prepareCall()
        {
            return Interlocked.Increment(ref mLastCallIndex);
        }

        public void makeCall(int callIndex, string url, int callMode, string append, string localUrlType, string liveId, string hideId, string associatedEntity)
        {
            mLog("makeCall callIndex: " + callIndex + ", url: " + url);
            mCallUrl = url;
            report(() =>
            {
                reportCallState(callIndex, CallStateManaged.CALL_SETUP, "", url);
                reportCallState(callIndex, CallStateManaged.CALL_DIALING, "", url);
                reportCallState(callIndex, CallStateManaged.CALL_LINE_CONNECTED, "", url);
            });
        }

        public void answerCall(int callIndex, string uri, int rate, int peerType, int callMode, bool isReplace, string reserved, string associatedEntity)
        {
            mLog("answerCall callIndex: " + callIndex + ", uri: " + uri);
            mCallUrl = uri;
            report(() =>
            {
                reportCallState(callIndex, CallStateManaged.CALL_SETUP, "", uri);
                reportCallState(callIndex, CallStateManaged.CALL_CONNECTING, "", uri);
                reportCallState(callIndex, CallStateManaged.CALL_LINE_CONNECTED, "", uri);
            });
        }

        public void dropCall(int callIndex, string reason)
        {
            mLog("dropCall callIndex: " + callIndex + ", reason: " + reason);
            string url = mCallUrl;
            report(() => reportCallState(callIndex, CallStateManaged.CALL_IDLE, reason, url));
        }

        public void addOtherCallee(int callIndex, string[] calleeUri, int uriNumber)
        {
        }

        public void cancelAddCallee(int callIndex, string[] calleeUri, int uriNumber)
        {
        }

        public void changeCallMode(int callIndex, int callMode)
        {
        }

        public void mute(int callIndex, MediaMuteTypeManaged type, bool mute)
        {
        }

        public void setForcedFocus(int callIndex, bool isFocus)
        {
        }

        public void requestStartRecording(int callIndex, string remoteUri, bool isLocal)
        {
            reportRecordState(RecordStateManaged.RECORD_STATE_STARTED);
        }

        public void requestStopRecording(int callIndex, string remoteUri)
        {
            reportRecordState(RecordStateManaged.RECORD_STATE_IDLE);
        }

        private void reportRecordState(RecordStateManaged state)
        {
            RecordStateChangedManaged info = new RecordStateChangedManaged();
            info.state = state;
            report(() => mCallbacks.onRecordingStateChanged(info));
        }

        public void dialDtmf(int callIndex, string peerUri, string content)
        {
        }

        public void farEndHardwareControl(int participantId, FECCCommandMananged command, int angle)
        {
        }

        public void orientationChanged(int orientation)
        {
        }

        public void notifyCallMsgReceived(string sigMsg)
        {
        }

        public void notifyNetworkChanged(string ipAddr, int networkType, string netKey)
        {
        }

        public void notifyAudioDeviceEvent(AudioDeviceTypeManaged type, AudioDeviceEventManaged evt)
        {
        }

        public void setAudioDeviceParam(AudioDeviceTypeManaged type, AudioDeviceParamManaged param)
        {
        }

        // Dual stream, content, whiteboard

        public void dualStreamStart(int callIndex, DualStreamModeManaged mode, DualStreamTypeManaged type)
        {
            report(() => mCallbacks.onDualStreamStateChanged(callIndex, DualStreamStateManaged.DualStream_Start, mode, 0));
        }

        public void dualStreamStop(int callIndex, DualStreamModeManaged mode, DualStreamTypeManaged type)
        {
            report(() => mCallbacks.onDualStreamStateChanged(callIndex, DualStreamStateManaged.DualStream_Idle, mode, 0));
        }

        public void contentStart(int callIndex, int clientId, int contentType)
        {
            ContentStateInfoManaged info = new ContentStateInfoManaged();
            info.contentState = ContentStateManaged.MS_CONTENT_SEND_STARTED;
            report(() => mCallbacks.onContentStateChanged(info));
        }

        public void contentStop(int callIndex, int clientId)
        {
            ContentStateInfoManaged info = new ContentStateInfoManaged();
            info.contentState = ContentStateManaged.MS_CONTENT_IDLE;
            report(() => mCallbacks.onContentStateChanged(info));
        }

        public void whiteboardStart(int callIndex, string data)
        {
            WhiteboardStateInfoManaged info = new WhiteboardStateInfoManaged();
            info.state = WhiteboardStateManaged.WHITEBOARD_STARTED;
            info.data = data;
            info.reason = "";
            report(() => mCallbacks.onWhiteboardStateChanged(info));
        }

        public void whiteboardStop(int callIndex)
        {
            WhiteboardStateInfoManaged info = new WhiteboardStateInfoManaged();
            info.state = WhiteboardStateManaged.WHITEBOARD_STOPPED;
            info.data = "";
            info.reason = "";
            report(() => mCallbacks.onWhiteboardStateChanged(info));
        }

        // Layout and information

        public void setLayoutForceTarget(uint partId)
        {
        }

        public void toggleCustomLayout(bool enabled, bool needRoster)
        {
            if (enabled && needRoster)
            {
                reportRoster();
            }
        }

        /// <summary>
        /// One layout entry per requested participant, showing that participant's video.
        /// </summary>
        public void customLayout(CustomLayoutInfoManaged layoutInfo)
        {
            LayoutChangedInfoManaged info = new LayoutChangedInfoManaged();
            info.layoutInfos = new SDKLayoutInfoManaged[layoutInfo.layoutElements.Length];
            for (int i = 0; i < info.layoutInfos.Length; i++)
            {
                SDKLayoutInfoManaged layout = new SDKLayoutInfoManaged();
                layout.layoutVideoState = LayoutVideoStateManaged.VIDEO_SHOWING;
                layout.dataSourceID = "video-" + layoutInfo.layoutElements[i].participantId;
                layout.layoutUIResources = new UILayoutResourceManaged();
                info.layoutInfos[i] = layout;
            }
            report(() => mCallbacks.onLayoutChanged(info));
        }

        public void requestRoster(int startIndex, int length)
        {
            reportRoster();
        }

        /// <summary>
        /// The roster holds the far end of the last call: its number as the device name, its URL
        /// as the device id.
        /// </summary>
        private void reportRoster()
        {
            RosterElementManaged farEnd = new RosterElementManaged();
            farEnd.pid = FAR_END_PID;
            farEnd.deviceName = callNumber(mCallUrl);
            farEnd.deviceId = mCallUrl;
            RosterInfoManaged info = new RosterInfoManaged();
            info.elementsMap = new Dictionary<uint, RosterElementManaged>();
            info.elementsMap[farEnd.pid] = farEnd;
            report(() => mCallbacks.onRosterChanged(info));
        }

        public void getStatistics(RTCSDKStatisticsManaged sta)
        {
        }

        public string getStatisticsInfo()
        {
            return STATISTICS_INFO;
        }

        public void saveDump()
        {
        }

        public void getAllScreenInfo(ref string screenInfo)
        {
            screenInfo = SCREEN_INFO;
        }

        public void getAllScreenDeviceInfo(ref string screenDeviceInfo)
        {
        }

        // Media file

        public void mediaFilePrepare(string fileName, float volume)
        {
            reportMediaFileEvent(MediaFileEventTypeMananged.OpenCompleted);
        }

        public void mediaFileStart()
        {
        }

        public void mediaFilePause()
        {
        }

        public void mediaFileStop()
        {
        }

        public void mediaFileSeek(long position)
        {
        }

        public void mediaFileAdjustVolume(float volume)
        {
        }

        public void mediaFileRelease()
        {
            reportMediaFileEvent(MediaFileEventTypeMananged.OnClosed);
        }

        private void reportMediaFileEvent(MediaFileEventTypeMananged eventType)
        {
            MediaFileEventArgMananged arg = new MediaFileEventArgMananged();
            arg.eventType = eventType;
            report(() => mCallbacks.onMediaFileEvent(arg));
        }

        public void setMediaFileShareOnlyMode()
        {
        }

        public void getMediaFileType(string fileName, MediaFileInfoManaged info)
        {
        }
    }
}
