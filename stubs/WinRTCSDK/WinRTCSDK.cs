// Stand-in for the native call engine (WinRTCSDK.dll), which is not to be had here.
// It places no real calls: prepareCall hands out call indexes, and call, content, dual-stream,
// whiteboard, recording and media-file requests are answered through IWinRTCSDKCallbacks (with the
// call's index where they carry one), one after another on a pool thread (never on the caller's
// stack). Setters that nothing reads back do nothing.

using System;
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

        private IWinRTCSDKCallbacks mCallbacks;
        private LogCallback mLog;
        private int mLastCallIndex = 0;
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

        private void reportCallState(int callIndex, CallStateManaged state, string reason)
        {
            CallStateChangedInfoManaged info = new CallStateChangedInfoManaged();
            info.callIndex = callIndex;
            info.state = state;
            info.reason = reason;
            info.meetingId = "";
            info.vcnumber = "";
            mCallbacks.onCallStateChanged(info);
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
            report(() =>
            {
                reportCallState(callIndex, CallStateManaged.CALL_SETUP, "");
                reportCallState(callIndex, CallStateManaged.CALL_DIALING, "");
                reportCallState(callIndex, CallStateManaged.CALL_LINE_CONNECTED, "");
            });
        }

        public void answerCall(int callIndex, string uri, int rate, int peerType, int callMode, bool isReplace, string reserved, string associatedEntity)
        {
            mLog("answerCall callIndex: " + callIndex + ", uri: " + uri);
            report(() =>
            {
                reportCallState(callIndex, CallStateManaged.CALL_SETUP, "");
                reportCallState(callIndex, CallStateManaged.CALL_CONNECTING, "");
                reportCallState(callIndex, CallStateManaged.CALL_LINE_CONNECTED, "");
            });
        }

        public void dropCall(int callIndex, string reason)
        {
            mLog("dropCall callIndex: " + callIndex + ", reason: " + reason);
            report(() => reportCallState(callIndex, CallStateManaged.CALL_IDLE, reason));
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
            info.callIndex = callIndex;
            info.contentState = ContentStateManaged.MS_CONTENT_SEND_STARTED;
            report(() => mCallbacks.onContentStateChanged(info));
        }

        public void contentStop(int callIndex, int clientId)
        {
            ContentStateInfoManaged info = new ContentStateInfoManaged();
            info.callIndex = callIndex;
            info.contentState = ContentStateManaged.MS_CONTENT_IDLE;
            report(() => mCallbacks.onContentStateChanged(info));
        }

        public void whiteboardStart(int callIndex, string data)
        {
            WhiteboardStateInfoManaged info = new WhiteboardStateInfoManaged();
            info.callIndex = callIndex;
            info.state = WhiteboardStateManaged.WHITEBOARD_STARTED;
            info.data = data;
            info.reason = "";
            report(() => mCallbacks.onWhiteboardStateChanged(info));
        }

        public void whiteboardStop(int callIndex)
        {
            WhiteboardStateInfoManaged info = new WhiteboardStateInfoManaged();
            info.callIndex = callIndex;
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
        }

        public void customLayout(CustomLayoutInfoManaged layoutInfo)
        {
        }

        public void requestRoster(int startIndex, int length)
        {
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
