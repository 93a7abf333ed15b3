using System.Collections.Generic;
using VellaLix.Service.Types;

namespace VellaLix.Module.RestAPI
{
    // Reply and state classes of the REST API. Field names match the
    // server JSON keys, as in TupleJson.cs.

    public class ServerConfigResponse
    {
        public string accessServer;
        public string logServer;
        public string vodUpload;
        public string aiUpload;
        public string albumServerClearPrefix;
        public string vodBrokerHost;
        public string semanticServer;
        public string contentSourceServer;
        public string conferenceControlUrl;
        public string shareCenterUrl;
        public string pcclientLiveEntryUrl;
        public string pcScheduledMeetingUrl;
        public string pcEditScheduledMeetingUrl;
        public string pcJoinMeetingUrl;
        public string pcInviteMeetingUrl;
        public string pcHostMeetingUrl;
        public string pcEditLiveUrl;
        public string pcCalendarUrl;
        public string pcMeetingDetailUrl;
        public NetTestServer netTestServer;
    }

    public class NetTestServer
    {
        public string ip;
        public ushort port;
    }

    public class UserProfile
    {
        public long id;
        public string displayName;
        /// <summary>
        /// Country code and number joined by "-", for example "86-13800000001".
        /// </summary>
        public string cellPhone;
        public string email;
        public string profilePicture;
        public string roundPicture;
        /// <summary>
        /// True once the email is verified.
        /// </summary>
        public bool validate;
    }

    public class UserDevice
    {
        public long id;
        public string displayName;
    }

    public class CloudMeetingRoom
    {
        /// <summary>
        /// Server id of the room; the modify address is built from it.
        /// </summary>
        public string id;
        public string meetingNumber;
        public string password;
        public string displayName;
        public string meetingControlPassword;
        public int autoMute;
    }

    public class CallUrlInfoResponse
    {
        /// <summary>
        /// "number@domain" form of the address to dial.
        /// </summary>
        public string callUrl;
        public string number;
        /// <summary>
        /// One of UNKNOWN, CONFERENCE, H323, APP, NEMO, TVBOX.
        /// </summary>
        public string numberType;
        public string displayName;
        public string avatar;
        public long deviceId;
        public bool enablePwd;
    }

    public class VersionResponse
    {
        public string versionName;
        public string appUrl;
        public int minSupportVersion;
    }

    /// <summary>
    /// Error body the server sends with a failed status.
    /// </summary>
    public class RestErrorResponse
    {
        public int errorCode;
    }

    /// <summary>
    /// What a user device push reports about the device.
    /// </summary>
    public enum DeviceUpdateOp
    {
        ADD,
        UPDATE,
        REMOVE
    }

    /// <summary>
    /// The engine configuration RestAPI keeps: filled from the login reply and the local setters,
    /// serialized whole by getProvisionConfigJson for the engine's setConfig.
    /// </summary>
    public class Provision
    {
        public string displayName = string.Empty;
        /// <summary>
        /// 22 lets the far end steer the camera, 0 does not.
        /// </summary>
        public int feccOri;
        public int rxFrameRate;
        public int txFrameRate;
        public string rxResolution;
        public string txResolution;
        public List<string> txEncoderGroups = new List<string>();
        public string RemoteSDKConfig = string.Empty;
        public string mediaProxyHost = string.Empty;
        public int mediaProxyPort;
        public AppVideoParam appVideoParam;
    }
}
