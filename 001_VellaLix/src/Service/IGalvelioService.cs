/*
 * Declares one contract for call control, content sharing, media file playback, screen capture,
 * REST requests, local database storage, camera and audio devices, and external media input, with
 * most call operations addressed by an int call index. Most members return void. Those that return
 * a value hand back provisions, statistics, configuration objects, dictionaries, arrays or WPF
 * elements directly. Camera range and value queries return a bool and fill caller-supplied ref
 * parameters. Default arguments declared here are bound into each calling site at compile time, so
 * a changed default reaches callers only when they are recompiled.
 */
using System.Collections.Generic;
using WinRTCSDK;
using VellaLix.Service.Types;
using VellaLix.Module.RestAPI;
using System.Drawing;
using System.Windows;

namespace VellaLix.Service
{
    /// <summary>
    /// Members use System.Windows.FrameworkElement and System.Drawing.Rectangle, so any
    /// implementation and caller must reference both the WPF and System.Drawing assemblies.
    /// </summary>
    public interface IGalvelioService
    {
        /// <summary>
        /// stopSendContent below takes only the call index and client id, so the int content type
        /// given here is not repeated when stopping.
        /// </summary>
        void startSendContent(int callIndex,int clientId,int contentType);
        void stopSendContent(int callIndex, int clientId);
        void orientationChanged(int orientation);
        /// <summary>
        /// The call mode is the CallModeManaged enum here and in changeCallMode, whereas answerCall
        /// takes it as an int; hideId and associatedEntity may be omitted by callers.
        /// </summary>
        void makeCall(string url, CallModeManaged callMode, string append, string liveId,string hideId ="",string associatedEntity="");
        /// <summary>
        /// rate and peerType are plain ints as well, so nothing in the signature limits them to
        /// valid values; associatedEntity may be omitted as in makeCall.
        /// </summary>
        void answerCall(int callIndex, string uri, int rate, int peerType, int callMode, bool isReplace, string associatedEntity = "");
        /// <summary>
        /// The callee list and uriNumber are passed separately, and nothing in the signature ties
        /// uriNumber to the list's Count, so callers must keep the two consistent; cancelAddCallee
        /// uses the same pair.
        /// </summary>
        void addOtherCallee(int callIndex, List<string> calleeUri,int uriNumber);
        void cancelAddCallee(int callIndex, List<string> calleeUri, int uriNumber);
        /// <summary>
        /// Takes only a reason and no call index, unlike hangup below, which names the call to end.
        /// </summary>
        void dropCall(string reason);
        void hangup(int callIndex, string reason);
        void changeCallMode(int callIndex, CallModeManaged callMode);
        void setForcedFocus(int callIndex, bool isFocus);
        void requestStartRecording(int callIndex, string remoteUri, bool isLocal);
        void requestStopRecording(int callIndex, string remoteUri);

        void setDeviceConfig(DeviceConfigs deviceConfigs);
        void setDisplayName(string name);
        void enableFecc(bool enabled);
        /// <summary>
        /// Addresses a participant id rather than a call index; enableFecc above is a separate
        /// on/off switch that takes no participant.
        /// </summary>
        void farEndHardwareControl(int participantId, FECCCommandMananged command, int angle);
        /// <summary>
        /// Only this member takes a file name; the start, pause, stop, seek, volume and release
        /// members below take none, so none of them carry a file identity of their own.
        /// </summary>
        void mediaFilePrepare(string fileName, float volume);
        void mediaFileStart();
        void mediaFilePause();
        void mediaFileStop();
        void mediaFileSeek(long postion);
        void mediaFileAdjustVolume(float volume);
        void mediaFileRelease();
        void setMediaFileShareOnlyMode();
        MediaFileInfoManaged getMediaFileType(string fileName);

        //双流控制
        void dualStreamStart(int callIndex, DualStreamModeManaged mode, DualStreamTypeManaged type);
        /// <summary>
        /// Takes the same mode and type pair as dualStreamStart, so a stop repeats the mode and
        /// type given at start.
        /// </summary>
        void dualStreamStop(int callIndex, DualStreamModeManaged mode, DualStreamTypeManaged type);
        void setDualStreamSupport(bool dualStreamSupport);

        void dialDtmf(int callIndex, string peerUri, string content);
        void setMicArrayProcess(MicArrayProcessManaged processingMode,int param);
        //通知SDK收到带外通知
        void notifyCallMsgReceived(string sigMsg);
        void notifyNetworkChanged(string ipAddr, NetworkTypeManaged networkType, string netKey);
        void startWhiteboard(int callIndex, string data);
        void stopWhiteboard(int callIndex);
        /// <summary>
        /// mainMicChannle defaults to -1 when callers omit it.
        /// </summary>
        void EnableBestMicSelect(MicArrayProcessManaged mode, int mainMicChannle = -1);
        void reportVersionInfo(RegisterVersionInfo info);
        void saveDump();
        /// <summary>
        /// Takes a RTCSDKStatisticsManaged argument and returns void, while getStatisticsInfo below
        /// returns a StatisticsInfo directly.
        /// </summary>
        void getStatistics(RTCSDKStatisticsManaged sta);
        StatisticsInfo getStatisticsInfo();
        void startScreenCapture();
        void stopScreenCapture();
        /// <summary>
        /// Returns an array of monitor descriptions, while selectMonitorToShare picks one by name
        /// string rather than by array position.
        /// </summary>
        MonitorInfoManaged[] getMonitorList();
        void selectMonitorToShare(string monitorName);
        string getAllScreenInfo();
        string getAllScreenDeviceInfo();

        //REST操作
        void restAnonymousLogin(string displayName);
        void restAnonymousCallInfo(string shareCode);
        void restAnonymousLogout();
        void restLogin(string user, string password);
        //通过SN和model进行登陆
        void restGalvelioRoomlogin(string sn, string model);
        void restGalvelioRoomlogout(string sn);
        void restLogout(string user);
        void restGetCallUrlInfo(string number);
        void restValidateCalleePassword(string number, string password);
        void restUploadLog(string comments);
        void restUploadAudioDiagnosis(string path);
        void restGetEnterpriseContacts();
        void restCheckRecordAuth(string conferenceNo);
        void restCheckChargeStorage(string recordingUrl);
        void restSetDisplayName(string name);
        void restHandsup(string conferenceNo);
        void restHandsdown(string conferenceNo);
        void restEndSpeaking(string conferenceNo);
        void restModifyPassword(string password, string newPassword, string phone, string verficationCode);
        void restVerifyVerficationCode(string cellPhone, string vertificationCode);
        void restVerficationCode(string cellphone, bool isRegister);
        void restRegisterAccountCode(string cellphone, string displayName, string password, string email, string vertificationCode);
        void restBindEmail(string email);
        void restCheckRegisterFormat(int type, string validateStr);
        void restModifyCloudMeeting(CloudMeetingRoom meeting);
        void restCheckWssTime();
        void restGetLatestVersion(string platform);
        void restGetCustomConfig();

        //appsdk
        void restSDKLogin(string extId, string username, string password);
        void restSDKGetCallUrlInfo(string number);
        void restSDKLogout();
        void restSDKGetUser(string extId, string displayName, string extUserId);
        void restSDKGetConference(string extId, SDKConferenceRequest request);


        //nemoroom
        Provision restGetProvision();
        /// <summary>
        /// Takes configuration as a JSON string, unlike setDeviceConfig, which takes a typed
        /// DeviceConfigs object.
        /// </summary>
        void restSetDeviceConfig(string configJson);
        void StartPlayRing(string wavfile, int loopTimes);
        void StopPlayRing();

        //云会议相关操作事件
        void setServerAddress(string address);
        void setCustomerKey(string customerKey);

        //sqlite数据库接口
        string dbGetServerAddress();

        void dbUpdateServerAddress(string address);

        DBNemoRoomConfig dbGetGalvelioRoomConfig();
        void dbUpdateGalvelioRoomConfig(DBNemoRoomConfig config,bool waitDone = false);

        void dbClearCameraPreset();
        /// <summary>
        /// index defaults to -1 when omitted, so a call that passes only a location is legal.
        /// </summary>
        void dbDelCameraPreSet(string location, int index = -1);
        void dbUpdateCameraPreset(string location, int index, DBCameraPresetInfo config);
        /// <summary>
        /// The outer key is a location string and the inner key an int index, matching the location
        /// and index pair taken by dbUpdateCameraPreset and dbDelCameraPreSet.
        /// </summary>
        Dictionary<string, Dictionary<int, DBCameraPresetInfo>> dbGetCameraPresetDict();

        void dbClearCameraAutoSwitchConfig();
        void dbDelCameraAutoSwitch(string location, int micChannel);
        void dbUpdateCameraAutoSwitch(string location, int micChannel, DBCameraAutoSwitchInfo info);
        /// <summary>
        /// Keyed by location and then by mic channel, the same pair that dbUpdateCameraAutoSwitch
        /// and dbDelCameraAutoSwitch take.
        /// </summary>
        Dictionary<string, Dictionary<int, DBCameraAutoSwitchInfo>> dbGetCameraAutoSwitchDict();

        //获取登录用户列表
        void dbGetLoginUserList();
        //更新登录用户信息
        void dbUpdateLoginUser(DBLoginUserInfo userInfo);
        //删除登录用户
        void dbDeleteLoginUser(string userID);
        //清除登录用户信息
        void dbClearAllLoginUser();
        //获取指定登录用户的UerInfo
        void dbGetLoginUser(string userID);

        //获取我的会议日程列表
        void dbGetScheduleInfoList(string yearWeek);
        //更新日程会议信息
        void dbUpdateScheduleInfo(DBScheduleInfo info);
        //删除会议日程信息
        void dbDeleteScheduleInfo(string id);

        //获取本次通话资料
        void dbGetCallRecordInfoList(string userID);
        //更新通话记录
        void dbUpdateCallRecordInfo(DBCallRecordInfo callInfo);
        //删除通话记录
        void dbDeleteCallRecordInfo(string recordID);
        //清除通话记录
        void dbClearCallRecordInfoByUser(string userID);
        //清除通话记录
        void dbClearAllCallRecordInfo();

        //设置应用设置
        void dbUpdateAppSettings(DBAppSettingsInfo appSettingsInfo);

        //更新内置联系人信息
        void dbUpdateContactsVersion(EnterpriseContactVersion info);

        //获取应用设置
        DBAppSettingsInfo dbGetAppSettings(string userID);

        void dbUpdateEntContactInfo(DBEnterpriseContactInfo info);

        void dbUpdateEntContactInfoWitchList(List<DBEnterpriseContactInfo> contactList);
        //获取通讯薄信息
        List<DBEnterpriseContactInfo> dbGetEntContactInfo(string deviceType);

        /// <summary>
        /// Takes several device types at once and returns a dictionary of contact lists, where
        /// dbGetEntContactInfo takes one type and returns one list.
        /// </summary>
        Dictionary<string, List<DBEnterpriseContactInfo>> dbGetEntContactInfoWithTypes(string[] deviceTypes);
        //清除联系人
        void dbDeleteEntContactInfo(string Id);
        //清除联系人By ID List
        void dbDeleteEntContactInfoWithIds(List<string> Ids);
        //清除联系人表
        void dbClearEntContactInfo();

        /// <summary>
        /// Proxy info is passed in and read back as one string, unlike the separate host and port
        /// pairs given to setWebProxy and setMediaProxy.
        /// </summary>
        string dbGetProxyInfo();
        void dbUpdateProxyInfo(string proxyInfo);

        //获取联系人组成员
        List<string> dbGetEntGroupConInfo(string groupId);
        //更新联系人组成员
        void dbUpdateEntGroupConInfo(string groupId, List<string> userIds);
        //清除联系人组成员
        void dbDeleteEntGroupConInfo(string groupId, List<string> userIds);
        //清除联系人组表
        void dbClearAllEntGroupConInfo();

        //视频显示控件
        System.Windows.FrameworkElement getVideoElement(string videoSourceId);

        /// <summary>
        /// Video elements are fetched by source id string, by capture ordinal for cameras, or with
        /// no argument for the media file.
        /// </summary>
        System.Windows.FrameworkElement getVideoElement4Camera(VideoCaptureOrdinalManaged ordinal);
        System.Windows.FrameworkElement getVideoElement4MediaFile();

        //摄像头的控制接口
        bool cameraControl_GetRange(VideoCaptureOrdinalManaged ordinal, CameraControlProperty camCtrlProperty, ref int minVal, ref int maxVal, ref int step, ref int defaultVal, ref bool supportAuto);
        /// <summary>
        /// Returns a bool and writes the current value and auto flag into the caller's ref
        /// variables, which must be definitely assigned before the call because they are ref rather
        /// than out.
        /// </summary>
        bool cameraControl_GetValue(VideoCaptureOrdinalManaged ordinal, CameraControlProperty camCtrlProperty, ref int val, ref bool isAuto);
        bool cameraControl_SetValue(VideoCaptureOrdinalManaged ordinal, CameraControlProperty camCtrlProperty, int val, bool isAuto);
        /// <summary>
        /// Follows the same range, get and set pattern as the cameraControl members, keyed by
        /// VideoProcAmpProperty instead of CameraControlProperty.
        /// </summary>
        bool cameraVideoProcAmp_GetRange(VideoCaptureOrdinalManaged ordinal, VideoProcAmpProperty procAmpProperty, ref int minVal, ref int maxVal, ref int step, ref int defaultVal, ref bool supportAuto);
        bool cameraVideoProcAmp_GetValue(VideoCaptureOrdinalManaged ordinal, VideoProcAmpProperty procAmpProperty, ref int val, ref bool isAuto);
        bool cameraVideoProcAmp_SetValue(VideoCaptureOrdinalManaged ordinal, VideoProcAmpProperty procAmpProperty, int val, bool isAuto);
       
        void EnableMicStatusEstimate(bool enable);
        void setLayoutForceTarget(uint partId);

        void requestRoster(int startIndex,int length);

        /// <summary>
        /// needRoster is passed alongside the enable flag; customLayout separately takes the layout
        /// description itself.
        /// </summary>
        void toggleCustomLayout(bool enabled, bool needRoster);

        void customLayout(CustomLayoutInfoManaged layoutInfo);

        void shutdown();

        void SetVideoMute(bool bMute);
        void StartCamera(VideoCaptureOrdinalManaged ordinal);
        void StopCamera(VideoCaptureOrdinalManaged ordinal);
        void SetLocalPreviewFlipping(VideoCaptureOrdinalManaged ordinal,bool flipping);
        void SelectVideoInput(VideoStreamTypeManaged streamType, VideoCaptureOrdinalManaged videoInput);
        /// <summary>
        /// The endpoint volume is a float scaler, while GetSpeakerVolume and SetSpeakerVolume use
        /// an int volume.
        /// </summary>
        float GetSpeakerEndpointVolumeScaler();
        void SetSpeakerEndpointVolumeScaler(float level);

        void SetSpeakerVolume(int volume);
        void SetSpeakerMute(bool bMute);
        void SetMicMute(bool bMute);
        int GetSpeakerVolume();
        void setSeleteScreenRect(System.Drawing.Rectangle rect);

        MediaDevInfoManaged[] GetMediaDevList(MediaDevTypeManaged t);
        void ChooseMediaDev(ChooseDevParamManaged chooseDevParams);

        void setWebProxy(string host,int port);
        void setMediaProxy(string host,int port);

        void setAppVideoParam(AppVideoParam param);

        //开启退出白板模式操作
        void startDrawing(string color, int width,List<System.Windows.Point> pointList);
        //连续画图,可以拖动影响，产生新的点坐标，用以图形绘制
        void continueDrawing(List<System.Windows.Point> pointList, bool isComplete);
        //清除白板
        void clearWhiteboard();

        //与接入服务建立连接。在自动登录模式下。
        void accessServerConnect();
        //断开连接
        void accessServerDisconnect();

        /// <summary>
        /// Takes no parameters, so whichever log server it applies is not supplied through this
        /// call.
        /// </summary>
        void logMgrUpdateLogServer();

		/// <summary>
        /// 配置是否接受外部数据，这些设置要在进入call之前设置，进入call以后设置无效
        /// </summary>
        /// <param name="externalPeopleVideo">本地流标清人流视频是否为外部数据摄入</param> 
        /// <param name="externalPeopleAudio">本地流标清人流音频是否为外部数据摄入</param> 
        /// <param name="externalContentVideo">本地流标清双流视频是否为外部数据摄入</param> 
        /// <param name="externalContentAudio">本地流标清双流音频是否为外部数据摄入</param> 
        void EnabelExternalMediaInput(bool externalPeopleVideo, bool externalPeopleAudio, bool externalContentVideo, bool externalContentAudio);
		
        /// <summary>
        /// 提供外部视频数据输入
        /// </summary>
        /// <param name="videoData">external video data</param> 
        /// <returns>success or not</returns>
        bool InputExternalVideoData(ExternalVideoData videoData);
		
        /// <summary>
        /// 提供外部音频数据输入
        /// </summary>
        /// <param name="audioData">external audio data</param> 
        /// <returns>success or not</returns>
        bool InputExternalAudioData(ExternalAudioData audioData);
    }
}
