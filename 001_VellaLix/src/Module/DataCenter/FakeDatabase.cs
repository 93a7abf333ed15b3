// The store used by the app SDK: it keeps nothing and gives empty or default answers.
using System.Collections.Generic;
using VellaLix.Service.Types;

namespace VellaLix.Module.DataCenter
{
    /// <summary>
    /// Every write is dropped and the list reads never answer.
    /// </summary>
    public class FakeDatabase : IDatabaseMgr
    {
        /// <summary>
        /// Returns an empty string, as DatabaseMgr does for a key never stored; the write beside it
        /// ignores waitDone because there is nothing to wait for.
        /// </summary>
        public string getServerAddress() { return string.Empty; }
        public void updateServerAddress(string address, bool waitDone) { }

        /// <summary>
        /// Returns a new default object on each call, so changes to one returned config are not
        /// seen by the next caller.
        /// </summary>
        public DBNemoRoomConfig getNemoRoomConfig() { return new DBNemoRoomConfig(); }
        public void updateNemoRoomConfig(DBNemoRoomConfig config, bool waitDone) { }

        public void clearCameraPreset() { }
        public void delCameraPreSet(string location, int index) { }
        public void updateCameraPreset(string location, int index, DBCameraPresetInfo config) { }
        /// <summary>
        /// Returns empty dictionaries and lists, never null, so callers can iterate them directly.
        /// </summary>
        public Dictionary<string, Dictionary<int, DBCameraPresetInfo>> getCameraPresetDict()
        {
            return new Dictionary<string, Dictionary<int, DBCameraPresetInfo>>();
        }

        public void clearCameraAutoSwitchConfig() { }
        public void delCameraAutoSwitch(string location, int micChannel) { }
        public void updateCameraAutoSwitch(string location, int micChannel, DBCameraAutoSwitchInfo info) { }
        public Dictionary<string, Dictionary<int, DBCameraAutoSwitchInfo>> getCameraAutoSwitchDict()
        {
            return new Dictionary<string, Dictionary<int, DBCameraAutoSwitchInfo>>();
        }

        public void getLoginUserList() { }
        public void updateLoginUser(DBLoginUserInfo userInfo) { }
        public void deleteLoginUser(string userID) { }
        public void clearAllLoginUser() { }
        /// <summary>
        /// Makes no callback at all, whereas DatabaseMgr answers even an unknown user with a new
        /// DBLoginUserInfo.
        /// </summary>
        public void getLoginUser(string userID) { }

        /// <summary>
        /// Sends no empty list either, unlike DatabaseMgr, which answers an unknown week with one.
        /// </summary>
        public void getScheduleInfoList(string yearWeek) { }
        public void updateScheduleInfo(DBScheduleInfo info) { }
        public void deleteScheduleInfo(string id) { }

        public void getCallRecordInfoList(string userID) { }
        public void updateCallRecordInfo(DBCallRecordInfo callInfo) { }
        public void deleteCallRecordInfo(string recordID) { }
        public void clearCallRecordInfoByUser(string userID) { }
        public void clearAllCallRecordInfo() { }

        public void updateAppSettingsInfo(DBAppSettingsInfo appSettingsInfo) { }
        /// <summary>
        /// The returned settings carry no userId, unlike DatabaseMgr, which sets it to the one
        /// asked for.
        /// </summary>
        public DBAppSettingsInfo getAppSettingsInfo(string userID) { return new DBAppSettingsInfo(); }

        public void updateContactsVersion(EnterpriseContactVersion info) { }
        /// <summary>
        /// Likewise, the version's userID is left unset.
        /// </summary>
        public EnterpriseContactVersion getContactsVersion(string userId) { return new EnterpriseContactVersion(); }

        public void updateEntConInfo(DBEnterpriseContactInfo info) { }
        public void updateEntConInfo(List<DBEnterpriseContactInfo> contactList) { }
        public List<DBEnterpriseContactInfo> getEntConInfo(string deviceType) { return new List<DBEnterpriseContactInfo>(); }
        /// <summary>
        /// Has no entry for any type asked for, whereas DatabaseMgr adds an empty list for each
        /// type.
        /// </summary>
        public Dictionary<string, List<DBEnterpriseContactInfo>> getEntConInfo(string[] deviceTypes)
        {
            return new Dictionary<string, List<DBEnterpriseContactInfo>>();
        }
        public void clearAllEntConInfo() { }
        public void deleteEntConInfo(string id) { }
        public void deleteEntConInfo(List<string> ids) { }

        /// <summary>
        /// Gives the same empty answer as getServerAddress.
        /// </summary>
        public string getProxyInfo() { return string.Empty; }
        public void updateProxyInfo(string proxyInfo, bool waitDone) { }

        /// <summary>
        /// Every group looks empty.
        /// </summary>
        public List<string> getEntGroupConInfo(string groupId) { return new List<string>(); }
        public void updateEntGroupConInfo(string groupId, List<string> userIds) { }
        public void deleteEntGroupConInfo(string groupId, List<string> userIds) { }
        public void clearAllEntGroupConInfo() { }

        /// <summary>
        /// There is no connection or thread to release.
        /// </summary>
        public void shutdown() { }
    }
}
