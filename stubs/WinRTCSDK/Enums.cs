// Stand-in for the native call engine (WinRTCSDK.dll), which is not to be had here.
// Enums of the engine: only the members that callers name.

namespace WinRTCSDK
{
    public enum LogLevelManaged
    {
        LOG_LEVEL_DEBUG
    }

    public enum SysTypeManaged
    {
        WINDOWS_STATION,
        WINDOWS_APP_SDK,
        WINDOWS_APP
    }

    public enum MicArrayProcessManaged
    {
        MicArrayProcess_DETACHED,
        MicArrayProcess_DETACHED_C
    }

    public enum MediaMuteTypeManaged
    {
        MEDIA_TYPE_AUDIO,
        MEDIA_TYPE_VIDEO
    }

    public enum HWCodecFrameworkManaged
    {
        HWCODEC_FRAMEWORK_MF
    }

    public enum NetworkTypeManaged
    {
        NETWORK_UNKNOWN,
        NETWORK_INTANET
    }

    public enum CallModeManaged
    {
        CallModeAudioVideo,
        CallModeVideoOnly
    }

    public enum CallStateManaged
    {
        CALL_IDLE,
        CALL_SETUP,
        CALL_DIALING,
        CALL_CONNECTING,
        CALL_LINE_CONNECTED,
        CALL_EXIT
    }

    public enum ContentStateManaged
    {
        MS_CONTENT_IDLE,
        MS_CONTENT_SEND_STARTED,
        MS_CONTENT_RECEIVE_STARTED
    }

    public enum WhiteboardStateManaged
    {
        WHITEBOARD_STOPPED,
        WHITEBOARD_STARTED
    }

    public enum DualStreamStateManaged
    {
        DualStream_Idle,
        DualStream_Starting,
        DualStream_Accepting,
        DualStream_Start,
        DualStream_ShareStarted,
        DualStream_UserInvalid
    }

    public enum DualStreamModeManaged
    {
        DualStream_Both,
        DualStream_Recv
    }

    public enum DualStreamTypeManaged
    {
        DualStreamType_Sender
    }

    public enum DualStreamReasonManaged
    {
    }

    public enum LayoutModeManaged
    {
    }

    public enum LayoutVideoStateManaged
    {
        VIDEO_SHOWING
    }

    public enum LayoutPriorityManaged
    {
        LAYOUT_PRIORITY_NORMAL,
        LAYOUT_PRIORITY_HIGH
    }

    public enum VideoQualityManaged
    {
        VQ_NORMAL,
        VQ_BEST,
        VQ_PR_LOW
    }

    public enum DataSourceManaged
    {
        DATA_SOURCE_VIDEO,
        DATA_SOURCE_CONTENT
    }

    public enum MediaFileEventTypeMananged
    {
        OpenCompleted,
        PlaybackEnded,
        OnClosed
    }

    public enum MediaDevTypeManaged
    {
        MEDIA_DEV_AUDIO_IN,
        MEDIA_DEV_AUDIO_OUT,
        MEDIA_DEV_VIDEO_IN
    }

    public enum MediaDevEventManaged
    {
        MEDIA_DEV_REMOVED,
        MediaDev_Error
    }

    public enum VideoCaptureOrdinalManaged
    {
        CAP_ORDINAL_MAIN,
        CAP_ORDINAL_VICE
    }

    public enum VideoStreamTypeManaged
    {
    }

    public enum VideoCaptureDevEventManaged
    {
    }

    public enum AudioDeviceTypeManaged
    {
        AUDIO_DEVICE_TYPE_PLAYOUT,
        AUDIO_DEVICE_TYPE_RECORDING
    }

    public enum FECCCommandMananged
    {
    }

    public enum CameraControlProperty
    {
    }

    public enum VideoProcAmpProperty
    {
    }

    public enum RecordStateManaged
    {
        RECORD_STATE_IDLE,
        RECORD_STATE_STARTED
    }
}
