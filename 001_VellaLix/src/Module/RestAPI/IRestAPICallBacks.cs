/*
 * Receives the outcome of each RestAPI request. Most methods pair a reply with a RestAPIResults.
 * Where the reply is parsed from the response body, RestAPI passes a reply only together with
 * REST_API_SUCCESS. On any failure it passes null together with the error, and a success whose
 * body could not be read arrives as REST_API_UNKNOWN_ERROR.
 */
using System.Collections.Generic;

namespace VellaLix.Module.RestAPI
{
    /// <summary>
    /// Results of the REST calls RestAPI makes. Every method is called on a background thread.
    /// </summary>
    public interface IRestAPICallBacks
    {
        void onRestLoginResult(RestAPIResults result);
        void onRestLogoutResult(RestAPIResults result);
        /// <summary>
        /// RestAPI passes the id from the room login reply, or 0 when that login fails.
        /// </summary>
        void onRestNemoRoomLoginResult(long deviceId);
        /// <summary>
        /// RestAPI calls this only after a successful Login, not after anonymousLogin or sdkLogin.
        /// </summary>
        void onRestUserProfileChanged(UserProfile userProfile, bool isEnterprise, UserDevice userDevice);
        void onRestNemoNumberChanged(string number, RestAPIResults result);
        void onRestUserDeviceListChanged(List<UserDevice> devices, RestAPIResults result);
        void onRestCloudMeetingListChanged(List<CloudMeetingRoom> rooms, RestAPIResults result);
        void onRestCallUrlInfo(CallUrlInfoResponse urlInfo, RestAPIResults result);
        void onRestValidatePasswordResult(RestAPIResults result);
        void onRestEnterpriseContactsResult(EntContResponse enterpriseContacts, RestAPIResults result);
        void onRestRecordAuthResult(RecordAuthor recordAuthor, RestAPIResults result);
        void onRestChargeStorageResult(ChargeStorage chargeStorage, RestAPIResults result);
        void onRestLocalTimeError(RestAPIResults result);
        /// <summary>
        /// newPass is the password that was requested, passed whether or not the change succeeded.
        /// </summary>
        void onRestChangedPasswordResult(string newPass, RestAPIResults result);
        void onRestVerifyVerficationCodeResult(RestAPIResults result);
        void onRestGetVerficationCodeResult(RestAPIResults result);
        void onRestRegisterResult(RestAPIResults result);
        void onRestBindEmailResult(RestAPIResults result);
        void onRestCheckRegisterFormatResult(RestAPIResults result);
        void onRestUpgradeEvent(VersionResponse version, RestAPIResults result);
        /// <summary>
        /// Has no result argument: RestAPI calls it only when the config was read, and stores the
        /// config in its RestUris first.
        /// </summary>
        void onRestServerConfigChanged(ServerConfigResponse serverConfig);
        void onRestHtml5UrlChanged(Html5Urls h5Urls);
        /// <summary>
        /// RestAPI calls this only with a parsed reply whose config field is set; failures are only
        /// logged.
        /// </summary>
        void onRestDeviceConfigResponse(DeviceConfigs devConfig);
        void onRestCustomConfigResponse(CustomConfigs customCfg);
        void onRestSDKUserResponse(SDKUserResponse resp, RestAPIResults err);
        void onRestSDKConferenceResponse(SDKConferenceResponse resp, RestAPIResults err);
    }
}
