// The local settings store: one SQLite file under appDataPath, used from one Handler thread.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using log4net;
using Microsoft.Data.Sqlite;
using Newtonsoft.Json;
using VellaLix.Service.Types;
using VellaLix.Utils.Common;

namespace VellaLix.Module.DataCenter
{
    /// <summary>
    /// Every call runs on the Handler thread in the order it was made, so a read sees the writes made
    /// before it. Writes return at once unless waitDone is true; reads that return a value wait for
    /// it; the four list reads answer on IDatabaseMgrCallbacks from the Handler thread.
    /// </summary>
    public class DatabaseMgr : IDatabaseMgr
    {
        private static ILog log = LogManager.GetLogger(typeof(DatabaseMgr).Name);

        /// <summary>
        /// These are row keys in the config table, which holds one text value per key; a key that
        /// was never written reads back as an empty string.
        /// </summary>
        private const string KEY_SERVER_ADDRESS = "serverAddress";
        private const string KEY_ROOM_CONFIG = "nemoRoomConfig";
        private const string KEY_PROXY_INFO = "proxyInfo";

        /// <summary>
        /// Answers the list reads on the Handler thread; a callback that calls a method returning a
        /// value, such as getServerAddress, would wait on a task queued behind itself.
        /// </summary>
        private IDatabaseMgrCallbacks mCallbacks;
        /// <summary>
        /// Opened in the constructor and afterwards used only by tasks on mHandler, so statements
        /// never run on it at the same time; shutdown closes it.
        /// </summary>
        private SqliteConnection mConnection;
        private Handler mHandler = new Handler("DatabaseMgr");

        /// <summary>
        /// Creates the folder if it is absent, opens or creates the file, and creates any missing
        /// table, all on the calling thread before any task is queued; an existing table keeps its
        /// columns as they are.
        /// </summary>
        public DatabaseMgr(IDatabaseMgrCallbacks callbacks, string appDataPath)
        {
            mCallbacks = callbacks;
            Directory.CreateDirectory(appDataPath);
            // Pooling=False makes Close release the file instead of keeping it open in a
            // connection pool.
            mConnection = new SqliteConnection("Data Source=" + Path.Combine(appDataPath, "vellalix.db") + ";Pooling=False");
            mConnection.Open();
            exec("CREATE TABLE IF NOT EXISTS config (key TEXT PRIMARY KEY, value TEXT)");
            // Composite primary keys let INSERT OR REPLACE overwrite one row per location and
            // index here, and one row per location and mic channel in the next table.
            exec("CREATE TABLE IF NOT EXISTS camera_preset (location TEXT, idx INTEGER, pan INTEGER, tilt INTEGER, zoom INTEGER, imagePath TEXT, PRIMARY KEY (location, idx))");
            exec("CREATE TABLE IF NOT EXISTS camera_auto_switch (location TEXT, micChannel INTEGER, cameraLocation TEXT, isPrimary INTEGER, cameraName TEXT, PRIMARY KEY (location, micChannel))");
            // date is an integer sort key for getLoginUserList; autoLogin and storePassword are
            // booleans stored as 0 or 1.
            exec("CREATE TABLE IF NOT EXISTS login_user (userID TEXT PRIMARY KEY, password TEXT, autoLogin INTEGER, storePassword INTEGER, date INTEGER)");
            exec("CREATE TABLE IF NOT EXISTS schedule (id TEXT PRIMARY KEY, yearWeek TEXT)");
            exec("CREATE TABLE IF NOT EXISTS call_record (id TEXT PRIMARY KEY, userID TEXT, displayName TEXT, dialNumber TEXT, type INTEGER, date INTEGER, category INTEGER, needPassword INTEGER, portrailUrl TEXT)");
            exec("CREATE TABLE IF NOT EXISTS app_settings (userId TEXT PRIMARY KEY, displayName TEXT, audioInID TEXT, audioOutID TEXT, videoInID TEXT)");
            exec("CREATE TABLE IF NOT EXISTS contacts_version (userID TEXT PRIMARY KEY, enterpriseId TEXT, vs INTEGER)");
            exec("CREATE TABLE IF NOT EXISTS ent_contact (id TEXT PRIMARY KEY, uId TEXT, number TEXT, name TEXT, url TEXT, deviceType TEXT)");
            exec("CREATE TABLE IF NOT EXISTS ent_group_member (groupId TEXT, userId TEXT, PRIMARY KEY (groupId, userId))");
        }

        public string getServerAddress()
        {
            return getConfig(KEY_SERVER_ADDRESS);
        }

        public void updateServerAddress(string address, bool waitDone)
        {
            write(() => setConfig(KEY_SERVER_ADDRESS, address), waitDone);
        }

        public DBNemoRoomConfig getNemoRoomConfig()
        {
            string json = getConfig(KEY_ROOM_CONFIG);
            // An empty string stands for no stored config (or a stored NULL), so a fresh default
            // object is returned instead of parsing.
            return json.Length > 0 ? JsonConvert.DeserializeObject<DBNemoRoomConfig>(json) : new DBNemoRoomConfig();
        }

        public void updateNemoRoomConfig(DBNemoRoomConfig config, bool waitDone)
        {
            // Serialized now, on the caller's thread, so changes made to config after this call
            // are not stored.
            string json = JsonConvert.SerializeObject(config);
            write(() => setConfig(KEY_ROOM_CONFIG, json), waitDone);
        }

        /// <summary>
        /// Queued like every write, so it runs after earlier posts and before any later read.
        /// </summary>
        public void clearCameraPreset()
        {
            post(() => exec("DELETE FROM camera_preset"));
        }

        public void delCameraPreSet(string location, int index)
        {
            // $1 appears twice but is bound once. Index -1 makes the first test true, so ("front",
            // -1) deletes every preset of front, while ("front", 2) deletes only slot 2.
            post(() => exec("DELETE FROM camera_preset WHERE location = $0 AND ($1 = -1 OR idx = $1)", location, index));
        }

        public void updateCameraPreset(string location, int index, DBCameraPresetInfo config)
        {
            // The fields of config are read when the queued task runs, not when this method is
            // called; an existing (location, index) row is overwritten.
            post(() => exec("INSERT OR REPLACE INTO camera_preset VALUES ($0, $1, $2, $3, $4, $5)",
                location, index, config.mCameraPanPos, config.mCameraTiltPos, config.mCameraZoomPos, config.mCurPosImageCapturePath));
        }

        public Dictionary<string, Dictionary<int, DBCameraPresetInfo>> getCameraPresetDict()
        {
            // If the read throws, query hands back null rather than an empty dictionary.
            return query(() =>
            {
                Dictionary<string, Dictionary<int, DBCameraPresetInfo>> dict = new Dictionary<string, Dictionary<int, DBCameraPresetInfo>>();
                // The list that read returns is ignored; each row callback files its preset into
                // dict instead.
                read("SELECT location, idx, pan, tilt, zoom, imagePath FROM camera_preset", r =>
                {
                    DBCameraPresetInfo info = new DBCameraPresetInfo();
                    info.mCameraPanPos = r.GetInt32(2);
                    info.mCameraTiltPos = r.GetInt32(3);
                    info.mCameraZoomPos = r.GetInt32(4);
                    info.mCurPosImageCapturePath = text(r, 5);
                    // Groups by location, then by index: rows (front, 0) and (front, 1) land in
                    // one inner dictionary under keys 0 and 1.
                    if (!dict.ContainsKey(r.GetString(0)))
                    {
                        dict[r.GetString(0)] = new Dictionary<int, DBCameraPresetInfo>();
                    }
                    dict[r.GetString(0)][r.GetInt32(1)] = info;
                    return info;
                });
                return dict;
            });
        }

        public void clearCameraAutoSwitchConfig()
        {
            post(() => exec("DELETE FROM camera_auto_switch"));
        }

        public void delCameraAutoSwitch(string location, int micChannel)
        {
            // Removes exactly one mapping; unlike delCameraPreSet, there is no wildcard value.
            post(() => exec("DELETE FROM camera_auto_switch WHERE location = $0 AND micChannel = $1", location, micChannel));
        }

        public void updateCameraAutoSwitch(string location, int micChannel, DBCameraAutoSwitchInfo info)
        {
            // mIsPrimaryCamera is stored as an integer and read back with GetBoolean, where
            // nonzero is true.
            post(() => exec("INSERT OR REPLACE INTO camera_auto_switch VALUES ($0, $1, $2, $3, $4)",
                location, micChannel, info.mCameraLocation, info.mIsPrimaryCamera, info.mCameraName));
        }

        public Dictionary<string, Dictionary<int, DBCameraAutoSwitchInfo>> getCameraAutoSwitchDict()
        {
            return query(() =>
            {
                Dictionary<string, Dictionary<int, DBCameraAutoSwitchInfo>> dict = new Dictionary<string, Dictionary<int, DBCameraAutoSwitchInfo>>();
                read("SELECT location, micChannel, cameraLocation, isPrimary, cameraName FROM camera_auto_switch", r =>
                {
                    DBCameraAutoSwitchInfo info = new DBCameraAutoSwitchInfo();
                    // Nullable text columns come back as null here, whereas text() elsewhere turns
                    // NULL into an empty string.
                    info.mCameraLocation = r.IsDBNull(2) ? null : r.GetString(2);
                    info.mIsPrimaryCamera = r.GetBoolean(3);
                    info.mCameraName = r.IsDBNull(4) ? null : r.GetString(4);
                    if (!dict.ContainsKey(r.GetString(0)))
                    {
                        dict[r.GetString(0)] = new Dictionary<int, DBCameraAutoSwitchInfo>();
                    }
                    dict[r.GetString(0)][r.GetInt32(1)] = info;
                    return info;
                });
                return dict;
            });
        }

        /// <summary>
        /// Most recent first. Rows of the same date
        /// keep the order they were first written in.
        /// </summary>
        public void getLoginUserList()
        {
            // Queued like the writes, so the list reflects every write posted before this call;
            // the answer reaches the callback, not the caller.
            post(() => mCallbacks.onDBGetLoginUserListResult(
                read("SELECT userID, password, autoLogin, storePassword, date FROM login_user ORDER BY date DESC, rowid", loginUser)));
        }

        public void updateLoginUser(DBLoginUserInfo userInfo)
        {
            // The upsert updates the row in place and keeps its rowid, so a user keeps its place
            // among same-date rows; INSERT OR REPLACE would delete and re-insert the row.
            post(() => exec("INSERT INTO login_user VALUES ($0, $1, $2, $3, $4) ON CONFLICT (userID) DO UPDATE SET " +
                "password = excluded.password, autoLogin = excluded.autoLogin, storePassword = excluded.storePassword, date = excluded.date",
                userInfo.userID, userInfo.password, userInfo.autoLogin, userInfo.storePassword, userInfo.date));
        }

        public void deleteLoginUser(string userID)
        {
            post(() => exec("DELETE FROM login_user WHERE userID = $0", userID));
        }

        public void clearAllLoginUser()
        {
            post(() => exec("DELETE FROM login_user"));
        }

        /// <summary>
        /// An unknown user answers with a new DBLoginUserInfo holding that userID.
        /// </summary>
        public void getLoginUser(string userID)
        {
            post(() =>
            {
                // userID is the primary key, so at most one row comes back.
                List<DBLoginUserInfo> users = read("SELECT userID, password, autoLogin, storePassword, date FROM login_user WHERE userID = $0", loginUser, userID);
                DBLoginUserInfo info = new DBLoginUserInfo();
                info.userID = userID;
                mCallbacks.onDBGetLoginUserResult(users.Count > 0 ? users[0] : info);
            });
        }

        public void getScheduleInfoList(string yearWeek)
        {
            // Answered on the Handler thread like the other list reads; an unknown week gives an
            // empty list, not silence.
            post(() => mCallbacks.onDBScheduleInfoListResult(read("SELECT id, yearWeek FROM schedule WHERE yearWeek = $0 ORDER BY rowid", r =>
            {
                DBScheduleInfo info = new DBScheduleInfo();
                info.id = r.GetString(0);
                info.yearWeek = text(r, 1);
                return info;
            }, yearWeek)));
        }

        public void updateScheduleInfo(DBScheduleInfo info)
        {
            // INSERT OR REPLACE deletes any row with the same id and inserts it anew, so a changed
            // schedule can move within the rowid order that getScheduleInfoList uses.
            post(() => exec("INSERT OR REPLACE INTO schedule VALUES ($0, $1)", info.id, info.yearWeek));
        }

        public void deleteScheduleInfo(string id)
        {
            post(() => exec("DELETE FROM schedule WHERE id = $0", id));
        }

        /// <summary>
        /// The user's records, most recent first.
        /// </summary>
        public void getCallRecordInfoList(string userID)
        {
            // No tiebreak follows date DESC, so records with equal dates come back in no set
            // order.
            post(() => mCallbacks.onDBGetCallRecordInfoListResult(read("SELECT id, userID, displayName, dialNumber, type, date, category, needPassword, portrailUrl " +
                "FROM call_record WHERE userID = $0 ORDER BY date DESC", r =>
            {
                DBCallRecordInfo info = new DBCallRecordInfo();
                info.id = r.GetString(0);
                info.userID = text(r, 1);
                info.displayName = text(r, 2);
                info.dialNumber = text(r, 3);
                info.type = r.GetInt32(4);
                info.date = r.GetInt64(5);
                info.category = r.GetInt32(6);
                info.needPassword = r.GetBoolean(7);
                info.portrailUrl = text(r, 8);
                return info;
            }, userID)));
        }

        public void updateCallRecordInfo(DBCallRecordInfo callInfo)
        {
            post(() => exec("INSERT OR REPLACE INTO call_record VALUES ($0, $1, $2, $3, $4, $5, $6, $7, $8)",
                callInfo.id, callInfo.userID, callInfo.displayName, callInfo.dialNumber, callInfo.type, callInfo.date,
                callInfo.category, callInfo.needPassword, callInfo.portrailUrl));
        }

        public void deleteCallRecordInfo(string recordID)
        {
            post(() => exec("DELETE FROM call_record WHERE id = $0", recordID));
        }

        public void clearCallRecordInfoByUser(string userID)
        {
            post(() => exec("DELETE FROM call_record WHERE userID = $0", userID));
        }

        public void clearAllCallRecordInfo()
        {
            post(() => exec("DELETE FROM call_record"));
        }

        public void updateAppSettingsInfo(DBAppSettingsInfo appSettingsInfo)
        {
            // Keyed by userId, so saving replaces the user's whole row; any field left null in
            // appSettingsInfo becomes NULL and reads back as an empty string.
            post(() => exec("INSERT OR REPLACE INTO app_settings VALUES ($0, $1, $2, $3, $4)", appSettingsInfo.userId,
                appSettingsInfo.displayName, appSettingsInfo.audioInID, appSettingsInfo.audioOutID, appSettingsInfo.videoInID));
        }

        /// <summary>
        /// An unknown user gets new settings holding that userId, so that saving them later files
        /// them under the user.
        /// </summary>
        public DBAppSettingsInfo getAppSettingsInfo(string userID)
        {
            return query(() =>
            {
                // Created before the read so that the row callback fills this same object; with no
                // row, every field except userId keeps its default.
                DBAppSettingsInfo info = new DBAppSettingsInfo();
                info.userId = userID;
                read("SELECT displayName, audioInID, audioOutID, videoInID FROM app_settings WHERE userId = $0", r =>
                {
                    info.displayName = text(r, 0);
                    info.audioInID = text(r, 1);
                    info.audioOutID = text(r, 2);
                    info.videoInID = text(r, 3);
                    return info;
                }, userID);
                return info;
            });
        }

        public void updateContactsVersion(EnterpriseContactVersion info)
        {
            // There is one row per userID, so a later call overwrites enterpriseId and vs
            // together.
            post(() => exec("INSERT OR REPLACE INTO contacts_version VALUES ($0, $1, $2)", info.userID, info.enterpriseId, info.vs));
        }

        /// <summary>
        /// An unknown user gets version 0.
        /// </summary>
        public EnterpriseContactVersion getContactsVersion(string userId)
        {
            return query(() =>
            {
                EnterpriseContactVersion version = new EnterpriseContactVersion();
                version.userID = userId;
                read("SELECT enterpriseId, vs FROM contacts_version WHERE userID = $0", r =>
                {
                    version.enterpriseId = text(r, 0);
                    version.vs = r.GetInt32(1);
                    return version;
                }, userId);
                return version;
            });
        }

        public void updateEntConInfo(DBEnterpriseContactInfo info)
        {
            post(() => saveEntConInfo(info));
        }

        /// <summary>
        /// All contacts go into one transaction, so one failing contact leaves none of the list
        /// stored, and the batch is committed once rather than once per contact.
        /// </summary>
        public void updateEntConInfo(List<DBEnterpriseContactInfo> contactList)
        {
            // The list is walked when the task runs, so it must stay unchanged between this call
            // and that point.
            post(() => inTransaction(() =>
            {
                foreach (DBEnterpriseContactInfo info in contactList)
                {
                    saveEntConInfo(info);
                }
            }));
        }

        /// <summary>
        /// Returns the contacts of one device type in the order first stored; an unknown type gives
        /// an empty list.
        /// </summary>
        public List<DBEnterpriseContactInfo> getEntConInfo(string deviceType)
        {
            return query(() => readEntConInfo(deviceType));
        }

        /// <summary>
        /// Every type asked for gets an entry, empty when it has no contacts.
        /// </summary>
        public Dictionary<string, List<DBEnterpriseContactInfo>> getEntConInfo(string[] deviceTypes)
        {
            return query(() =>
            {
                Dictionary<string, List<DBEnterpriseContactInfo>> dict = new Dictionary<string, List<DBEnterpriseContactInfo>>();
                // Uses indexer assignment, so a type listed twice is read twice and stored once
                // instead of throwing.
                foreach (string deviceType in deviceTypes)
                {
                    dict[deviceType] = readEntConInfo(deviceType);
                }
                return dict;
            });
        }

        public void clearAllEntConInfo()
        {
            post(() => exec("DELETE FROM ent_contact"));
        }

        public void deleteEntConInfo(string id)
        {
            post(() => exec("DELETE FROM ent_contact WHERE id = $0", id));
        }

        public void deleteEntConInfo(List<string> ids)
        {
            // Ids that are not present delete nothing; the whole batch commits together.
            post(() => inTransaction(() =>
            {
                foreach (string id in ids)
                {
                    exec("DELETE FROM ent_contact WHERE id = $0", id);
                }
            }));
        }

        public string getProxyInfo()
        {
            return getConfig(KEY_PROXY_INFO);
        }

        public void updateProxyInfo(string proxyInfo, bool waitDone)
        {
            write(() => setConfig(KEY_PROXY_INFO, proxyInfo), waitDone);
        }

        public List<string> getEntGroupConInfo(string groupId)
        {
            // Members come back in the order they were first added, since re-adding a member is
            // ignored and keeps the existing row.
            return query(() => read("SELECT userId FROM ent_group_member WHERE groupId = $0 ORDER BY rowid", r => r.GetString(0), groupId));
        }

        public void updateEntGroupConInfo(string groupId, List<string> userIds)
        {
            post(() => inTransaction(() =>
            {
                foreach (string userId in userIds)
                {
                    // OR IGNORE leaves an existing (groupId, userId) pair untouched, so adding a
                    // member twice neither fails the transaction nor changes the order.
                    exec("INSERT OR IGNORE INTO ent_group_member VALUES ($0, $1)", groupId, userId);
                }
            }));
        }

        public void deleteEntGroupConInfo(string groupId, List<string> userIds)
        {
            // Pairs that are not present delete nothing; the removals commit together.
            post(() => inTransaction(() =>
            {
                foreach (string userId in userIds)
                {
                    exec("DELETE FROM ent_group_member WHERE groupId = $0 AND userId = $1", groupId, userId);
                }
            }));
        }

        public void clearAllEntGroupConInfo()
        {
            post(() => exec("DELETE FROM ent_group_member"));
        }

        /// <summary>
        /// Runs the writes still queued, then closes the file.
        /// </summary>
        public void shutdown()
        {
            // Queued behind every earlier task and awaited, so the Handler stops only after the
            // connection is closed.
            write(() => mConnection.Close(), true);
            mHandler.shutdown();
        }

        private void post(Action action)
        {
            mHandler.postAction(action);
        }

        private void write(Action action, bool waitDone)
        {
            // true goes through query and blocks until the statement has run; false only queues it
            // and returns.
            if (waitDone)
            {
                // The true value only satisfies Func<T>; nothing reads it.
                query(() => { action(); return true; });
            }
            else
            {
                post(action);
            }
        }

        /// <summary>
        /// Runs func on the Handler thread and waits for its value (the default one if it threw).
        /// </summary>
        private T query<T>(Func<T> func)
        {
            // Assigned by the task on the Handler thread, and read here only after done.Wait
            // returns.
            T result = default(T);
            using (ManualResetEventSlim done = new ManualResetEventSlim())
            {
                post(() =>
                {
                    try
                    {
                        result = func();
                    }
                    finally
                    {
                        // In a finally block so that a throwing func still releases the waiter;
                        // result then stays default(T).
                        done.Set();
                    }
                });
                // Must not be reached from the Handler thread, because the task being waited for
                // would sit behind the one that is waiting; this is why tasks call read and exec
                // directly.
                done.Wait();
            }
            return result;
        }

        private string getConfig(string key)
        {
            return query(() =>
            {
                List<string> values = read("SELECT value FROM config WHERE key = $0", r => text(r, 0), key);
                // A missing row and a NULL value both give an empty string, so
                // updateServerAddress(null, false) followed by getServerAddress() returns "".
                return values.Count > 0 ? values[0] : string.Empty;
            });
        }

        /// <summary>
        /// Stores the writes of action together, or none of them if it throws.
        /// </summary>
        private void inTransaction(Action action)
        {
            // Disposing a transaction that was never committed rolls it back, which is how a
            // throwing action ends up storing nothing.
            using (SqliteTransaction transaction = mConnection.BeginTransaction())
            {
                action();
                transaction.Commit();
            }
        }

        private void setConfig(string key, string value)
        {
            exec("INSERT OR REPLACE INTO config VALUES ($0, $1)", key, value);
        }

        private void saveEntConInfo(DBEnterpriseContactInfo info)
        {
            // Keyed by id; INSERT OR REPLACE re-inserts the row, so an updated contact can move
            // later in the rowid order that readEntConInfo uses.
            exec("INSERT OR REPLACE INTO ent_contact VALUES ($0, $1, $2, $3, $4, $5)", info.id, info.uId, info.number, info.name, info.url, info.deviceType);
        }

        private List<DBEnterpriseContactInfo> readEntConInfo(string deviceType)
        {
            return read("SELECT id, uId, number, name, url, deviceType FROM ent_contact WHERE deviceType = $0 ORDER BY rowid", r =>
                new DBEnterpriseContactInfo(text(r, 0), text(r, 1), text(r, 2), text(r, 3), text(r, 4), text(r, 5)), deviceType);
        }

        /// <summary>
        /// The column order must match the SELECT lists in getLoginUserList and getLoginUser:
        /// userID, password, autoLogin, storePassword, date.
        /// </summary>
        private static DBLoginUserInfo loginUser(SqliteDataReader r)
        {
            DBLoginUserInfo info = new DBLoginUserInfo();
            info.userID = r.GetString(0);
            info.password = text(r, 1);
            info.autoLogin = r.GetBoolean(2);
            info.storePassword = r.GetBoolean(3);
            info.date = r.GetInt64(4);
            return info;
        }

        private static string text(SqliteDataReader r, int column)
        {
            // Maps NULL to an empty string, so callers never see null from text columns read
            // through this helper.
            return r.IsDBNull(column) ? string.Empty : r.GetString(column);
        }

        /// <summary>
        /// A command whose $0, $1, ... take args in order.
        /// </summary>
        private SqliteCommand command(string sql, object[] args)
        {
            SqliteCommand cmd = mConnection.CreateCommand();
            cmd.CommandText = sql;
            for (int i = 0; i < args.Length; i++)
            {
                // A null argument is bound as DBNull, which SQLite stores as NULL; for example,
                // args ("a", null) bind $0 = "a" and $1 = NULL.
                cmd.Parameters.AddWithValue("$" + i, args[i] ?? DBNull.Value);
            }
            return cmd;
        }

        private void exec(string sql, params object[] args)
        {
            using (SqliteCommand cmd = command(sql, args))
            {
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Runs row once per result row, in query order, and returns the results; no rows give an
        /// empty list. The reader is disposed before returning, so row must copy whatever it needs.
        /// </summary>
        private List<T> read<T>(string sql, Func<SqliteDataReader, T> row, params object[] args)
        {
            List<T> list = new List<T>();
            using (SqliteCommand cmd = command(sql, args))
            using (SqliteDataReader reader = cmd.ExecuteReader())
            {
                while (reader.Read())
                {
                    list.Add(row(reader));
                }
            }
            return list;
        }
    }
}
