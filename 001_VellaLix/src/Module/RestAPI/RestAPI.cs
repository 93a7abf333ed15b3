/*
 * Each public request becomes an HTTP get, post or put through the three private senders. These
 * give HttpConnector a 30-second timeout and turn every response, or its absence, into a
 * RestAPIResults through toResult before the handler lambda runs. Handlers parse the body only on
 * success, then report on IRestAPICallBacks, with failure turning an unreadable success into an
 * error. The login methods write the returned key and ids into mUris and the media limits into
 * mProvision, and only then start their follow-up fetches. Logout and sdkLogout undo the key and
 * ids through clearLogin.
 */
using System;
using System.Collections.Generic;
using System.Text;
using log4net;
using WinRTCSDK;
using VellaLix.Module.DataCenter;
using VellaLix.Service.Types;
using VellaLix.Utils.Common;
using VellaLix.Utils.http;

namespace VellaLix.Module.RestAPI
{
    /// <summary>
    /// The client of the meeting cloud's REST API. Every address comes from the RestUris it owns;
    /// what a login returns (security key, user and device ids, server config) is stored back in
    /// it for the calls after. Each call runs asynchronously and reports on IRestAPICallBacks from
    /// a pool thread. It also keeps the Provision that NemoServiceImpl.updateConfig hands to the
    /// engine.
    /// </summary>
    public class RestAPI
    {
        private static ILog log = LogManager.GetLogger(typeof(RestAPI).Name);
        /// <summary>
        /// Passed to HttpConnector by get, post and put, so every request shares this limit.
        /// </summary>
        private const int TIMEOUT_SECONDS = 30;
        /// <summary>
        /// A local clock further off the server's than this makes checkWssTime report an error.
        /// </summary>
        private const long MAX_CLOCK_SKEW_MS = 10 * 60 * 1000;

        /// <summary>
        /// The server's errorCode values and what they mean to the client. Codes not listed are
        /// REST_API_UNKNOWN_ERROR.
        /// </summary>
        private static readonly Dictionary<int, RestAPIResults> ERROR_CODES = new Dictionary<int, RestAPIResults>
        {
            { 2001, RestAPIResults.REST_API_ERROR_LOGIN_NAME_PASSWORD_WRONG },
            { 2002, RestAPIResults.REST_API_ERROR_LOGIN_USER_NO_EXIST },
            { 2009, RestAPIResults.REST_API_USER_NOT_ACTIVE },
            { 2018, RestAPIResults.REST_API_PERMISSIONDENIED },
            { 2031, RestAPIResults.REST_API_ERROR_CONTROL_PARA },
            { 4103, RestAPIResults.REST_API_OPERATE_FREQUENTLY },
            { 4104, RestAPIResults.REST_API_LOCAL_ATTEMPTS },
            { 2101, RestAPIResults.REST_API_VERIFICATION_CODE_ERROR_TELEPHONE_NUMBER_NULL },
            { 2102, RestAPIResults.REST_API_VERIFICATION_CODE_ERROR_ALREADY_EXISTED },
            { 2103, RestAPIResults.REST_API_VERIFICATION_CODE_ERROR_AREA_CODE_NULL },
            { 2104, RestAPIResults.REST_API_VERIFICATION_CODE_ERROR_NOT_REGISTERED },
            { 2105, RestAPIResults.REST_API_VERIFICATION_CODE_ERROR_REACH_MAX_TIMES },
            { 2106, RestAPIResults.REST_API_VERIFICATION_CODE_ERROR_SEND_FAILED },
            { 2110, RestAPIResults.REST_API_VERIFICATION_EMAIL_EXIST },
        };

        private IRestAPICallBacks mCallbacks;
        private IDatabaseMgr mDbMgr;
        /// <summary>
        /// Written by keepLogin, NemoRoomlogin and fetchServerConfig, and reset by clearLogin;
        /// fetchDeviceConfig, SetDeviceConfig and getCustomConfig also read its deviceId when they
        /// build their address.
        /// </summary>
        private RestUris mUris;
        private WinDeviceType mDeviceType;
        /// <summary>
        /// Filled field by field by the set methods and by keepLogin; getProvisionConfigJson
        /// serializes whatever it holds at that moment.
        /// </summary>
        private Provision mProvision = new Provision();
        /// <summary>
        /// NemoRoomlogin replaces it with the room's serial number. newLoginRequest,
        /// changePassword, getVerficationCode and getLatestVersion all send it.
        /// </summary>
        private string mDeviceSn = Environment.MachineName;
        /// <summary>
        /// Set by Login and sdkLogin. changePassword falls back to it when no phone is given, and
        /// anonymousLogout passes it to Logout.
        /// </summary>
        private string mAccount = string.Empty;
        /// <summary>
        /// These three are copied from the last user, anonymous or SDK login reply by keepLogin;
        /// only Login reports them through onRestUserProfileChanged.
        /// </summary>
        private UserProfile mUserProfile;
        private UserDevice mUserDevice;
        private bool mUserInEnterprise;

        /// <summary>
        /// deviceType is kept for newLoginRequest and also handed to the RestUris built here.
        /// </summary>
        public RestAPI(IRestAPICallBacks callbacks, IDatabaseMgr dbMgr, WinDeviceType deviceType)
        {
            mCallbacks = callbacks;
            mDbMgr = dbMgr;
            mDeviceType = deviceType;
            mUris = new RestUris(deviceType);
        }

        #region local settings

        /// <summary>
        /// Affects requests built after this call; a request already sent keeps the Uri it was
        /// given.
        /// </summary>
        public void setServerAddress(string address)
        {
            mUris.SetServerAddress(address);
        }

        public void setCustomerKey(string customerKey)
        {
            mUris.SetCustomerKey(customerKey);
        }

        public Uri getPushServerUri()
        {
            return mUris.getPushServerUri();
        }

        public string getLogServer()
        {
            return mUris.getDebuglogServer();
        }

        public Uri getLogUploadServerUri()
        {
            return mUris.getDebugLogUpload();
        }

        public Uri getContentSourceQueryUri()
        {
            return mUris.getContentSourceQueryUri();
        }

        public Uri getContentSourceQuerySizeUri()
        {
            return mUris.getContentSourceQuerySizeUri();
        }

        /// <summary>
        /// Overwrites the media fields of the Provision. keepLogin overwrites the same frame rates
        /// and resolutions, though not txEncoderGroups, on every later login, so whichever runs
        /// last wins.
        /// </summary>
        public void setProvisionMediaConfig(int rxFps, int txFps, string rxRes, string txRes, List<string> txEncoderGroups)
        {
            mProvision.rxFrameRate = rxFps;
            mProvision.txFrameRate = txFps;
            mProvision.rxResolution = rxRes;
            mProvision.txResolution = txRes;
            mProvision.txEncoderGroups = txEncoderGroups;
        }

        public void setProvisionRemoteSDKConfig(string remoteSDKConfig)
        {
            mProvision.RemoteSDKConfig = remoteSDKConfig;
        }

        /// <summary>
        /// Changes only the Provision copy of the name; keepLogin overwrites it on login, and
        /// SetDisplayName changes the server's name instead.
        /// </summary>
        public void setDisplayName(string name)
        {
            mProvision.displayName = name;
        }

        public void setFeccOri(int feccOri)
        {
            mProvision.feccOri = feccOri;
        }

        public void setMediaProxy(string host, int port)
        {
            mProvision.mediaProxyHost = host;
            mProvision.mediaProxyPort = port;
        }

        public void setAppVideoParam(AppVideoParam param)
        {
            mProvision.appVideoParam = param;
        }

        public string getProvisionConfigJson()
        {
            return JsonUtil.toJson(mProvision);
        }

        public Provision getProvision()
        {
            return mProvision;
        }

        #endregion

        #region login

        /// <summary>
        /// mAccount is set before the request is sent, so it holds this user even when the login
        /// fails.
        /// </summary>
        public void Login(string user, string password)
        {
            mAccount = user;
            LoginRequest request = newLoginRequest();
            request.account = user;
            request.password = password;
            post(mUris.getLogin(), request, (response, result) =>
            {
                // The body is parsed only on success; if parsing yields null, failure still turns
                // the success into REST_API_UNKNOWN_ERROR, so the login callback never reports
                // success without a reply.
                LoginResponse login = result == RestAPIResults.REST_API_SUCCESS ? JsonUtil.toObject<LoginResponse>(response.Body) : null;
                if (login == null)
                {
                    mCallbacks.onRestLoginResult(failure(result));
                    return;
                }
                // keepLogin runs before the callbacks, so receivers already see the new ids and
                // Provision.
                keepLogin(login);
                mCallbacks.onRestUserProfileChanged(mUserProfile, mUserInEnterprise, mUserDevice);
                mCallbacks.onRestLoginResult(result);
                // What the main window waits for after a login.
                fetchServerConfig();
                // Each fetch is asynchronous, so these five may report in any order.
                fetchDevicesList();
                fetchCloudMeetingRooms();
                fetchNemoNumber();
                fetchDeviceConfig();
            });
        }

        /// <summary>
        /// sn replaces mDeviceSn before newLoginRequest reads it, so the request carries the room's
        /// serial number. No account or password is sent.
        /// </summary>
        public void NemoRoomlogin(string sn, string model)
        {
            mDeviceSn = sn;
            LoginRequest request = newLoginRequest();
            request.model = model;
            post(mUris.getLogin(), request, (response, result) =>
            {
                LoginEPResponse login = result == RestAPIResults.REST_API_SUCCESS ? JsonUtil.toObject<LoginEPResponse>(response.Body) : null;
                if (login == null)
                {
                    log.Warn("room login failed: " + result);
                    // Failure is reported as device id 0.
                    mCallbacks.onRestNemoRoomLoginResult(0);
                    return;
                }
                // A room device is its own user: the device id also fills the user slot of the
                // addresses (logout, hands up "di").
                mUris.mSecureKey = login.securityKey;
                mUris.deviceId = login.id;
                mUris.userid = login.id;
                // Unlike keepLogin, this path leaves the Provision, the profile fields and
                // mAccount untouched.
                mCallbacks.onRestNemoRoomLoginResult(login.id);
                fetchServerConfig();
                fetchNemoNumber();
                fetchDeviceConfig();
            });
        }

        /// <summary>
        /// deviceDisplayName replaces the machine name that newLoginRequest put there; no account
        /// or password is sent.
        /// </summary>
        public void anonymousLogin(string displayName)
        {
            LoginRequest request = newLoginRequest();
            request.deviceDisplayName = displayName;
            post(mUris.getAnonymousLoginUrl(), request, (response, result) =>
            {
                LoginResponse login = result == RestAPIResults.REST_API_SUCCESS ? JsonUtil.toObject<LoginResponse>(response.Body) : null;
                if (login == null)
                {
                    mCallbacks.onRestLoginResult(failure(result));
                    return;
                }
                // The guest's ids are stored as in a user login, but no profile callback follows.
                keepLogin(login);
                mCallbacks.onRestLoginResult(result);
                // The guest's call waits for the push connection, which needs the server config.
                fetchServerConfig();
            });
        }

        /// <summary>
        /// Works like Login against the SDK login address for extId, but after success it fetches
        /// only the server config.
        /// </summary>
        public void sdkLogin(string extId, string user, string password)
        {
            mAccount = user;
            LoginRequest request = newLoginRequest();
            request.account = user;
            request.password = password;
            post(mUris.getSDKLogin(extId), request, (response, result) =>
            {
                LoginResponse login = result == RestAPIResults.REST_API_SUCCESS ? JsonUtil.toObject<LoginResponse>(response.Body) : null;
                if (login == null)
                {
                    mCallbacks.onRestLoginResult(failure(result));
                    return;
                }
                keepLogin(login);
                mCallbacks.onRestLoginResult(result);
                fetchServerConfig();
            });
        }

        public void Logout(string user)
        {
            post(mUris.getLogout(), null, (response, result) =>
            {
                // clearLogin runs whatever the result, so even a failed or unreachable logout
                // forgets the key and ids locally.
                clearLogin();
                mCallbacks.onRestLogoutResult(result);
            });
        }

        public void anonymousLogout()
        {
            Logout(mAccount);
        }

        public void sdkLogout()
        {
            post(mUris.getSDKLogout(), null, (response, result) =>
            {
                // As in Logout, the local login state is cleared even when the request fails.
                clearLogin();
                mCallbacks.onRestLogoutResult(result);
            });
        }

        /// <summary>
        /// Each caller then sets what its login needs: Login and sdkLogin add account and password,
        /// NemoRoomlogin the model, and anonymousLogin the display name.
        /// </summary>
        private LoginRequest newLoginRequest()
        {
            LoginRequest request = new LoginRequest();
            request.deviceSn = mDeviceSn;
            request.deviceDisplayName = Environment.MachineName;
            request.deviceType = mDeviceType == WinDeviceType.BRUCE ? 7 : 5;
            // NemoRoomlogin overwrites this with its model argument.
            request.model = "PC";
            return request;
        }

        /// <summary>
        /// Reads userProfile.id and userDevice.id from the reply. The ids go into mUris, whose
        /// deviceId later addresses fetchDeviceConfig and getCustomConfig.
        /// </summary>
        private void keepLogin(LoginResponse login)
        {
            mUserProfile = login.userProfile;
            mUserDevice = login.userDevice;
            mUserInEnterprise = login.userInEnterprise;
            mUris.mSecureKey = login.securityKey;
            mUris.userid = login.userProfile.id;
            mUris.deviceId = login.userDevice.id;
            // The login reply carries the media limits and the name the engine announces.
            mProvision.displayName = login.userDevice.displayName;
            mProvision.txResolution = login.resolution;
            mProvision.txFrameRate = login.frameRate;
            mProvision.rxResolution = login.rxResolution;
            mProvision.rxFrameRate = login.rxFrameRate;
        }

        /// <summary>
        /// Resets only the key and ids. The profile, device, Provision, mAccount and stored server
        /// config stay as they were.
        /// </summary>
        private void clearLogin()
        {
            mUris.mSecureKey = "";
            mUris.userid = 0;
            mUris.deviceId = 0;
        }

        #endregion

        #region what a login fetches

        /// <summary>
        /// A failure is only logged; no callback tells the receiver.
        /// </summary>
        private void fetchServerConfig()
        {
            get(mUris.getConfig(), (response, result) =>
            {
                ServerConfigResponse config = result == RestAPIResults.REST_API_SUCCESS ? JsonUtil.toObject<ServerConfigResponse>(response.Body) : null;
                if (config == null)
                {
                    log.Warn("getServerConfig failed: " + result);
                    return;
                }
                // Set before the callbacks: the UI reconnects the push channel from it at once.
                mUris.mServerCofig = config;
                mCallbacks.onRestServerConfigChanged(config);
                // The page addresses are built only after mServerCofig has been stored.
                mCallbacks.onRestHtml5UrlChanged(buildHtml5Urls());
            });
        }

        private Html5Urls buildHtml5Urls()
        {
            Html5Urls urls = new Html5Urls();
            urls.meetingControlUrl = mUris.getMeetingControlUrl();
            urls.shareCenterUrl = mUris.getShareCenterUrl();
            urls.liveListUrl = mUris.getNemoLiveListUrl();
            urls.liveInfoUrl = mUris.getNemoLiveInfoUrl();
            urls.liveHostUrl = mUris.getHostLiveUrl();
            urls.pcScheduledMeetingUrl = mUris.getScheduledMeetingUrl();
            urls.pcEditScheduledMeetingUrl = mUris.getEditScheduledMeetingUrl();
            urls.pcJoinMeetingUrl = mUris.getJoinMeetingUrl();
            urls.pcInviteMeetingUrl = mUris.getInviteMeetingUrl();
            urls.pcHostMeetingUrl = mUris.getHostMeetingUrl();
            urls.pcEditLiveUrl = mUris.getEditLiveUrl();
            urls.pcCalendarUrl = mUris.getMyCalendarUrl();
            urls.pcMeetingDetailUrl = mUris.getMeetingDetailUrl();
            return urls;
        }

        /// <summary>
        /// Reports both outcomes; on failure the list is null.
        /// </summary>
        private void fetchDevicesList()
        {
            get(mUris.getDevicesList(), (response, result) =>
            {
                List<UserDevice> devices = result == RestAPIResults.REST_API_SUCCESS ? JsonUtil.toObject<List<UserDevice>>(response.Body) : null;
                mCallbacks.onRestUserDeviceListChanged(devices, devices == null ? failure(result) : result);
            });
        }

        private void fetchCloudMeetingRooms()
        {
            get(mUris.getCloudMettingRoomsList(), (response, result) =>
            {
                List<CloudMeetingRoom> rooms = result == RestAPIResults.REST_API_SUCCESS ? JsonUtil.toObject<List<CloudMeetingRoom>>(response.Body) : null;
                mCallbacks.onRestCloudMeetingListChanged(rooms, rooms == null ? failure(result) : result);
            });
        }

        /// <summary>
        /// Reports the number, or null together with the error.
        /// </summary>
        private void fetchNemoNumber()
        {
            get(mUris.getNemoNumber(), (response, result) =>
            {
                string number = result == RestAPIResults.REST_API_SUCCESS ? JsonUtil.toObject<string>(response.Body) : null;
                mCallbacks.onRestNemoNumberChanged(number, number == null ? failure(result) : result);
            });
        }

        /// <summary>
        /// mUris.deviceId is read when the request is built, so after clearLogin the address
        /// carries 0.
        /// </summary>
        private void fetchDeviceConfig()
        {
            get(mUris.getDeviceConfigUri(mUris.deviceId), (response, result) =>
            {
                DeviceConfigs configs = result == RestAPIResults.REST_API_SUCCESS ? JsonUtil.toObject<DeviceConfigs>(response.Body) : null;
                // The receiver applies the config at once, so only a parsed one is reported.
                if (configs == null || configs.config == null)
                {
                    log.Warn("device config failed: " + result);
                    return;
                }
                mCallbacks.onRestDeviceConfigResponse(configs);
            });
        }

        #endregion

        #region before a call

        /// <summary>
        /// All three lookups go through reportCallUrlInfo, so the receiver cannot tell from the
        /// callback which one answered.
        /// </summary>
        public void getCallUrlInfo(string number)
        {
            reportCallUrlInfo(mUris.getCallUriInfo(number, ""));
        }

        public void sdkGetCallUrlInfo(string number)
        {
            reportCallUrlInfo(mUris.getSDKCallUriInfo(number, ""));
        }

        public void anonymousCallInfo(string shareCode)
        {
            reportCallUrlInfo(mUris.getAnonymousCallUriInfo(shareCode));
        }

        private void reportCallUrlInfo(Uri uri)
        {
            get(uri, (response, result) =>
            {
                CallUrlInfoResponse info = result == RestAPIResults.REST_API_SUCCESS ? JsonUtil.toObject<CallUrlInfoResponse>(response.Body) : null;
                mCallbacks.onRestCallUrlInfo(info, info == null ? failure(result) : result);
            });
        }

        /// <summary>
        /// The anonymous object is serialized by newRequest; only the result is reported and the
        /// reply body is not read.
        /// </summary>
        public void validateCalleePassword(string number, string password)
        {
            post(mUris.getValidatePwd(), new { meetingNumber = number, password = password }, (response, result) =>
            {
                mCallbacks.onRestValidatePasswordResult(result);
            });
        }

        #endregion

        #region account

        /// <summary>
        /// On success only the cached mUserDevice is renamed. The Provision's displayName stays as
        /// it is and no callback is made.
        /// </summary>
        public void SetDisplayName(string name)
        {
            DisplayName body = new DisplayName();
            body.displayName = name;
            put(mUris.getSetDisplayNameUrl(), body, (response, result) =>
            {
                if (result != RestAPIResults.REST_API_SUCCESS)
                {
                    log.Warn("set display name failed: " + result);
                    return;
                }
                mUserDevice.displayName = name;
            });
        }

        /// <summary>
        /// With a verification code the password of phone is reset; without one the signed-in
        /// account's password is changed from password to newPassword.
        /// </summary>
        public void changePassword(string password, string newPassword, string phone, string verificationCode)
        {
            PasswordProfile profile = new PasswordProfile();
            // A null or empty phone falls back to the account of the last Login or sdkLogin.
            profile.account = (phone != null && phone.Length > 0) ? phone : mAccount;
            profile.deviceSn = mDeviceSn;
            profile.verificationCode = verificationCode;
            profile.password = password;
            profile.newPassword = newPassword;
            put(mUris.getPasswordModifyUrl(), profile, (response, result) =>
            {
                mCallbacks.onRestChangedPasswordResult(newPassword, result);
            });
        }

        /// <summary>
        /// isRegister only selects the address through getVerificationCodeUrl; the body is the
        /// same.
        /// </summary>
        public void getVerficationCode(string phone, bool isRegister)
        {
            VerificationCodeProfile profile = new VerificationCodeProfile();
            profile.phone = phone;
            profile.deviceSn = mDeviceSn;
            post(mUris.getVerificationCodeUrl(isRegister), profile, (response, result) =>
            {
                mCallbacks.onRestGetVerficationCodeResult(result);
            });
        }

        public void vertifyVerficationCode(string phone, string verificationCode)
        {
            Uri uri = mUris.getVertifyVertificationCodeUrl(phone, verificationCode);
            // Without an address no request is made, and the callback then runs at once on the
            // caller's thread rather than on a pool thread.
            if (uri == null)
            {
                mCallbacks.onRestVerifyVerficationCodeResult(RestAPIResults.REST_API_VERIFICATION_CODE_ERROR_AREA_CODE_NULL);
                return;
            }
            get(uri, (response, result) =>
            {
                mCallbacks.onRestVerifyVerficationCodeResult(result);
            });
        }

        public void registerAccount(string phone, string displayName, string password, string email, string verificationCode)
        {
            RegisterProfile profile = new RegisterProfile();
            profile.user = new RegisterUserProfile();
            profile.user.cellPhone = phone;
            profile.user.displayName = displayName;
            profile.password = password;
            // The phone serves both as cell phone and as login identifier.
            profile.loginIdentifier = phone;
            profile.verificationCode = verificationCode;
            profile.email = email;
            post(mUris.getRegisterUrl(), profile, (response, result) =>
            {
                mCallbacks.onRestRegisterResult(result);
            });
        }

        public void bindEmail(string email)
        {
            BindEmailProfile profile = new BindEmailProfile();
            profile.mail = email;
            post(mUris.getBindEmailUrl(), profile, (response, result) =>
            {
                mCallbacks.onRestBindEmailResult(result);
            });
        }

        public void checkRegisterFormat(int type, string validateStr)
        {
            Uri uri = mUris.getCheckRegisterFormatUrl(type, validateStr);
            // As in vertifyVerficationCode, this failure is reported synchronously on the caller's
            // thread.
            if (uri == null)
            {
                mCallbacks.onRestCheckRegisterFormatResult(RestAPIResults.REST_API_ERROR_CONTROL_PARA);
                return;
            }
            get(uri, (response, result) =>
            {
                mCallbacks.onRestCheckRegisterFormatResult(result);
            });
        }

        #endregion

        #region data

        public void getEnterpriseContacts()
        {
            // The stored version's enterpriseId and vs travel with the request. Nothing here
            // writes the reply back to mDbMgr; it is only passed to the callback.
            EnterpriseContactVersion version = mDbMgr.getContactsVersion(mUris.userid.ToString());
            EntContRequest request = new EntContRequest();
            request.enterpriseId = version.enterpriseId;
            request.vs = version.vs;
            post(mUris.getEnterContactUrl(), request, (response, result) =>
            {
                EntContResponse contacts = result == RestAPIResults.REST_API_SUCCESS ? JsonUtil.toObject<EntContResponse>(response.Body) : null;
                mCallbacks.onRestEnterpriseContactsResult(contacts, contacts == null ? failure(result) : result);
            });
        }

        /// <summary>
        /// Stores the config on the server, then fetches it back so the receiver applies what the
        /// server keeps.
        /// </summary>
        public void SetDeviceConfig(string configJson)
        {
            // configJson is sent unchanged, because newRequest passes strings through as they are.
            put(mUris.getDeviceConfigUri(mUris.deviceId), configJson, (response, result) =>
            {
                if (result != RestAPIResults.REST_API_SUCCESS)
                {
                    log.Warn("set device config failed: " + result);
                    return;
                }
                fetchDeviceConfig();
            });
        }

        public void modifyCloudMeeting(CloudMeetingRoom meeting)
        {
            // On failure the list callback gets null with the error; on success the whole list is
            // fetched again and reported through fetchCloudMeetingRooms.
            put(mUris.getCloudMeetingModifyUrl(meeting.id), meeting, (response, result) =>
            {
                if (result != RestAPIResults.REST_API_SUCCESS)
                {
                    mCallbacks.onRestCloudMeetingListChanged(null, result);
                    return;
                }
                fetchCloudMeetingRooms();
            });
        }

        public void checkWssTime()
        {
            get(mUris.getCheckWssTimeUrl(), (response, result) =>
            {
                WssTimeResponse time = result == RestAPIResults.REST_API_SUCCESS ? JsonUtil.toObject<WssTimeResponse>(response.Body) : null;
                if (time == null)
                {
                    log.Warn("check wss time failed: " + result);
                    return;
                }
                // Example: local 1,000,000 ms and server 400,000 ms differ by 600,000 ms, exactly
                // MAX_CLOCK_SKEW_MS, which is not reported; a difference of 600,001 ms is. A
                // failed request is only logged.
                long local = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
                if (Math.Abs(local - time.time) > MAX_CLOCK_SKEW_MS)
                {
                    log.Warn("local time " + local + " is off the server's " + time.time);
                    mCallbacks.onRestLocalTimeError(result);
                }
            });
        }

        public void getLatestVersion(string platform)
        {
            get(mUris.getVersion(platform, mDeviceSn), (response, result) =>
            {
                VersionResponse version = result == RestAPIResults.REST_API_SUCCESS ? JsonUtil.toObject<VersionResponse>(response.Body) : null;
                mCallbacks.onRestUpgradeEvent(version, version == null ? failure(result) : result);
            });
        }

        /// <summary>
        /// Reports on failure too, with the defaults: the login window opens only from this
        /// callback.
        /// </summary>
        public void getCustomConfig()
        {
            get(mUris.getCustomConfigUri(mUris.deviceId), (response, result) =>
            {
                CustomConfigs configs = result == RestAPIResults.REST_API_SUCCESS ? JsonUtil.toObject<CustomConfigs>(response.Body) : null;
                if (configs == null)
                {
                    log.Warn("custom config failed: " + result);
                    configs = new CustomConfigs();
                }
                mCallbacks.onRestCustomConfigResponse(configs);
            });
        }

        public void sdkGetUser(string extId, string displayName, string extUserId)
        {
            get(mUris.getSDKUser(extId, displayName, extUserId), (response, result) =>
            {
                SDKUserResponse user = result == RestAPIResults.REST_API_SUCCESS ? JsonUtil.toObject<SDKUserResponse>(response.Body) : null;
                mCallbacks.onRestSDKUserResponse(user, user == null ? failure(result) : result);
            });
        }

        public void sdkGetConference(string extId, SDKConferenceRequest request)
        {
            // Reports the parsed conference, or null together with the error.
            post(mUris.getSDKConference(extId), request, (response, result) =>
            {
                SDKConferenceResponse conference = result == RestAPIResults.REST_API_SUCCESS ? JsonUtil.toObject<SDKConferenceResponse>(response.Body) : null;
                mCallbacks.onRestSDKConferenceResponse(conference, conference == null ? failure(result) : result);
            });
        }

        #endregion

        #region in a meeting

        public void handsUp(string conferenceNo)
        {
            // Only the result is logged; the caller gets no callback, as with handsDown,
            // endSpeaking and sendEventReport.
            post(mUris.getHandsUpUrl(conferenceNo), null, logResult("hands up"));
        }

        public void handsDown(string conferenceNo)
        {
            post(mUris.getHandsDownUrl(conferenceNo), null, logResult("hands down"));
        }

        public void endSpeaking(string conferenceNo)
        {
            post(mUris.getEndSpeakingUrl(conferenceNo), null, logResult("end speaking"));
        }

        public void checkRecordAuth(string conferenceNo)
        {
            get(mUris.getRecordAuthorUrl(conferenceNo), (response, result) =>
            {
                RecordAuthor author = result == RestAPIResults.REST_API_SUCCESS ? JsonUtil.toObject<RecordAuthor>(response.Body) : null;
                mCallbacks.onRestRecordAuthResult(author, author == null ? failure(result) : result);
            });
        }

        public void checkChargeStorage(string recordingUrl)
        {
            get(mUris.getChargeStorageUrl(Uri.EscapeDataString(recordingUrl)), (response, result) =>
            {
                ChargeStorage storage = result == RestAPIResults.REST_API_SUCCESS ? JsonUtil.toObject<ChargeStorage>(response.Body) : null;
                mCallbacks.onRestChargeStorageResult(storage, storage == null ? failure(result) : result);
            });
        }

        /// <summary>
        /// No address exists for call detail records, so they are only logged.
        /// </summary>
        public void sendCDRReport(CDREventInfoManaged info)
        {
            log.Info("CDR report: " + JsonUtil.toJson(info));
        }

        /// <summary>
        /// Sent to the log server; dropped before the server config is known.
        /// </summary>
        public void sendEventReport(EventReportInfoManaged info)
        {
            Uri uri = mUris.getEventReportUrl();
            if (uri == null)
            {
                return;
            }
            post(uri, info, logResult("event report"));
        }

        #endregion

        #region sending

        /// <summary>
        /// toResult runs before done, so each handler gets both the raw response and its mapped
        /// result. Handlers read response.Body only after REST_API_SUCCESS, which toResult never
        /// returns for a null response.
        /// </summary>
        private void get(Uri uri, Action<HttpResponse, RestAPIResults> done)
        {
            HttpConnector.getExecute(uri, response => done(response, toResult(response)), TIMEOUT_SECONDS);
        }

        /// <summary>
        /// body is sent as JSON; a string is taken as JSON already; null sends no body.
        /// </summary>
        private void post(Uri uri, object body, Action<HttpResponse, RestAPIResults> done)
        {
            HttpConnector.postExecute(newRequest(uri, body), response => done(response, toResult(response)), TIMEOUT_SECONDS);
        }

        private void put(Uri uri, object body, Action<HttpResponse, RestAPIResults> done)
        {
            // Builds the same request object as post; only putExecute differs.
            HttpConnector.putExecute(newRequest(uri, body), response => done(response, toResult(response)), TIMEOUT_SECONDS);
        }

        private static HttpPost newRequest(Uri uri, object body)
        {
            HttpPost request = new HttpPost(uri);
            if (body != null)
            {
                // A string is sent as it is, anything else through JsonUtil.toJson;
                // SetDeviceConfig's JSON text is therefore not serialized a second time into a
                // quoted string.
                string json = body as string ?? JsonUtil.toJson(body);
                // The body bytes are UTF-8. With a null body setData is never called, so no
                // payload is attached.
                request.setData(Encoding.UTF8.GetBytes(json));
            }
            return request;
        }

        private static Action<HttpResponse, RestAPIResults> logResult(string what)
        {
            // Handlers built here ignore the response and write only the label and result to the
            // log.
            return (response, result) => log.Info(what + ": " + result);
        }

        private static RestAPIResults toResult(HttpResponse response)
        {
            // The checks run in this order: no response, then success, then the server's
            // errorCode.
            if (response == null)
            {
                return RestAPIResults.REST_API_NETWORK_ERROR;
            }
            if (response.isSuccess())
            {
                return RestAPIResults.REST_API_SUCCESS;
            }
            RestErrorResponse error = JsonUtil.toObject<RestErrorResponse>(response.Body);
            RestAPIResults result;
            // Example: an error body with errorCode 2001 gives
            // REST_API_ERROR_LOGIN_NAME_PASSWORD_WRONG. An errorCode of 9999, or a body that
            // yields no RestErrorResponse, falls through to the warning and
            // REST_API_UNKNOWN_ERROR.
            if (error != null && ERROR_CODES.TryGetValue(error.errorCode, out result))
            {
                return result;
            }
            log.Warn("server answered " + response.Code + ": " + response.Body);
            return RestAPIResults.REST_API_UNKNOWN_ERROR;
        }

        /// <summary>
        /// A success whose body cannot be read is still a failure.
        /// </summary>
        private static RestAPIResults failure(RestAPIResults result)
        {
            // Example: REST_API_SUCCESS becomes REST_API_UNKNOWN_ERROR, while
            // REST_API_NETWORK_ERROR is passed on unchanged.
            return result == RestAPIResults.REST_API_SUCCESS ? RestAPIResults.REST_API_UNKNOWN_ERROR : result;
        }

        #endregion
    }
}
