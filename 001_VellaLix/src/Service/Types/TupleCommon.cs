/*
 * Defines value holders for stored app settings, enterprise contacts, camera state, room
 * configuration, video parameters, call records, login data and call statistics, plus string
 * constants for call URI types. DBNemoRoomConfig carries the logic: Equal, Clone and ToString each
 * list all of its fields by hand, so a new field must be added to all three to take part in
 * comparison, copying and logging. The other classes hold fields and their defaults, apart from a
 * contact constructor that handles nulls and a preset ToString.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VellaLix.Module.RestAPI;

namespace VellaLix.Service.Types
{
    /// <summary>
    /// Every field starts as an empty string rather than null.
    /// </summary>
    public class DBAppSettingsInfo
    {
        public string userId = string.Empty;
        public string displayName = string.Empty;
        public string audioInID = string.Empty;
        public string audioOutID = string.Empty;
        public string videoInID = string.Empty;

    }

    public class DBEnterpriseContactInfo
    {
        public string id = string.Empty;
        public string uId = string.Empty;
        public string number = string.Empty;
        public string name = string.Empty;
        public string url = string.Empty;
        public string deviceType = string.Empty;

        /// <summary>
        /// Leaves every field at its empty-string default.
        /// </summary>
        public DBEnterpriseContactInfo()
        {

        }

        /// <summary>
        /// Null UId, Number, Name and Url become empty strings; Id and DeviceType are stored as
        /// given, so they may be null.
        /// </summary>
        public DBEnterpriseContactInfo(string Id, string UId, string Number, string Name, string Url, string DeviceType)
        {
            id = Id;
            uId = UId==null?string.Empty:UId;
            number = Number == null ? string.Empty : Number;
            name = Name == null ? string.Empty : Name;
            url = Url == null ? string.Empty : Url;
            deviceType = DeviceType;
        }
    }
    //EnterpriseContactVersion
    public class EnterpriseContactVersion
    {
        public string userID = string.Empty;
        public string enterpriseId = string.Empty;
        public int vs = 0;
    }

    public class DBCameraAutoSwitchInfo
    {
        /// <summary>
        /// Unlike most string fields here, the camera location and name start null.
        /// </summary>
        public string mCameraLocation = null;
        public bool mIsPrimaryCamera = false;
        public string mCameraName = null;
    }

    public class DBCameraPresetInfo
    {
        public int mCameraPanPos = 0;
        public int mCameraTiltPos = 0;
        public int mCameraZoomPos = 0;
        public String mCurPosImageCapturePath = string.Empty;

        /// <summary>
        /// Reports pan, tilt and zoom only; the capture image path is not included.
        /// </summary>
        public String ToString()
        {
            return "DBCameraPresetInfo, Pan:" + mCameraPanPos + ", Tilt: " + mCameraTiltPos + ", zoom: " + mCameraZoomPos;
        }
    }

    public class DBNemoRoomConfig
    {
        /// <summary>
        /// Both defaults are empty strings and serve as the starting serial number and device name.
        /// </summary>
        public const string DefaultSerialNumber = "";
        public const string DefaultDevName = "";
        public string mSerialNumber = DefaultSerialNumber;
        public string mDeviceName = DefaultDevName;
        public string mDeviceNumber = string.Empty;

        public string mSwVersion = "1.0";
        public string mHwVersion = "1.0";
        /// <summary>
        /// Starts from GlobalDefs.ServerHost, so a new config points at that host until it is
        /// changed.
        /// </summary>
        public string mServerAddress = GlobalDefs.ServerHost;
        public string mVideoInputDev = string.Empty;
        public string mAudioInputDev = string.Empty;
        public string mAudioOutputDev = string.Empty;
        public string mLanguage = string.Empty;
        public bool mIsDhcp = true;

        public int mAutoAnswer = 0;  //used for platform config. 0: disable, 1: force answer onece 2: auto answer after 5 seconds! 
        public int mCameraAutoSwitchFlag = 0;  //used for platform config. 0: disable, 1, enable.
        public bool mDotDisturbIncall = false; //used for platform config. false: disable, true, enable

        // private config for winEngine
        public string mIpAddress = string.Empty;
        public string mGateway = string.Empty;
        public int mSubMask = 32;
        public string mDns1 = string.Empty;
        public string mDns2 = string.Empty;
        public int mVolmueValue = 50;
        public bool mOOBFlag = true;
        public string mHwModel = "ME80";
        public bool mFeccControlOpened = true;

        // @see RestAPI.CONSTS.LAYOUT_TYPES
        //seating(default) | 1+N | 4*4 ...
        public string mLayoutmodeCount = "4X4";
        public int mLayoutBaseMode = 1;
        /// <summary>
        /// The offsets start at 0, the same values ResetScreenOffset restores.
        /// </summary>
        public int mScreenoffset_left = 0;
        public int mScreenoffset_top = 0;
        public int mScreenoffset_width = 0;
        public int mScreenoffset_height = 0;

        /// <summary>
        /// Compares all 29 instance fields with ==, which for strings compares text, so two configs
        /// built separately can be equal. It is a separate method, not an override of Equals, so
        /// collections and object.Equals still use reference equality. A null argument throws
        /// NullReferenceException.
        /// </summary>
        public bool Equal(DBNemoRoomConfig config)
        {
            if ((mSerialNumber == config.mSerialNumber) &&
                (mDeviceName == config.mDeviceName) &&
                (mSwVersion == config.mSwVersion) &&
                (mDeviceNumber == config.mDeviceNumber) &&
                (mHwVersion == config.mHwVersion) &&
                (mServerAddress == config.mServerAddress) &&
                (mVideoInputDev == config.mVideoInputDev) &&
                (mAudioInputDev == config.mAudioInputDev) &&
                (mAudioOutputDev == config.mAudioOutputDev) &&
                (mLanguage == config.mLanguage) &&
                (mIsDhcp == config.mIsDhcp) &&
                (mAutoAnswer == config.mAutoAnswer) &&
                (mIpAddress == config.mIpAddress) &&
                (mGateway == config.mGateway) &&
                (mSubMask == config.mSubMask) &&
                (mDns1 == config.mDns1) &&
                (mDns2 == config.mDns2) &&
                (mVolmueValue == config.mVolmueValue) &&
                 (mOOBFlag == config.mOOBFlag) &&
                (mHwModel == config.mHwModel) &&
                (mCameraAutoSwitchFlag == config.mCameraAutoSwitchFlag) &&
                (mDotDisturbIncall == config.mDotDisturbIncall) &&
                (mFeccControlOpened == config.mFeccControlOpened) &&
                (mScreenoffset_left == config.mScreenoffset_left) &&
                (mScreenoffset_top == config.mScreenoffset_top) &&
                (mScreenoffset_width == config.mScreenoffset_width) &&
                (mScreenoffset_height == config.mScreenoffset_height) &&
                (mLayoutmodeCount == config.mLayoutmodeCount) &&
                (mLayoutBaseMode == config.mLayoutBaseMode))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Copies each field into a new instance; every field is a string or a value type and
        /// strings are immutable, so later changes to either copy leave the other unchanged.
        /// </summary>
        public DBNemoRoomConfig Clone()
        {
            DBNemoRoomConfig cloneInstance = new DBNemoRoomConfig();
            cloneInstance.mSerialNumber = mSerialNumber;
            cloneInstance.mDeviceName = mDeviceName;
            cloneInstance.mDeviceNumber = mDeviceNumber;
            cloneInstance.mSwVersion = mSwVersion;
            cloneInstance.mHwVersion = mHwVersion;
            cloneInstance.mServerAddress = mServerAddress;
            cloneInstance.mVideoInputDev = mVideoInputDev;
            cloneInstance.mAudioInputDev = mAudioInputDev;
            cloneInstance.mAudioOutputDev = mAudioOutputDev;
            cloneInstance.mLanguage = mLanguage;
            cloneInstance.mIsDhcp = mIsDhcp;
            cloneInstance.mAutoAnswer = mAutoAnswer;
            cloneInstance.mIpAddress = mIpAddress;
            cloneInstance.mGateway = mGateway;
            cloneInstance.mSubMask = mSubMask;
            cloneInstance.mDns1 = mDns1;
            cloneInstance.mDns2 = mDns2;
            cloneInstance.mVolmueValue = mVolmueValue;
            cloneInstance.mOOBFlag = mOOBFlag;
            cloneInstance.mHwModel = mHwModel;
            cloneInstance.mCameraAutoSwitchFlag = mCameraAutoSwitchFlag;
            cloneInstance.mDotDisturbIncall = mDotDisturbIncall;
            cloneInstance.mFeccControlOpened = mFeccControlOpened;

            cloneInstance.mScreenoffset_left = mScreenoffset_left;
            cloneInstance.mScreenoffset_top = mScreenoffset_top;
            cloneInstance.mScreenoffset_width = mScreenoffset_width;
            cloneInstance.mScreenoffset_height = mScreenoffset_height;
            cloneInstance.mLayoutmodeCount = mLayoutmodeCount;
            cloneInstance.mLayoutBaseMode = mLayoutBaseMode;

            return cloneInstance;
        }

        /// <summary>
        /// Zeroes only the four screen offsets and keeps all other settings.
        /// </summary>
        public void ResetScreenOffset()
        {
            mScreenoffset_left = 0;
            mScreenoffset_top = 0;
            mScreenoffset_width = 0;
            mScreenoffset_height = 0;
        }

        /// <summary>
        /// Overrides object.ToString. Null strings print as "null". The label "mFeccClosed" shows
        /// mFeccControlOpened.
        /// </summary>
        public override string ToString()
        {
            string res = "DBNemoRoomConfig: ";
            res += "mSerialNumber: " + ((mSerialNumber == null) ? "null" : mSerialNumber);
            // Each later entry starts with a carriage return, a line feed and a space, giving one
            // field per line.
            res += "\r\n mDeviceName: " + ((mDeviceName == null) ? "null" : mDeviceName);
            res += "\r\n mDeviceNumber: " + ((mDeviceNumber == null) ? "null" : mDeviceNumber);
            res += "\r\n mSwVersion: " + ((mSwVersion == null) ? "null" : mSwVersion);
            res += "\r\n mHwVersion: " + ((mHwVersion == null) ? "null" : mHwVersion);
            res += "\r\n mServerAddress: " + ((mServerAddress == null) ? "null" : mServerAddress);

            res += "\r\n mVideoInputDev: " + ((mVideoInputDev == null) ? "null" : mVideoInputDev);
            res += "\r\n mAudioInputDev: " + ((mAudioInputDev == null) ? "null" : mAudioInputDev);
            res += "\r\n mAudioOutputDev: " + ((mAudioOutputDev == null) ? "null" : mAudioOutputDev);
            res += "\r\n mLanguage: " + ((mLanguage == null) ? "null" : mLanguage);
            res += "\r\n mIsDhcp: " + mIsDhcp;
            res += "\r\n mAutoAnswer: " + mAutoAnswer;
            res += "\r\n mIpAddress: " + ((mIpAddress == null) ? "null" : mIpAddress);
            res += "\r\n mGateway: " + ((mGateway == null) ? "null" : mGateway);
            res += "\r\n mSubMask: " + mSubMask;
            res += "\r\n mDns1: " + ((mDns1 == null) ? "null" : mDns1);
            res += "\r\n mDns2: " + ((mDns2 == null) ? "null" : mDns2);
            res += "\r\n mVolmueValue: " + mVolmueValue;

            res += "\r\n mOOBFlag: " + mOOBFlag;
            // The label mModel prints mHwModel, and further down mLayoutmode prints
            // mLayoutmodeCount.
            res += "\r\n mModel: " + mHwModel;

            res += "\r\n mCameraAutoSwitchFlag: " + mCameraAutoSwitchFlag;
            res += "\r\n mDotDisturbIncall: " + mDotDisturbIncall.ToString();
            res += "\r\n mFeccClosed: " + mFeccControlOpened.ToString();

            res += "\r\n mScreenoffset_left: " + mScreenoffset_left;
            res += "\r\n mScreenoffset_top: " + mScreenoffset_top;
            res += "\r\n mScreenoffset_width: " + mScreenoffset_width;
            res += "\r\n mScreenoffset_height: " + mScreenoffset_height;
            res += "\r\n mLayoutmode: " + mLayoutmodeCount;
            res += "\r\n mLayoutBaseMode: " + this.mLayoutBaseMode;

            return res;
        }
    }

    public class AppVideoParam
    {
        //encode & decode frame rate & resolution from platform config.
        public string MaxTxResolution;
        /// <summary>
        /// Frame rates and bandwidth start at 0 and resolutions at null; the encoder group list
        /// starts empty rather than null.
        /// </summary>
        public int MaxTxFrameRate = 0;
        public string MaxRxResolution;
        public int MaxRxFrameRate = 0;
        public int MaxBandwidth = 0;
        public List<string> EncoderGroupsPVTX = new List<string>();

        //1's:Gallery 1+N STYLE, SeatMedia: Single Speaker, Media: Teacher/Attendee
        //About the LAYOUT_TYPES, @see RestAPI.CONSTS.LAYOUT_TYPES
        public string layoutMode = "1+N";
    }

    public class CallUrlType
    {
        public const string SOFT_TYPE = "SOFT";
        public const string HARD_TYPE = "HARD";
        public const string TEL_TYPE = "TEL";
        public const string NEMONO_TYPE = "NEMONO";
        public const string CONF_TYPE = "CONFNO";
        /// <summary>
        /// CONF_TYPE's text is "CONFNO", so a string comparison must use that value, not the
        /// constant's name.
        /// </summary>
        public const string H323_TYPE = "H323";
    };

    /// <summary>
    /// Call statistics split into people and content streams, each with audio and video arrays per
    /// direction, plus one network summary; every array and nested object starts null.
    /// </summary>
    public class StatisticsInfo
    {
        public class VideoRxInfo
        {
            public string codecType;
            /// <summary>
            /// Receive entries carry disName, which VideoTxInfo lacks.
            /// </summary>
            public string disName;
            public int actBw;
            public int frameRate;
            public string resolution;
        }

        public class VideoTxInfo
        {
            public string codecType;
            public int actBw;
            public int frameRate;
            public string resolution;
        }

        public class AudioInfo
        {
            public string codecType;
            public string disName;
            public int actBw;
        }

        public class MediaInfo
        {
            public AudioInfo[] audioRxInfo;
            public AudioInfo[] audioTxInfo;
            public VideoRxInfo[] videoRxInfo;
            public VideoTxInfo[] videoTxInfo;
        }

        public class NetworkInfo
        {
            /// <summary>
            /// Receive and transmit each carry detected bandwidth, jitter and loss, next to one
            /// round-trip value.
            /// </summary>
            public int rtt;
            public int rxDetectBw;
            public int rxJitter;
            public int rxLost;
            public int txDetectBw;
            public int txJitter;
            public int txLost;
        }

        public MediaInfo people;
        public MediaInfo content;
        public NetworkInfo networkInfo;
    }

    public class ScreenCountCofig
    {
        /// <summary>
        /// Starts at one screen.
        /// </summary>
        public int screenNum = 1;
    }

    public class DBCallRecordInfo
    {
        public string id = "";
        public string userID = "";
        public string displayName = "";
        public string dialNumber = "";
        /// <summary>
        /// Strings start empty; type, date and category start at 0 and needPassword at false.
        /// </summary>
        public int type;
        public long date;
        public int category;
        public bool needPassword = false;
        public string portrailUrl = "";

    }

    public class DBLoginUserInfo
    {
        public string userID = "";
        public string password = "";
        /// <summary>
        /// New logins default to automatic login but not to storing the password; date starts at 0.
        /// </summary>
        public bool autoLogin = true;
        public bool storePassword = false;
        public long date = 0;
    }
}
