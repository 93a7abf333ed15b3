// Stand-in for the native call engine (WinRTCSDK.dll), which is not to be had here.
// Data types the engine takes and hands back: only the fields that callers use.

using System;
using System.Collections.Generic;

namespace WinRTCSDK
{
    public class WinRTCSDKParamManaged
    {
        public string logpath;
        public int logLevel;
        public int sysType;
        public string nemoMachineType;
        public string deviceModel;
        public string osVersion;
        public string swVersion;
        public string hwVersion;
        public string mpDebugFodler;
        public uint mpDebugMask;
        public string recordingStorageFolder;
        public string sdkFolder;
    }

    // Call

    public class CallStateChangedInfoManaged
    {
        public int callIndex;
        public CallStateManaged state;
        public string reason;
        public string meetingId;
        public string vcnumber;
    }

    public class CallExceptionInfoManaged
    {
        public int callIndex;
        public string exception;
    }

    public class CallEventReportInfoManaged
    {
        public int callEventType;
        public int callIndex;
        public string eventContent;
    }

    public class IncomingCallInfoManaged
    {
    }

    public class CallReplaceInfoManaged
    {
    }

    public class ConfereeStateInfoManaged
    {
    }

    public class ConfMgmtInfoManaged
    {
        public bool isMute;
    }

    public class RecordStateChangedManaged
    {
        public RecordStateManaged state;
    }

    public class RecordStateNotifyManaged
    {
        public bool isStart;
    }

    public class IMNotificationManaged
    {
    }

    public class SigMsgInfoManaged
    {
        public string message;
    }

    public class CDREventInfoManaged
    {
    }

    public class EventReportInfoManaged
    {
    }

    public class RTCSDKStatisticsManaged
    {
    }

    // Content, dual stream, whiteboard

    public class ContentStateInfoManaged
    {
        public ContentStateManaged contentState;
    }

    public class WhiteboardStateInfoManaged
    {
        public WhiteboardStateManaged state;
        public string data;
        public string reason;
    }

    public class MonitorInfoManaged
    {
    }

    // Streams and layout

    public class VideoStreamRequestInfoManaged
    {
        public string sourceId;
        public bool isContent;
        public int width;
        public int height;
        public float framerate;
    }

    public class SourceIDInfoManaged
    {
        public string sourceId;
        public bool isContent;
    }

    public class VideoStreamInfoManaged
    {
        public string sourceID;
        public bool bAudioMuted;
        public IntPtr viewHandle;
    }

    public class UILayoutResourceManaged
    {
        public IntPtr viewId;
    }

    public class SDKLayoutInfoManaged
    {
        public LayoutVideoStateManaged layoutVideoState;
        public string dataSourceID;
        public bool isAudioMute;
        public bool isContent;
        public UILayoutResourceManaged layoutUIResources;
    }

    public class LayoutChangedInfoManaged
    {
        public SDKLayoutInfoManaged[] layoutInfos;
    }

    public class VideoExceptionInfoManaged
    {
        public bool inException;
        public DataSourceManaged dataSource;
    }

    public class RosterElementManaged
    {
        public uint pid;
        public bool isAudioMute;
        public bool isInRequired;
        public string deviceName;
        public string deviceId;
    }

    public class RosterInfoManaged
    {
        public Dictionary<uint, RosterElementManaged> elementsMap;
        public uint activeSpeakerPid;
        public uint contentSenderPid;
        public bool recvingVideoContent;
        public bool recvingPictureContent;
        public CallModeManaged callMode;
        public bool hasOtherParticipants;
    }

    public class CustomLayoutElementManaged
    {
        public uint width;
        public uint height;
        public uint participantId;
        public LayoutPriorityManaged priority;
        public VideoQualityManaged quality;
    }

    public class CustomLayoutInfoManaged
    {
        public string layoutMode;
        public CustomLayoutElementManaged[] layoutElements;
    }

    // Media file

    public class MediaFileEventArgMananged
    {
        public MediaFileEventTypeMananged eventType;
        public int errorCode;
        public long position;
        public bool hasAudio;
        public bool hasVideo;
        public int videoWidth;
        public int videoHeight;
        public int aspectRatioW;
        public int aspectRatioH;
        public long duration;
    }

    public class MediaFileInfoManaged
    {
    }

    // Devices and audio

    public class AudioDevInfoManaged
    {
        public bool bCommunicationsRole;
    }

    public class MediaDevInfoManaged
    {
        public string friendlyName;
        public string symbolicLink;
        public AudioDevInfoManaged audioDevInfo;
    }

    public class ChooseDevParamManaged
    {
        public MediaDevTypeManaged devType;
        public string symbolicLink;
        public VideoCaptureOrdinalManaged vidCapOrdinal;
    }

    public class MediaDevEventParamManaged
    {
        public MediaDevTypeManaged devType;
        public MediaDevEventManaged devEvent;
    }

    public class MediaDevErrorParamManaged
    {
    }

    public class VideoCaptureDevEventParamManaged
    {
    }

    public class AudioDeviceParamManaged
    {
    }

    public class AudioDeviceEventManaged
    {
    }

    public class MicVolumeInfoManaged
    {
        public float volumeDB;
    }

    public class MicArrayBestMicInfoManaged
    {
        public int bestMic;
    }

    public class MicConnectionStatusManaged
    {
        public int channel;
        public int status;
    }

    public class CameraOperateManaged
    {
    }

    public class ExternalVideoData
    {
    }

    public class ExternalAudioData
    {
    }

    // Network test

    public class ClientParamManaged
    {
        public string serverIp;
        public ushort serverPort;
        public string gwIp;
        public ulong userId;
        public uint startBitrate;
        public uint uploadBitrate;
        public uint uploadPkgSize;
        public uint downloadBitrate;
        public uint downloadPkgSize;
        public bool isAutoDetect;
    }

    public class BwTestDetailManaged
    {
        public int bandwidth;
        public int setBandwidth;
        public int jitter;
        public float lostRate;
        public int missorder;
        public int pktNum;
        public int rtt;
    }

    public class BwTestQualityManaged
    {
        public int recvQualityLevel;
        public int sendQualityLevel;
    }

    public class BwTestResultManaged
    {
        public BwTestDetailManaged[] recvDetail;
        public BwTestDetailManaged[] sendDetail;
        public BwTestQualityManaged result;
    }

    public class BwTestExceptionManaged
    {
        public int errorCode;
    }

    public class PingResultManaged
    {
    }

    public class PingExceptionManaged
    {
    }

    public class TracerouteResultManaged
    {
    }

    public class DisplayManaged
    {
    }

    public class StateInfoManaged
    {
        public int endpointId;
        public bool isSend;
    }
}
