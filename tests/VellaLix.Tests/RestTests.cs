/*
 * Drives the REST calls of IGalvelioService against the HTTPS server at TestService.Server and
 * checks each outcome through the observer. A test calls a service method, then takes that event's
 * arguments with observer.Wait, and the result helper casts a RestAPIResults out of them. Some
 * values are reached only through the server's /test/ paths, via the cloud helper: the last
 * verification code sent to a phone, a device's hand state, or a shifted server clock. Most tests
 * log in with the seed accounts ALICE and BOB. Several change server state those accounts share,
 * such as passwords, room passwords and display names, and they run one at a time under the
 * assembly's disabled parallelization.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using VellaLix.Module.RestAPI;
using VellaLix.Service;
using VellaLix.Service.Types;
using Xunit;

namespace VellaLix.Tests
{
    /// <summary>
    /// The REST jobs through IGalvelioService against the cloud stand-in (seed accounts in
    /// stubs/CloudServer/seed.json), then their error paths.
    /// </summary>
    public class RestTests
    {
        /// <summary>
        /// Seed account numbers; ALICE signs in with secret1 and BOB with secret2 throughout.
        /// </summary>
        private const string ALICE = "13800000001";
        private const string BOB = "13800000002";

        /// <summary>
        /// The RestAPIResults sits at a different position per event: 0 for login or logout
        /// results, 1 where argument 0 carries data, such as the changed password or a contact
        /// response.
        /// </summary>
        private static RestAPIResults result(object[] args, int index)
        {
            return (RestAPIResults)args[index];
        }

        /// <summary>
        /// Returns a freshly created service only after the login reports success, so a failed
        /// login stops the test here. The same observer keeps receiving the events the login sets
        /// off, such as profile, config and lists, which callers then wait on.
        /// </summary>
        private static IGalvelioService login(TestObserver observer, string user, string password)
        {
            IGalvelioService service = TestService.Create(observer);
            service.restLogin(user, password);
            Assert.Equal(RestAPIResults.REST_API_SUCCESS, result(observer.Wait("onRestLoginResult"), 0));
            return service;
        }

        /// <summary>
        /// A test-only look into the stand-in's state (or a change of its clock).
        /// </summary>
        private static string cloud(string method, string pathAndQuery)
        {
            // Talks to the server directly, without the service.
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create("https://" + TestService.Server + pathAndQuery);
            request.Method = method;
            if (method == "POST")
            {
                // The POST carries no body, so the length is set to zero explicitly before the
                // request is sent.
                request.ContentLength = 0;
            }
            // GetResponse throws WebException on an error status, so a refused test path fails the
            // calling test. The using blocks close the reader and response after the body is read
            // as text.
            using (WebResponse response = request.GetResponse())
            using (StreamReader reader = new StreamReader(response.GetResponseStream()))
            {
                return reader.ReadToEnd();
            }
        }

        /// <summary>
        /// The hand calls are checked against the server's state for device di in meeting 9100001.
        /// The state starts empty, so the loop always runs once. It sleeps 100 ms before each read,
        /// for at most 100 reads, about 10 seconds. The final assert reports the last state seen.
        /// </summary>
        private static void waitHand(string di, string expected)
        {
            string state = "";
            for (int i = 0; i < 100 && state != expected; i++)
            {
                Thread.Sleep(100);
                state = cloud("GET", "/test/hand?meetingId=9100001&di=" + di);
            }
            Assert.Equal(expected, state);
        }

        private static string newPhone()
        {
            // Next's upper bound is exclusive, so this yields "139" plus eight digits from
            // 10000000 to 99999998, an 11-digit number. Each call is random, so registrations pick
            // a fresh number.
            return "139" + new Random().Next(10000000, 99999999);
        }

        [Fact]
        public void Login_ReportsProfileThenFetchesConfigListsNumberAndDeviceConfig()
        {
            TestObserver observer = new TestObserver();
            login(observer, ALICE, "secret1");
            // The profile event carries the UserProfile in argument 0 and the UserDevice in
            // argument 2.
            object[] profile = observer.Wait("onRestUserProfileChanged");
            Assert.Equal(1001, ((UserProfile)profile[0]).id);
            Assert.Equal(5001, ((UserDevice)profile[2]).id);

            ServerConfigResponse config = (ServerConfigResponse)observer.Wait("onRestServerConfigChanged")[0];
            // The access server is the same host as the REST server, under the wss scheme.
            Assert.Equal("wss://" + TestService.Server, config.accessServer);
            Html5Urls urls = (Html5Urls)observer.Wait("onRestHtml5UrlChanged")[0];
            Assert.StartsWith("https://" + TestService.Server + "/page/control?conferenceNo={0}", urls.meetingControlUrl);

            Assert.Equal(5001, ((List<UserDevice>)observer.Wait("onRestUserDeviceListChanged")[0])[0].id);
            Assert.Equal("9100001", ((List<CloudMeetingRoom>)observer.Wait("onRestCloudMeetingListChanged")[0])[0].meetingNumber);
            Assert.Equal("8100001", observer.Wait("onRestNemoNumberChanged")[0]);
            Assert.Equal("5001", ((DeviceConfigs)observer.Wait("onRestDeviceConfigResponse")[0]).deviceId);
        }

        [Fact]
        public void Logout_EndsTheSecurityKey()
        {
            TestObserver observer = new TestObserver();
            IGalvelioService service = login(observer, BOB, "secret2");
            service.restLogout(BOB);
            Assert.Equal(RestAPIResults.REST_API_SUCCESS, result(observer.Wait("onRestLogoutResult"), 0));

            // After logout a call that needs a login comes back with a null payload and
            // REST_API_UNKNOWN_ERROR in argument 1.
            service.restGetCallUrlInfo("9100001");
            object[] info = observer.Wait("onRestCallUrlInfo");
            Assert.Null(info[0]);
            Assert.Equal(RestAPIResults.REST_API_UNKNOWN_ERROR, result(info, 1));
        }

        [Fact]
        public void AnonymousLogin_CallInfoOfShareCode_Logout()
        {
            TestObserver observer = new TestObserver();
            IGalvelioService service = TestService.Create(observer);
            service.restAnonymousLogin("Guest");
            Assert.Equal(RestAPIResults.REST_API_SUCCESS, result(observer.Wait("onRestLoginResult"), 0));
            // The server config from the anonymous login is taken before the share-code lookup is
            // issued.
            observer.Wait("onRestServerConfigChanged");

            // The share code resolves to the meeting number 9100001 with number type CONFERENCE.
            service.restAnonymousCallInfo("SHARE-1");
            CallUrlInfoResponse info = (CallUrlInfoResponse)observer.Wait("onRestCallUrlInfo")[0];
            Assert.Equal("9100001", info.number);
            Assert.Equal("CONFERENCE", info.numberType);

            service.restAnonymousLogout();
            Assert.Equal(RestAPIResults.REST_API_SUCCESS, result(observer.Wait("onRestLogoutResult"), 0));
        }

        [Fact]
        public void CallUrlInfo_Room_UnknownNumberFails()
        {
            TestObserver observer = new TestObserver();
            IGalvelioService service = login(observer, BOB, "secret2");
            service.restGetCallUrlInfo("9100001");
            CallUrlInfoResponse room = (CallUrlInfoResponse)observer.Wait("onRestCallUrlInfo")[0];
            Assert.Equal("CONFERENCE", room.numberType);
            Assert.True(room.enablePwd);

            // An unknown number gives a null payload and REST_API_UNKNOWN_ERROR, as after logout.
            service.restGetCallUrlInfo("1234567");
            object[] unknown = observer.Wait("onRestCallUrlInfo");
            Assert.Null(unknown[0]);
            Assert.Equal(RestAPIResults.REST_API_UNKNOWN_ERROR, result(unknown, 1));
        }

        [Fact]
        public void CalleePassword_RightAndWrong()
        {
            TestObserver observer = new TestObserver();
            IGalvelioService service = login(observer, BOB, "secret2");
            service.restValidateCalleePassword("9100001", "1234");
            Assert.Equal(RestAPIResults.REST_API_SUCCESS, result(observer.Wait("onRestValidatePasswordResult"), 0));
            // A wrong meeting password is reported with the same code as a wrong login password.
            service.restValidateCalleePassword("9100001", "9999");
            Assert.Equal(RestAPIResults.REST_API_ERROR_LOGIN_NAME_PASSWORD_WRONG, result(observer.Wait("onRestValidatePasswordResult"), 0));
        }

        [Fact]
        public void Register_CodeVerifyRegisterThenLogin()
        {
            TestObserver observer = new TestObserver();
            IGalvelioService service = TestService.Create(observer);
            string number = newPhone();
            // The login window's form of a phone; the account signs in with the plain number too.
            string phone = "+86-" + number;
            service.restVerficationCode(phone, true);
            Assert.Equal(RestAPIResults.REST_API_SUCCESS, result(observer.Wait("onRestGetVerficationCodeResult"), 0));
            // The code is looked up under the plain number, without the "+86-" prefix the service
            // was given.
            string code = cloud("GET", "/test/lastcode?phone=" + number);

            service.restVerifyVerficationCode(phone, code);
            Assert.Equal(RestAPIResults.REST_API_SUCCESS, result(observer.Wait("onRestVerifyVerficationCodeResult"), 0));
            service.restRegisterAccountCode(phone, "Carol", "secret3", "", code);
            Assert.Equal(RestAPIResults.REST_API_SUCCESS, result(observer.Wait("onRestRegisterResult"), 0));

            // The login uses the plain number. The profile phone is "86-" plus the number, so
            // "+86-13912345678" is stored as "86-13912345678".
            service.restLogin(number, "secret3");
            Assert.Equal(RestAPIResults.REST_API_SUCCESS, result(observer.Wait("onRestLoginResult"), 0));
            UserProfile profile = (UserProfile)observer.Wait("onRestUserProfileChanged")[0];
            Assert.Equal("Carol", profile.displayName);
            Assert.Equal("86-" + number, profile.cellPhone);
        }

        [Fact]
        public void Register_ErrorPaths()
        {
            TestObserver observer = new TestObserver();
            IGalvelioService service = TestService.Create(observer);
            // With true, a number that already has an account is refused; with false, a number
            // without one is refused.
            service.restVerficationCode("+86-" + ALICE, true);
            Assert.Equal(RestAPIResults.REST_API_VERIFICATION_CODE_ERROR_ALREADY_EXISTED, result(observer.Wait("onRestGetVerficationCodeResult"), 0));
            service.restVerficationCode(newPhone(), false);
            Assert.Equal(RestAPIResults.REST_API_VERIFICATION_CODE_ERROR_NOT_REGISTERED, result(observer.Wait("onRestGetVerficationCodeResult"), 0));

            string phone = newPhone();
            service.restVerficationCode(phone, true);
            observer.Wait("onRestGetVerficationCodeResult");
            // Whichever of two six-digit strings differs from the real code is used, so the code
            // is wrong whatever the server sent.
            string wrong = cloud("GET", "/test/lastcode?phone=" + phone) == "111111" ? "222222" : "111111";
            service.restVerifyVerficationCode(phone, wrong);
            // The result names stand as the service reports them: a wrong code gives SEND_FAILED,
            // and an empty code gives AREA_CODE_NULL. Registering with the wrong code also gives
            // SEND_FAILED.
            Assert.Equal(RestAPIResults.REST_API_VERIFICATION_CODE_ERROR_SEND_FAILED, result(observer.Wait("onRestVerifyVerficationCodeResult"), 0));
            service.restVerifyVerficationCode(phone, "");
            Assert.Equal(RestAPIResults.REST_API_VERIFICATION_CODE_ERROR_AREA_CODE_NULL, result(observer.Wait("onRestVerifyVerficationCodeResult"), 0));
            service.restRegisterAccountCode(phone, "Dave", "secret4", "", wrong);
            Assert.Equal(RestAPIResults.REST_API_VERIFICATION_CODE_ERROR_SEND_FAILED, result(observer.Wait("onRestRegisterResult"), 0));
        }

        [Fact]
        public void ChangePassword_WithOldPasswordAndWithCode()
        {
            TestObserver observer = new TestObserver();
            IGalvelioService service = login(observer, BOB, "secret2");
            // The change-password event puts the new password in argument 0 and the result in
            // argument 1. A wrong old password gives the login-password error.
            service.restModifyPassword("wrong", "secret2b", "", "");
            Assert.Equal(RestAPIResults.REST_API_ERROR_LOGIN_NAME_PASSWORD_WRONG, result(observer.Wait("onRestChangedPasswordResult"), 1));
            service.restModifyPassword("secret2", "secret2b", "", "");
            object[] changed = observer.Wait("onRestChangedPasswordResult");
            Assert.Equal("secret2b", changed[0]);
            Assert.Equal(RestAPIResults.REST_API_SUCCESS, result(changed, 1));

            // Forgotten password, in the login window's form of the phone: reset with a code, which
            // also puts the seed password back.
            string phone = "+86-" + BOB;
            service.restVerficationCode(phone, false);
            Assert.Equal(RestAPIResults.REST_API_SUCCESS, result(observer.Wait("onRestGetVerficationCodeResult"), 0));
            // An empty old password, together with phone and code, selects the reset by code.
            service.restModifyPassword("", "secret2", phone, cloud("GET", "/test/lastcode?phone=" + BOB));
            Assert.Equal(RestAPIResults.REST_API_SUCCESS, result(observer.Wait("onRestChangedPasswordResult"), 1));
            // The login in the "+86-" form succeeds too, with the restored seed password.
            service.restLogin(phone, "secret2");
            Assert.Equal(RestAPIResults.REST_API_SUCCESS, result(observer.Wait("onRestLoginResult"), 0));
        }

        [Fact]
        public void EnterpriseContacts_ListTheAccounts()
        {
            TestObserver observer = new TestObserver();
            IGalvelioService service = login(observer, ALICE, "secret1");
            service.restGetEnterpriseContacts();
            object[] args = observer.Wait("onRestEnterpriseContactsResult");
            Assert.Equal(RestAPIResults.REST_API_SUCCESS, result(args, 1));
            // The accounts are read from the first enterprise's add.users array.
            UserItem[] users = ((EntContResponse)args[0]).enterprises[0].add.users;
            Assert.Contains(users, u => u.name == "Alice");
            Assert.Contains(users, u => u.name == "Bob");
        }

        [Fact]
        public void CallingAPersonContact_ItsPhoneGivesItsAppNumber()
        {
            TestObserver observer = new TestObserver();
            IGalvelioService service = login(observer, ALICE, "secret1");
            service.restGetEnterpriseContacts();
            UserItem[] users = ((EntContResponse)observer.Wait("onRestEnterpriseContactsResult")[0]).enterprises[0].add.users;
            // BOB's phone from the contact list resolves to his app number at SOFT, not to a phone
            // call.
            service.restGetCallUrlInfo(Array.Find(users, u => u.name == "Bob").phone);
            CallUrlInfoResponse info = (CallUrlInfoResponse)observer.Wait("onRestCallUrlInfo")[0];
            Assert.Equal("8100002@SOFT", info.callUrl);
        }

        [Fact]
        public void LatestVersion_KnownAndUnknownPlatform()
        {
            TestObserver observer = new TestObserver();
            IGalvelioService service = TestService.Create(observer);
            // A known platform yields its version; an unknown one yields a null payload and a
            // non-success code in argument 1.
            service.restGetLatestVersion("desktop_pc");
            Assert.Equal("3.0.0.1", ((VersionResponse)observer.Wait("onRestUpgradeEvent")[0]).versionName);
            service.restGetLatestVersion("toaster");
            object[] unknown = observer.Wait("onRestUpgradeEvent");
            Assert.Null(unknown[0]);
            Assert.NotEqual(RestAPIResults.REST_API_SUCCESS, result(unknown, 1));
        }

        [Fact]
        public void CustomConfig_ByCustomerKey_DefaultsWhenUnknown()
        {
            TestObserver observer = new TestObserver();
            IGalvelioService service = TestService.Create(observer);
            // The customer key must be set before restGetCustomConfig, which answers for the key
            // in effect. An unknown key falls back to the default service number 100100.
            service.setCustomerKey("cust-1");
            service.restGetCustomConfig();
            CustomConfigs custom = (CustomConfigs)observer.Wait("onRestCustomConfigResponse")[0];
            Assert.Equal("100200", custom.customerServiceNemo);
            Assert.False(custom.enableLive);

            service.setCustomerKey("nobody");
            service.restGetCustomConfig();
            Assert.Equal("100100", ((CustomConfigs)observer.Wait("onRestCustomConfigResponse")[0]).customerServiceNemo);
        }

        [Fact]
        public void HandsUpDownAndEndSpeaking_ReachTheMeeting()
        {
            TestObserver observer = new TestObserver();
            IGalvelioService service = login(observer, BOB, "secret2");
            // 1002@DESK is the device whose hand state is checked after each call: up, then down,
            // then muted after restEndSpeaking.
            service.restHandsup("9100001");
            waitHand("1002@DESK", "up");
            service.restHandsdown("9100001");
            waitHand("1002@DESK", "down");
            service.restEndSpeaking("9100001");
            waitHand("1002@DESK", "muted");
        }

        [Fact]
        public void SetDisplayName_RenamesTheDeviceWithoutAProfileEvent()
        {
            TestObserver observer = new TestObserver();
            IGalvelioService service = login(observer, BOB, "secret2");
            // The profile event from the login is consumed first, so it cannot be taken for one
            // caused by restSetDisplayName.
            observer.Wait("onRestUserProfileChanged");
            service.restSetDisplayName("Bob at home");
            // The settings page answers every profile event with restSetDisplayName: one here would loop.
            Assert.Throws<Xunit.Sdk.FailException>(() => observer.Wait("onRestUserProfileChanged", 2000));

            // A new observer and a second login read the name back from the device in argument 2,
            // showing the rename was stored on the server.
            TestObserver again = new TestObserver();
            login(again, BOB, "secret2");
            Assert.Equal("Bob at home", ((UserDevice)again.Wait("onRestUserProfileChanged")[2]).displayName);
        }

        [Fact]
        public void ModifyCloudMeeting_ListComesBackChanged_OthersRoomRefused()
        {
            TestObserver observer = new TestObserver();
            IGalvelioService service = login(observer, BOB, "secret2");
            // The first room in the list is edited. The changed list then comes back through the
            // same event with the new control password.
            CloudMeetingRoom room = ((List<CloudMeetingRoom>)observer.Wait("onRestCloudMeetingListChanged")[0])[0];
            room.meetingControlPassword = "5678";
            service.restModifyCloudMeeting(room);
            Assert.Equal("5678", ((List<CloudMeetingRoom>)observer.Wait("onRestCloudMeetingListChanged")[0])[0].meetingControlPassword);

            // Room id 3001 is refused for BOB with a null list and REST_API_PERMISSIONDENIED.
            room.id = "3001";
            service.restModifyCloudMeeting(room);
            object[] refused = observer.Wait("onRestCloudMeetingListChanged");
            Assert.Null(refused[0]);
            Assert.Equal(RestAPIResults.REST_API_PERMISSIONDENIED, result(refused, 1));
        }

        [Fact]
        public void RecordAuthAndChargeStorage()
        {
            TestObserver observer = new TestObserver();
            IGalvelioService service = login(observer, ALICE, "secret1");
            service.restCheckRecordAuth("9100001");
            RecordAuthor author = (RecordAuthor)observer.Wait("onRestRecordAuthResult")[0];
            Assert.True(author.authorize);
            // The recording URL from the authorization result is what the storage check is given.
            service.restCheckChargeStorage(author.recordingUrl);
            ChargeStorage storage = (ChargeStorage)observer.Wait("onRestChargeStorageResult")[0];
            Assert.True(storage.available);
            Assert.True(storage.used < storage.total);

            // Room 9100002 is not authorized for ALICE.
            service.restCheckRecordAuth("9100002");
            Assert.False(((RecordAuthor)observer.Wait("onRestRecordAuthResult")[0]).authorize);
        }

        [Fact]
        public void BindEmail_FormatCheckThenBind_TakenEmailRefused()
        {
            TestObserver observer = new TestObserver();
            IGalvelioService service = login(observer, BOB, "secret2");
            // A random suffix keeps the address from clashing with one bound earlier. The format
            // check takes the address as Base64 of its UTF-8 bytes, while restBindEmail takes it
            // plain.
            string email = "bob" + new Random().Next(100000) + "@example.com";
            service.restCheckRegisterFormat(0, Convert.ToBase64String(Encoding.UTF8.GetBytes(email)));
            Assert.Equal(RestAPIResults.REST_API_SUCCESS, result(observer.Wait("onRestCheckRegisterFormatResult"), 0));
            service.restBindEmail(email);
            Assert.Equal(RestAPIResults.REST_API_SUCCESS, result(observer.Wait("onRestBindEmailResult"), 0));

            // ALICE's address is refused for BOB by both the format check and the bind. The next
            // test shows it is accepted for ALICE herself.
            service.restCheckRegisterFormat(0, Convert.ToBase64String(Encoding.UTF8.GetBytes("alice@example.com")));
            Assert.Equal(RestAPIResults.REST_API_VERIFICATION_EMAIL_EXIST, result(observer.Wait("onRestCheckRegisterFormatResult"), 0));
            service.restBindEmail("alice@example.com");
            Assert.Equal(RestAPIResults.REST_API_VERIFICATION_EMAIL_EXIST, result(observer.Wait("onRestBindEmailResult"), 0));
        }

        [Fact]
        public void CheckRegisterFormat_OwnEmailIsNotInUse()
        {
            TestObserver observer = new TestObserver();
            IGalvelioService service = login(observer, ALICE, "secret1");
            // The settings page's "verify e-mail" comes after what the login fetches.
            observer.Wait("onRestServerConfigChanged");
            service.restCheckRegisterFormat(0, Convert.ToBase64String(Encoding.UTF8.GetBytes("alice@example.com")));
            Assert.Equal(RestAPIResults.REST_API_SUCCESS, result(observer.Wait("onRestCheckRegisterFormatResult"), 0));
        }

        [Fact]
        public void CheckWssTime_ReportsAClockFarFromTheServers()
        {
            TestObserver observer = new TestObserver();
            IGalvelioService service = TestService.Create(observer);
            // The server clock moves 1440 minutes ahead. The finally block puts it back even when
            // Wait fails, so later tests see a normal clock.
            cloud("POST", "/test/clock?offsetMinutes=1440");
            try
            {
                service.restCheckWssTime();
                observer.Wait("onRestLocalTimeError");
            }
            finally
            {
                cloud("POST", "/test/clock?offsetMinutes=0");
            }
        }

        [Fact]
        public void RoomLoginAndLogout_ForBruce()
        {
            TestObserver observer = new TestObserver();
            // The BRUCE device type uses the room login. The room id arrives as a boxed long, so
            // 6001L is needed: a boxed int would not equal it.
            IGalvelioService service = TestService.Create(observer, WinDeviceType.BRUCE);
            service.restGalvelioRoomlogin("BRUCE-SN-1", "bruce");
            Assert.Equal(6001L, observer.Wait("onRestNemoRoomLoginResult")[0]);
            Assert.Equal("8200001", observer.Wait("onRestNemoNumberChanged")[0]);
            observer.Wait("onRestServerConfigChanged");
            service.restGalvelioRoomlogout("BRUCE-SN-1");
            Assert.Equal(RestAPIResults.REST_API_SUCCESS, result(observer.Wait("onRestLogoutResult"), 0));

            // An unknown serial number reports room id 0.
            service.restGalvelioRoomlogin("NO-SUCH-SN", "bruce");
            Assert.Equal(0L, observer.Wait("onRestNemoRoomLoginResult")[0]);
        }

        [Fact]
        public void AppSdk_UserLoginConferenceCallInfoLogout()
        {
            TestObserver observer = new TestObserver();
            IGalvelioService service = TestService.Create(observer, WinDeviceType.APPSDK);
            // The third argument is unique per run. The server's answer supplies the user name and
            // password that restSDKLogin then uses.
            service.restSDKGetUser("ext-1", "Erin", "erin-" + Guid.NewGuid().ToString("N"));
            SDKUserResponse user = (SDKUserResponse)observer.Wait("onRestSDKUserResponse")[0];
            service.restSDKLogin("ext-1", user.userName, user.password);
            Assert.Equal(RestAPIResults.REST_API_SUCCESS, result(observer.Wait("onRestLoginResult"), 0));

            SDKConferenceRequest request = new SDKConferenceRequest();
            request.meetingName = "Erin's meeting";
            request.requirePassword = true;
            service.restSDKGetConference("ext-1", request);
            SDKConferenceResponse conference = (SDKConferenceResponse)observer.Wait("onRestSDKConferenceResponse")[0];
            // requirePassword makes the server issue a password, and the call info for the new
            // number reports enablePwd and the requested meeting name.
            Assert.NotEmpty(conference.password);
            service.restSDKGetCallUrlInfo(conference.meetingNumber);
            CallUrlInfoResponse info = (CallUrlInfoResponse)observer.Wait("onRestCallUrlInfo")[0];
            Assert.Equal("Erin's meeting", info.displayName);
            Assert.True(info.enablePwd);

            service.restSDKLogout();
            Assert.Equal(RestAPIResults.REST_API_SUCCESS, result(observer.Wait("onRestLogoutResult"), 0));
            // After logout, a wrong password for the same SDK user gives the login-password error.
            service.restSDKLogin("ext-1", user.userName, "wrong");
            Assert.Equal(RestAPIResults.REST_API_ERROR_LOGIN_NAME_PASSWORD_WRONG, result(observer.Wait("onRestLoginResult"), 0));
        }

        [Fact]
        public void ProvisionAndDeviceConfig()
        {
            TestObserver observer = new TestObserver();
            IGalvelioService service = login(observer, ALICE, "secret1");
            // Provisioning is returned directly rather than through an event.
            Assert.Equal("1280x720", service.restGetProvision().txResolution);

            // The device config from the login is consumed first, so the next wait sees the one
            // restSetDeviceConfig returns; the setting is sent as JSON text.
            observer.Wait("onRestDeviceConfigResponse");
            service.restSetDeviceConfig("{\"autoAnswer\":\"on\"}");
            Assert.Equal("on", ((DeviceConfigs)observer.Wait("onRestDeviceConfigResponse")[0]).config.autoAnswer);
        }

        [Fact]
        public void Login_WrongPasswordUnknownUserAndNoServer()
        {
            TestObserver observer = new TestObserver();
            IGalvelioService service = TestService.Create(observer);
            service.restLogin(ALICE, "wrong");
            Assert.Equal(RestAPIResults.REST_API_ERROR_LOGIN_NAME_PASSWORD_WRONG, result(observer.Wait("onRestLoginResult"), 0));
            service.restLogin("13899999999", "secret1");
            Assert.Equal(RestAPIResults.REST_API_ERROR_LOGIN_USER_NO_EXIST, result(observer.Wait("onRestLoginResult"), 0));

            // Nothing listens on port 1: a network error, and the custom config still comes.
            service.setServerAddress("localhost:1");
            // The same service now targets the port-1 address and reports REST_API_NETWORK_ERROR.
            service.restLogin(ALICE, "secret1");
            Assert.Equal(RestAPIResults.REST_API_NETWORK_ERROR, result(observer.Wait("onRestLoginResult"), 0));
            service.restGetCustomConfig();
            // The default service number 100100 comes back here, the same value an unknown
            // customer key gets.
            Assert.Equal("100100", ((CustomConfigs)observer.Wait("onRestCustomConfigResponse")[0]).customerServiceNemo);
        }
    }
}
