// Stand-in for the native call engine (WinRTCSDK.dll), which is not to be had here.
// The callback interfaces the engine, its media layer and its network test call back on.

namespace WinRTCSDK
{
    public interface IWinRTCSDKCallbacks
    {
        void onCallMsgSendRequest(SigMsgInfoManaged info);
        void onCallException(CallExceptionInfoManaged info);
        void onCallStateChanged(CallStateChangedInfoManaged info);
        void onIncommingCall(IncomingCallInfoManaged info);
        void onConfCall(IncomingCallInfoManaged info);
        void onCallEventReport(CallEventReportInfoManaged info);
        void onCallReplace(CallReplaceInfoManaged info);

        void onRecordingStateChanged(RecordStateChangedManaged info);
        void onRecordingStateNotification(RecordStateNotifyManaged info);
        void onIMNotification(IMNotificationManaged info);

        void onVideoInputException(VideoExceptionInfoManaged info);
        void onConfereeStateChanged(ConfereeStateInfoManaged info);
        void onContentStateChanged(ContentStateInfoManaged info);
        void onWhiteboardStateChanged(WhiteboardStateInfoManaged info);
        void onConfMgmtStateChanged(ConfMgmtInfoManaged info);

        void onVideoStreamRequested(VideoStreamRequestInfoManaged info);
        void onVideoStreamReleased(SourceIDInfoManaged info);
        void onAudioStreamRequested(SourceIDInfoManaged info);
        void onAudioStreamReleased(SourceIDInfoManaged info);
        void onAudioStreamReceived(SourceIDInfoManaged info);
        void onAudioStreamRemoved(SourceIDInfoManaged info);

        void onCDRReport(CDREventInfoManaged info);
        void onEventReport(EventReportInfoManaged info);
        void onLayoutChanged(LayoutChangedInfoManaged info);
        void onRosterChanged(RosterInfoManaged rosterInfo);

        void onSetMicVolumeRequest(MicVolumeInfoManaged info);
        void onMicArrayBestMicChanged(MicArrayBestMicInfoManaged info);
        void onUdpBlockReport();
        void onStartMotor(CameraOperateManaged info);
        void onStopMotor();
        void onStopTiltCamera();
        void onStopZoom();

        void onMediaFileEvent(MediaFileEventArgMananged arg);
        void onDualStreamStateChanged(int callIndex, DualStreamStateManaged state, DualStreamModeManaged mode, DualStreamReasonManaged reason);

        void onFileReady();
        void onRecordExpired();
        void onFaceDetected();
        void onMotionDetected();
        void onHowlingDetected();
        void onUploadFile();
        void onEVBiasChange();
        void onEVBiasReset();
        void onVideoStatusChange();
        void onRelayInfoChanged();
        void onMediaException();
        void onDummyKeyFrameRequest();
    }

    public interface INativeMediaCallbacks
    {
        void onAudioVolumeChanged(MediaDevTypeManaged type, bool changedBySelf);
        void onMediaDeviceChanged(MediaDevEventParamManaged evtParam);
        void onCameraCardHasContent(bool hasContent);
        void onMediaDeviceError(MediaDevErrorParamManaged errParam);
        void onAudioDeviceReset(AudioDeviceTypeManaged type, AudioDeviceParamManaged param);
        void onMicConnectionStatusChanged(MicConnectionStatusManaged statusParam);
        void onVideoCaptureEvent(VideoCaptureDevEventManaged evt, VideoCaptureDevEventParamManaged param);
    }

    public interface IWinNetToolCallbacks
    {
        void oBwTestResult(BwTestResultManaged result);
        void onPingResult(PingResultManaged result);
        void onDisplay(DisplayManaged display);
        void onTracerouteResult(TracerouteResultManaged result);
        void onPingException(PingExceptionManaged exception);
        void onBwTestException(BwTestExceptionManaged exception);
        void onStatInfo(StateInfoManaged stateInfo);
        void onComplete();
    }
}
