// The local settings store interface: the members NemoServiceImpl and RestAPI call.
using System.Collections.Generic;
using VellaLix.Service.Types;

namespace VellaLix.Module.DataCenter
{
    /// <summary>
    /// getLoginUserList, getLoginUser, getScheduleInfoList and getCallRecordInfoList answer on
    /// IDatabaseMgrCallbacks; the other reads return their value.
    /// </summary>
    public interface IDatabaseMgr
    {
        /// <summary>
        /// Returns its value directly, unlike the four list reads named in the interface summary.
        /// </summary>
        string getServerAddress();
        void updateServerAddress(string address, bool waitDone);

        DBNemoRoomConfig getNemoRoomConfig();
        void updateNemoRoomConfig(DBNemoRoomConfig config, bool waitDone);

        /// <summary>
        /// Takes no location, so it is not limited to one location the way delCameraPreSet is.
        /// </summary>
        void clearCameraPreset();
        /// <summary>
        /// An index of -1 deletes every preset of the location.
        /// </summary>
        void delCameraPreSet(string location, int index);
        void updateCameraPreset(string location, int index, DBCameraPresetInfo config);
        /// <summary>
        /// Keyed by location, then by preset index: the same pair that updateCameraPreset and
        /// delCameraPreSet take.
        /// </summary>
        Dictionary<string, Dictionary<int, DBCameraPresetInfo>> getCameraPresetDict();

        void clearCameraAutoSwitchConfig();
        void delCameraAutoSwitch(string location, int micChannel);
        void updateCameraAutoSwitch(string location, int micChannel, DBCameraAutoSwitchInfo info);
        /// <summary>
        /// Keyed by location, then by microphone channel: the same pair that updateCameraAutoSwitch
        /// and delCameraAutoSwitch take.
        /// </summary>
        Dictionary<string, Dictionary<int, DBCameraAutoSwitchInfo>> getCameraAutoSwitchDict();

        /// <summary>
        /// Returns nothing; the list arrives later through
        /// IDatabaseMgrCallbacks.onDBGetLoginUserListResult.
        /// </summary>
        void getLoginUserList();
        void updateLoginUser(DBLoginUserInfo userInfo);
        void deleteLoginUser(string userID);
        void clearAllLoginUser();
        /// <summary>
        /// The user arrives through onDBGetLoginUserResult, not as a return value.
        /// </summary>
        void getLoginUser(string userID);

        /// <summary>
        /// The schedules arrive later through onDBScheduleInfoListResult.
        /// </summary>
        void getScheduleInfoList(string yearWeek);
        void updateScheduleInfo(DBScheduleInfo info);
        void deleteScheduleInfo(string id);

        /// <summary>
        /// The user's records arrive later through onDBGetCallRecordInfoListResult.
        /// </summary>
        void getCallRecordInfoList(string userID);
        void updateCallRecordInfo(DBCallRecordInfo callInfo);
        void deleteCallRecordInfo(string recordID);
        void clearCallRecordInfoByUser(string userID);
        /// <summary>
        /// Takes no user id, so it is not limited to one user as clearCallRecordInfoByUser is.
        /// </summary>
        void clearAllCallRecordInfo();

        void updateAppSettingsInfo(DBAppSettingsInfo appSettingsInfo);
        DBAppSettingsInfo getAppSettingsInfo(string userID);

        void updateContactsVersion(EnterpriseContactVersion info);
        /// <summary>
        /// RestAPI.getEnterpriseContacts calls this with the signed-in user id as text and copies
        /// enterpriseId and vs of the result into its contacts request.
        /// </summary>
        EnterpriseContactVersion getContactsVersion(string userId);

        void updateEntConInfo(DBEnterpriseContactInfo info);
        void updateEntConInfo(List<DBEnterpriseContactInfo> contactList);
        List<DBEnterpriseContactInfo> getEntConInfo(string deviceType);
        Dictionary<string, List<DBEnterpriseContactInfo>> getEntConInfo(string[] deviceTypes);
        void clearAllEntConInfo();
        void deleteEntConInfo(string id);
        void deleteEntConInfo(List<string> ids);

        string getProxyInfo();
        void updateProxyInfo(string proxyInfo, bool waitDone);

        List<string> getEntGroupConInfo(string groupId);
        void updateEntGroupConInfo(string groupId, List<string> userIds);
        void deleteEntGroupConInfo(string groupId, List<string> userIds);
        void clearAllEntGroupConInfo();

        void shutdown();
    }
}
