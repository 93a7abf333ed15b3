/*
 * Declares plain data classes with public fields for REST request and response bodies: device and
 * media configuration, customer settings, HTML5 page addresses, account and registration profiles,
 * device reports, enterprise contact sync, recording rights, storage, SDK conference data, and
 * time and screensaver responses. None of them has methods. Field initializers set the values a
 * new instance starts with, and fields without one start null, zero or false.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization.Json;

namespace VellaLix.Module.RestAPI
{
    /// <summary>
    /// Pairs a device id with its settings; config is null on a new instance.
    /// </summary>
    public class DeviceConfigs
    {
        public String deviceId = string.Empty;
        public ConfigInfo config;

        public class ConfigInfo
        {
            public string mediaConfig = string.Empty;
            public string RemoteSDKConfig = string.Empty;
            /// <summary>
            /// audio_bestmicselect and noDisturbIncall start false while enableFecc starts true, so
            /// an instance whose fields are never set has it enabled.
            /// </summary>
            public bool audio_bestmicselect ;
            public string audio_spkpos = string.Empty;
            public string autoAnswer = string.Empty;
            public bool enableFecc = true;
            public bool noDisturbIncall;
        };
    };

    public class MediaConfigs
    {
        /// <summary>
        /// Frame rates start at 0 and resolutions at null; pvtxEncoderGroups starts as an empty
        /// list, so callers can add to it without a null check.
        /// </summary>
        public int pvtxFrameRate = 0;
        public int pvrxFrameRate = 0;
        public string pvtxResolution;
        public string pvrxResolution;
        public List<string> pvtxEncoderGroups = new List<string>();
    };

    public class CustomConfigs
    {
        /// <summary>
        /// Each field carries a built-in default, and both feature flags start enabled.
        /// </summary>
        public string customerServiceNemo = "100100";
        public string officialSite = "http://www.vendor.example";
        public string customerServicePhone = "400-0000000";
        public bool enableShareCenter = true;
        public bool enableLive = true;
    };

    public class DisplayName
    {
        public string displayName;
    }

    /**
     * html5 urls json data class.
     */
    public class Html5Urls
    {
        /// <summary>
        /// Every address starts as an empty string rather than null.
        /// </summary>
        public string meetingControlUrl = string.Empty;
        public string shareCenterUrl = string.Empty;
        public string liveListUrl = string.Empty;
        public string liveInfoUrl = string.Empty;
        public string liveHostUrl = string.Empty;
        public string pcScheduledMeetingUrl = string.Empty;
        public string pcEditScheduledMeetingUrl = string.Empty;
        public string pcJoinMeetingUrl = string.Empty;
        public string pcInviteMeetingUrl = string.Empty;
        public string pcHostMeetingUrl = string.Empty;
        public string pcEditLiveUrl = string.Empty;
        public string pcCalendarUrl = string.Empty;
        public string pcMeetingDetailUrl = string.Empty;
    }

    public class PasswordProfile
    {
        /// <summary>
        /// All fields start null until assigned.
        /// </summary>
        public string account;
        public string deviceSn;
        public string verificationCode;
        public string password;
        public string newPassword;
    }

    public class VerificationCodeProfile
    {
        public string phone;
        public string deviceSn;
    }

    public class RegisterUserProfile
    {
        public bool debug;
        public int id;
        public string cellPhone = string.Empty;
        public string displayName = string.Empty;
    }

    public class RegisterProfile
    {
        /// <summary>
        /// user starts null while every string starts empty.
        /// </summary>
        public RegisterUserProfile user;
        public string password = string.Empty;
        public string loginIdentifier = string.Empty;
        public string verificationCode = string.Empty;
        public string email = string.Empty;

    }

    public class BindEmailProfile
    {
        public string mail;
    }

    public class DeviceReportDetail
    {
        public string hwVersion = "";
        public string location = "";
        public string osVersion = "";
        public double longitude;
        public double latitude;
        /// <summary>
        /// Strings start empty and coordinates at 0; sysType carries "windows-app" unless it is
        /// overwritten.
        /// </summary>
        public string sysType = "windows-app";
        public int version;
    }

    public class DeviceReportContent
    {
        public string deviceId = "";
        /// <summary>
        /// Created with the instance, so msg fields can be set without a null check; the same holds
        /// for DeviceReport.content below.
        /// </summary>
        public DeviceReportDetail msg = new DeviceReportDetail();
        public long userId;
        public string sn = "";
        public long deviceType;
        public long createTime;
    }

    public class DeviceReport
    {
        /// <summary>
        /// The collection name defaults to "deviceinfo".
        /// </summary>
        public string collection = "deviceinfo";
        public DeviceReportContent content = new DeviceReportContent();
    }

    public class EntContRequest
    {
        public string enterpriseId;
        public int vs;
    }

    public class EntContResponse
    {
        /// <summary>
        /// Null until filled.
        /// </summary>
        public contactProfile[] enterprises;
    }

    /// <summary>
    /// Each entry carries a version number vs, additions in add and removals in remove; either part
    /// may be null.
    /// </summary>
    public class contactProfile
    {
        public string id;
        public int vs;
        public int syncType;
        public AdminProfile admin;
        public AddProfile add;
        public RemoveProfile remove;
    }

    public class AdminProfile
    {
        public string phone;
        public string name;
    }

    public class AddProfile
    {
        public UserItem[] users;
        public NemoItem[] nemos;
        public GroupItem[] groups;
        public H323Item[] h323s;
    }

    /// <summary>
    /// Removals list only string identifiers, while AddProfile carries full item objects.
    /// </summary>
    public class RemoveProfile
    {
        public string[] nemos;
        public string[] users;
        public string[] groups;
    }

    public class UserItem
    {
        public string id;
        public string uId;
        public string pic;
        public string cCode;
        public string phone;
        public string name;
        public string nameCode;
    }

    public class H323Item
    {
        public string id;
        public string identifier;
        public string displayName;
        public string nameCode;
        public string avatar;
    }

    public class NemoItem
    {
        public string id;
        public string systemId;
        public string number;
        public string adminName;
        public string avatar;
        public string name; //Nickname
        public string nameCode;
        public int type;
        public string callUri;
    }

    public class GroupItem
    {
        public string id;
        public string name;
        public string conferenceNumber;
        /// <summary>
        /// Members are listed as string identifiers grouped by kind.
        /// </summary>
        public string[] nemos;
        public string[] users;
        public string[] h323s;
    }

    public class RecordAuthor
    {
        public bool authorize;
        public string recordingUrl;
    }

    public class ChargeStorage
    {
        public bool available;
        public long total;
        public long used;
    }

    public class SDKUserResponse
    {
        /// <summary>
        /// Both ids are longs; userName and password start null.
        /// </summary>
        public long userIdentifierId;
        public long userProfileId;
        public string userName;
        public string password;
    }

    public class SDKConferenceRequest
    {
        public long startTime;
        public long duration;
        public string meetingName;
        public long maxParticipantCount;
        public bool requirePassword;
    }

    public class SDKConferenceResponse
    {
        public string meetingNumber;
        public string password;
        public string shareUrl;
    }

    public class WssTimeResponse
    {
        public long time;
    }

    public class ScreenSaverResponse
    {
        public string[] images;
    }
}
