/*
 * Defines the single observer the service's user implements. It inherits the callback interfaces
 * of the REST, database, log upload, content sending and receiving, whiteboard and push modules,
 * so one object receives all of their reports, and adds the engine's call, conference, recording,
 * stream, layout and camera events and the media device events. Each engine event carries its
 * WinRTCSDK managed info type.
 */
using WinRTCSDK;
using VellaLix.Module.RestAPI;
using VellaLix.Module.DataCenter;
using VellaLix.Module.Log;
using VellaLix.Module.ContentMgr;
using VellaLix.Module.ContentRecv;
using VellaLix.Module.WebSocket;

namespace VellaLix.Service
{
    /// <summary>
    /// Everything the service reports to its user: the module callbacks, and the engine and media
    /// events NemoServiceImpl forwards.
    /// </summary>
    public interface INemoServiceObserver : IRestAPICallBacks, IDatabaseMgrCallbacks, ILogUploaderCallbacks,
        IContentSenderCabllbacks, IContentReceiverCallbacks, IWhiteboardMgrCallbacks, IAccessMgrCallbacks
    {
        void onCallException(CallExceptionInfoManaged info);
        void onCallStateChanged(CallStateChangedInfoManaged info);
        void onRecordingStateChanged(RecordStateChangedManaged info);
        void onRecordingStateNotification(RecordStateNotifyManaged info);
        void onIMNotification(IMNotificationManaged info);
        void onIncommingCall(IncomingCallInfoManaged info);
        void onVideoInputException(VideoExceptionInfoManaged info);
        void onConfCall(IncomingCallInfoManaged info);
        void onConfereeStateChanged(ConfereeStateInfoManaged info);
        void onCallEventReport(CallEventReportInfoManaged info);
        void onCallReplace(CallReplaceInfoManaged info);
        void onContentStateChanged(ContentStateInfoManaged info);
        /// <summary>
        /// Takes only the info; WhiteboardMgr.onWhiteboardStateChanged, with the same name, also
        /// takes openedBySelf and is the method that opens or closes the whiteboard channel.
        /// </summary>
        void onWhiteboardStateChanged(WhiteboardStateInfoManaged info);
        void onConfMgmtStateChanged(ConfMgmtInfoManaged info);
        void onVideoStreamRequested(VideoStreamRequestInfoManaged info);
        void onVideoStreamReleased(SourceIDInfoManaged info);
        void onAudioStreamRequested(SourceIDInfoManaged info);
        void onAudioStreamReleased(SourceIDInfoManaged info);
        void onLayoutChanged(LayoutChangedInfoManaged info);
        void onRosterChanged(RosterInfoManaged rosterInfo);
        void onMicArrayBestMicChanged(MicArrayBestMicInfoManaged info);
        void onUdpBlockReport();
        /// <summary>
        /// onStartMotor carries the camera operation; the three stop methods that follow carry no
        /// data.
        /// </summary>
        void onStartMotor(CameraOperateManaged info);
        void onStopMotor();
        void onStopTiltCamera();
        void onStopZoom();
        void onMediaFileEvent(MediaFileEventArgMananged arg);
        void onDualStreamStateChanged(int callIndex, DualStreamStateManaged state, DualStreamModeManaged mode, DualStreamReasonManaged reason);

        /// <summary>
        /// The media device events start here, apart from the call events above.
        /// </summary>
        void onAudioVolumeChanged(MediaDevTypeManaged type, bool changedBySelf);
        void onMediaDeviceChanged(MediaDevEventParamManaged evtParam);
        void onCameraCardHasContent(bool hasContent);
        void onMicConnectionStatusChanged(MicConnectionStatusManaged statusParam);
        void onVideoCaptureEvent(VideoCaptureDevEventManaged evt, VideoCaptureDevEventParamManaged param);
    }
}
