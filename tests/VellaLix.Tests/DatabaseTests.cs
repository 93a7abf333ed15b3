/*
 * Exercises the local store through IGalvelioService, each test on a service from
 * TestService.Create with its own TestObserver. List reads do not return a value: the service
 * raises a result event, and the test takes its arguments from observer.Wait by event name and
 * casts argument 0. Single-value reads such as dbGetAppSettings, dbGetEntContactInfo and the
 * camera dictionaries return directly. One test builds a second service on the same folder to show
 * that stored values outlive the first service object.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using VellaLix.Service;
using VellaLix.Service.Types;
using VellaLix.Utils.Common;
using Xunit;

namespace VellaLix.Tests
{
    /// <summary>
    /// The local store as the program uses it through IGalvelioService, each test on a fresh
    /// appDataPath. Writes return at once; the reads after them see them.
    /// </summary>
    public class DatabaseTests
    {
        /// <summary>
        /// Issues the list request first and then reads the answer through observer.Wait. The list
        /// is argument 0 of onDBGetLoginUserListResult.
        /// </summary>
        private static List<DBLoginUserInfo> loginUsers(IGalvelioService service, TestObserver observer)
        {
            service.dbGetLoginUserList();
            return (List<DBLoginUserInfo>)observer.Wait("onDBGetLoginUserListResult")[0];
        }

        /// <summary>
        /// Same pattern for one user's call records. The list arrives in argument 0 of
        /// onDBGetCallRecordInfoListResult.
        /// </summary>
        private static List<DBCallRecordInfo> callRecords(IGalvelioService service, TestObserver observer, string userId)
        {
            service.dbGetCallRecordInfoList(userId);
            return (List<DBCallRecordInfo>)observer.Wait("onDBGetCallRecordInfoListResult")[0];
        }

        [Fact]
        public void LoginUsers_ListedMostRecentFirst_DeletedAndCleared()
        {
            TestObserver observer = new TestObserver();
            IGalvelioService service = TestService.Create(observer);
            DBLoginUserInfo alice = new DBLoginUserInfo();
            alice.userID = "13800000001";
            alice.password = "protected";
            alice.storePassword = true;
            // The dates decide the order asserted below. Bob's 200 is later than Alice's 100, so
            // the expected list is "13800000002" then "13800000001", although Alice was written
            // first.
            alice.date = 100;
            DBLoginUserInfo bob = new DBLoginUserInfo();
            bob.userID = "13800000002";
            bob.date = 200;
            // Only Alice sets password and storePassword; the single-user read below checks that
            // both fields come back as written.
            service.dbUpdateLoginUser(alice);
            service.dbUpdateLoginUser(bob);

            Assert.Equal(new[] { "13800000002", "13800000001" }, loginUsers(service, observer).Select(u => u.userID));

            service.dbGetLoginUser("13800000001");
            DBLoginUserInfo stored = (DBLoginUserInfo)observer.Wait("onDBGetLoginUserResult")[0];
            Assert.Equal("protected", stored.password);
            Assert.True(stored.storePassword);

            // Deleting one user leaves the other in the list, and clearing then leaves it empty
            // rather than null.
            service.dbDeleteLoginUser("13800000002");
            Assert.Equal(new[] { "13800000001" }, loginUsers(service, observer).Select(u => u.userID));

            service.dbClearAllLoginUser();
            Assert.Empty(loginUsers(service, observer));
        }

        [Fact]
        public void LoginUser_Unknown_AnswersDefaultForThatUser()
        {
            TestObserver observer = new TestObserver();
            IGalvelioService service = TestService.Create(observer);

            // An unknown user still produces a result object rather than null. It carries the
            // requested userID and an empty password.
            service.dbGetLoginUser("nobody");
            DBLoginUserInfo info = (DBLoginUserInfo)observer.Wait("onDBGetLoginUserResult")[0];

            Assert.Equal("nobody", info.userID);
            Assert.Equal("", info.password);
        }

        [Fact]
        public void ServerAddressAndProxyInfo_SurviveNewServiceOnSameFolder()
        {
            // A unique folder under the temp path gives this test an empty store that two service
            // objects can share.
            string dir = Path.Combine(Path.GetTempPath(), "vellalix-db-" + Guid.NewGuid().ToString("N"));
            IGalvelioService service = TestService.Create(new TestObserver(), WinDeviceType.PC_CLIENT, dir);
            // A fresh store answers empty strings, not null, for both values.
            Assert.Equal("", service.dbGetServerAddress());
            Assert.Equal("", service.dbGetProxyInfo());
            service.dbUpdateServerAddress("localhost:18999");
            // As the proxy window stores it and AppUIState reads it back at the next start.
            DBProxyInfo proxy = new DBProxyInfo();
            proxy.type = 1;
            proxy.host = "127.0.0.1";
            proxy.port = 3128;
            // The proxy is stored as its ToString text and read back through JsonUtil.toObject, so
            // that text must parse back into a DBProxyInfo with the same host and port.
            service.dbUpdateProxyInfo(proxy.ToString());

            // A new service on the same folder replaces the first. The asserts after it can pass
            // only if the values were kept beyond the first object.
            service = TestService.Create(new TestObserver(), WinDeviceType.PC_CLIENT, dir);

            Assert.Equal("localhost:18999", service.dbGetServerAddress());
            proxy = (DBProxyInfo)JsonUtil.toObject(service.dbGetProxyInfo(), typeof(DBProxyInfo));
            Assert.Equal("127.0.0.1", proxy.host);
            Assert.Equal(3128, proxy.port);
        }

        [Fact]
        public void AppSettings_KeptPerUser()
        {
            IGalvelioService service = TestService.Create(new TestObserver());
            DBAppSettingsInfo settings = new DBAppSettingsInfo();
            settings.userId = "1001";
            settings.audioInID = "mic-1";
            settings.videoInID = "cam-1";
            service.dbUpdateAppSettings(settings);

            // For a user with nothing stored, the result is a default object carrying that userId
            // and an empty audioInID.
            DBAppSettingsInfo stored = service.dbGetAppSettings("1001");
            DBAppSettingsInfo other = service.dbGetAppSettings("1002");

            Assert.Equal("mic-1", stored.audioInID);
            Assert.Equal("cam-1", stored.videoInID);
            Assert.Equal("1002", other.userId);
            Assert.Equal("", other.audioInID);
        }

        [Fact]
        public void CallRecords_ListedPerUserMostRecentFirst_ClearedByUser()
        {
            TestObserver observer = new TestObserver();
            IGalvelioService service = TestService.Create(observer);
            // Each row is id, user and date, with the date parsed as a long. Alice's r2 has date 2
            // and r1 has date 1, so r2 is expected first.
            string[,] records = { { "r1", "alice", "1" }, { "r2", "alice", "2" }, { "r3", "bob", "3" } };
            for (int i = 0; i < records.GetLength(0); i++)
            {
                DBCallRecordInfo record = new DBCallRecordInfo();
                record.id = records[i, 0];
                record.userID = records[i, 1];
                record.date = long.Parse(records[i, 2]);
                record.dialNumber = "9100001";
                service.dbUpdateCallRecordInfo(record);
            }

            List<DBCallRecordInfo> alices = callRecords(service, observer, "alice");
            Assert.Equal(new[] { "r2", "r1" }, alices.Select(r => r.id));
            Assert.Equal("9100001", alices[0].dialNumber);

            // Clearing by user removes only that user's records; bob's r3 stays.
            service.dbClearCallRecordInfoByUser("alice");
            Assert.Empty(callRecords(service, observer, "alice"));
            Assert.Equal(new[] { "r3" }, callRecords(service, observer, "bob").Select(r => r.id));
        }

        [Fact]
        public void EnterpriseContacts_ByDeviceType_DeletedByIdList()
        {
            IGalvelioService service = TestService.Create(new TestObserver());
            // The SOFT lookup below returns exactly the two entries whose last constructor
            // argument is SOFT, and the HARD lookup returns the one marked HARD.
            service.dbUpdateEntContactInfoWitchList(new List<DBEnterpriseContactInfo>
            {
                new DBEnterpriseContactInfo("1", "u1", "8100001", "Alice", "8100001@DESK", "SOFT"),
                new DBEnterpriseContactInfo("2", "u2", "8100002", "Bob", "8100002@DESK", "SOFT"),
                new DBEnterpriseContactInfo("3", "", "8200001", "Room", "8200001@BRUCE", "HARD"),
            });

            Assert.Equal(new[] { "Alice", "Bob" }, service.dbGetEntContactInfo("SOFT").Select(c => c.name));
            // TEL has no entries but still appears as a key with an empty list; indexing a missing
            // key would throw KeyNotFoundException instead.
            Dictionary<string, List<DBEnterpriseContactInfo>> byType = service.dbGetEntContactInfoWithTypes(new[] { "SOFT", "HARD", "TEL" });
            Assert.Equal(2, byType["SOFT"].Count);
            Assert.Equal("8200001@BRUCE", byType["HARD"].Single().url);
            Assert.Empty(byType["TEL"]);

            // One id list deletes across types: "1" is a SOFT entry and "3" is the HARD one.
            service.dbDeleteEntContactInfoWithIds(new List<string> { "1", "3" });

            Assert.Equal(new[] { "Bob" }, service.dbGetEntContactInfo("SOFT").Select(c => c.name));
            Assert.Empty(service.dbGetEntContactInfo("HARD"));
        }

        [Fact]
        public void GroupMembers_AddedDeletedAndCleared()
        {
            IGalvelioService service = TestService.Create(new TestObserver());
            service.dbUpdateEntGroupConInfo("g1", new List<string> { "u1", "u2", "u3" });
            service.dbUpdateEntGroupConInfo("g2", new List<string> { "u1" });

            // u1 is in both groups. Deleting u2 from g1 leaves g1 as u1 then u3 in insertion order
            // and leaves g2 untouched.
            service.dbDeleteEntGroupConInfo("g1", new List<string> { "u2" });
            Assert.Equal(new[] { "u1", "u3" }, service.dbGetEntGroupConInfo("g1"));
            Assert.Equal(new[] { "u1" }, service.dbGetEntGroupConInfo("g2"));

            // After clearing, a group that existed reads as empty rather than failing.
            service.dbClearAllEntGroupConInfo();
            Assert.Empty(service.dbGetEntGroupConInfo("g1"));
        }

        [Fact]
        public void CameraPresetsAndAutoSwitch_KeyedByLocationAndIndex()
        {
            IGalvelioService service = TestService.Create(new TestObserver());
            for (int index = 1; index <= 2; index++)
            {
                DBCameraPresetInfo preset = new DBCameraPresetInfo();
                // Index 1 gets pan 10 and index 2 gets pan 20. The same object is written under
                // both locations within one pass.
                preset.mCameraPanPos = index * 10;
                service.dbUpdateCameraPreset("front", index, preset);
                service.dbUpdateCameraPreset("rear", index, preset);
            }
            DBCameraAutoSwitchInfo autoSwitch = new DBCameraAutoSwitchInfo();
            autoSwitch.mCameraName = "USB Camera";
            autoSwitch.mIsPrimaryCamera = true;
            service.dbUpdateCameraAutoSwitch("front", 3, autoSwitch);

            // With an index, one preset is removed; without one, the whole location goes. That
            // leaves only front index 2, whose pan is 2 × 10 = 20.
            service.dbDelCameraPreSet("front", 1);
            service.dbDelCameraPreSet("rear");
            Dictionary<string, Dictionary<int, DBCameraPresetInfo>> presets = service.dbGetCameraPresetDict();
            Assert.Equal(new[] { "front" }, presets.Keys);
            Assert.Equal(new[] { 2 }, presets["front"].Keys);
            Assert.Equal(20, presets["front"][2].mCameraPanPos);
            DBCameraAutoSwitchInfo stored = service.dbGetCameraAutoSwitchDict()["front"][3];
            Assert.Equal("USB Camera", stored.mCameraName);
            Assert.True(stored.mIsPrimaryCamera);

            // The auto-switch entry lives in its own dictionary and is removed by its own call
            // before both are checked empty.
            service.dbClearCameraPreset();
            service.dbDelCameraAutoSwitch("front", 3);
            Assert.Empty(service.dbGetCameraPresetDict());
            Assert.Empty(service.dbGetCameraAutoSwitchDict());
        }

        [Fact]
        public void ScheduleInfo_ListedByYearWeek()
        {
            TestObserver observer = new TestObserver();
            IGalvelioService service = TestService.Create(observer);
            // s1 and s3 share a week key and s2 has another. Deleting s3 leaves s1 as the only
            // match for the first key.
            string[,] schedules = { { "s1", "2024-10" }, { "s2", "2024-11" }, { "s3", "2024-10" } };
            for (int i = 0; i < schedules.GetLength(0); i++)
            {
                DBScheduleInfo info = new DBScheduleInfo();
                info.id = schedules[i, 0];
                info.yearWeek = schedules[i, 1];
                service.dbUpdateScheduleInfo(info);
            }
            service.dbDeleteScheduleInfo("s3");

            // The schedule list arrives through onDBScheduleInfoListResult, not as a return value.
            service.dbGetScheduleInfoList("2024-10");
            List<DBScheduleInfo> week = (List<DBScheduleInfo>)observer.Wait("onDBScheduleInfoListResult")[0];

            Assert.Equal(new[] { "s1" }, week.Select(s => s.id));
        }
    }
}
