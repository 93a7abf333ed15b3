/*
 * Drives an IGalvelioService through end-to-end scenarios and checks the callbacks it raises on a
 * TestObserver, with each test building its own service and observer. The helpers sign in
 * (LoggedIn), start a call and take its first state (Call, NextCallState), and open a second,
 * independent client against TestService.Server (Open, Receive), so a test can act as another
 * device or participant. TestObserver.Wait hands out callbacks of one name oldest first, so each
 * test waits for events in the order the service should raise them. An event that never arrives
 * fails the test when the wait times out.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Newtonsoft.Json.Linq;
using WinRTCSDK;
using VellaLix.Module.RestAPI;
using VellaLix.Module.WebSocket;
using VellaLix.Service;
using VellaLix.Service.Types;
using Xunit;

namespace VellaLix.Tests
{
    /// <summary>
    /// Calls, log upload, push, whiteboard, dual stream and shutdown, from IGalvelioService to the
    /// observer, against the engine and cloud stand-ins.
    /// </summary>
    public class ServiceTests
    {
        /// <summary>
        /// Every service in these tests signs in with this account. Open reuses it with the same
        /// password to make a second sign-in of the same user.
        /// </summary>
        private const string ALICE = "13800000001";

        /// <summary>
        /// Returns only after both the login result and the server config callback have arrived, so
        /// later steps such as accessServerConnect or log upload start with the config already
        /// received. A null appDataPath is passed on to TestService.Create as it is.
        /// </summary>
        private static IGalvelioService LoggedIn(TestObserver observer, string appDataPath = null)
        {
            IGalvelioService service = TestService.Create(observer, WinDeviceType.PC_CLIENT, appDataPath);
            service.restLogin(ALICE, "secret1");
            // Wait returns the callback's arguments in parameter order, so [0] is the
            // RestAPIResults given to onRestLoginResult.
            Assert.Equal(RestAPIResults.REST_API_SUCCESS, observer.Wait("onRestLoginResult")[0]);
            // Only the arrival matters here; the config argument is discarded.
            observer.Wait("onRestServerConfigChanged");
            return service;
        }

        /// <summary>
        /// Each call takes the oldest onCallStateChanged not yet taken, so repeated calls walk the
        /// states in the order they were raised, for example SETUP, DIALING, then LINE_CONNECTED in
        /// MakeCallAndHangUp.
        /// </summary>
        private static CallStateChangedInfoManaged NextCallState(TestObserver observer)
        {
            return (CallStateChangedInfoManaged)observer.Wait("onCallStateChanged")[0];
        }

        /// <summary>
        /// Dials a fixed number in audio-video mode and takes only the first state, which must be
        /// CALL_SETUP. Later states stay queued in the observer for the caller to check. The
        /// returned callIndex names the call for the idle check, the whiteboard and the dual
        /// stream.
        /// </summary>
        private static int Call(IGalvelioService service, TestObserver observer)
        {
            service.makeCall("9100001", CallModeManaged.CallModeAudioVideo, "", "");
            CallStateChangedInfoManaged setup = NextCallState(observer);
            Assert.Equal(CallStateManaged.CALL_SETUP, setup.state);
            return setup.callIndex;
        }

        /// <summary>
        /// The test's own client of the stand-in: a login of its own and a websocket with that key.
        /// </summary>
        private static ClientWebSocket Open(string path, string account, string password)
        {
            // The body is built by string concatenation, so account and password must not contain
            // quotes or backslashes. deviceType 5 is sent as it stands.
            string body = "{\"account\":\"" + account + "\",\"password\":\"" + password + "\",\"deviceType\":5}";
            WebClient web = new WebClient();
            web.Headers[HttpRequestHeader.ContentType] = "application/json";
            // This HTTPS sign-in gives the test's client its own securityKey, separate from the
            // service's session.
            string reply = web.UploadString("https://" + TestService.Server + "/api/rest/v3/en/login", body);
            string key = (string)JObject.Parse(reply)["securityKey"];
            ClientWebSocket socket = new ClientWebSocket();
            // The key and device type travel in the query string. Wait blocks until the handshake
            // ends and rethrows a failed connect wrapped in an AggregateException.
            socket.ConnectAsync(new Uri("wss://" + TestService.Server + path + "?securityKey=" + key + "&deviceType=5"), CancellationToken.None).Wait();
            return socket;
        }

        /// <summary>
        /// Expects each message to arrive in a single receive of at most 64 KiB. EndOfMessage is
        /// not checked; only the bytes of that one receive are decoded as UTF-8 and parsed.
        /// </summary>
        private static JObject Receive(ClientWebSocket socket)
        {
            byte[] buffer = new byte[64 * 1024];
            Task<WebSocketReceiveResult> receive = socket.ReceiveAsync(new ArraySegment<byte>(buffer), CancellationToken.None);
            // After 15 seconds with nothing received, the test fails and the pending receive is
            // left running.
            Assert.True(receive.Wait(15000), "nothing received");
            return JObject.Parse(Encoding.UTF8.GetString(buffer, 0, receive.Result.Count));
        }

        [Fact]
        public void MakeCallAndHangUp()
        {
            TestObserver observer = new TestObserver();
            // No sign-in comes first; the call is placed on a service that has only been created.
            IGalvelioService service = TestService.Create(observer);

            int callIndex = Call(service, observer);
            // The states are checked in arrival order, because each NextCallState takes the oldest
            // untaken one.
            Assert.Equal(CallStateManaged.CALL_DIALING, NextCallState(observer).state);
            Assert.Equal(CallStateManaged.CALL_LINE_CONNECTED, NextCallState(observer).state);

            // The reason string given to dropCall must come back as it is in the CALL_IDLE info,
            // for the same callIndex that CALL_SETUP reported.
            service.dropCall("CANCEL");
            CallStateChangedInfoManaged idle = NextCallState(observer);
            Assert.Equal(CallStateManaged.CALL_IDLE, idle.state);
            Assert.Equal(callIndex, idle.callIndex);
            Assert.Equal("CANCEL", idle.reason);
        }

        [Fact]
        public void UploadLog()
        {
            TestObserver observer = new TestObserver();
            // A fresh folder under the temp path for each run, so no log or dump from another test
            // or run is picked up.
            string appData = Path.Combine(Path.GetTempPath(), "vellalix-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(appData, "log"));
            // The log folder must hold a file for the upload to send.
            File.WriteAllText(Path.Combine(appData, "log", "client.log"), "a log line");
            IGalvelioService service = LoggedIn(observer, appData);
            // The log server is updated after sign-in and before the feedback upload is requested.
            service.logMgrUpdateLogServer();

            service.restUploadLog("feedback");

            // The arguments are (result, errorCode); success must come with code 200.
            object[] result = observer.Wait("onLogUploadResult");
            Assert.True((bool)result[0]);
            Assert.Equal(200, result[1]);
        }

        [Fact]
        public void CrashUploadMarksOnlyTheDumpsItSent()
        {
            TestObserver observer = new TestObserver();
            string appData = Path.Combine(Path.GetTempPath(), "vellalix-" + Guid.NewGuid().ToString("N"));
            string logFolder = Path.Combine(appData, "log");
            Directory.CreateDirectory(Path.Combine(logFolder, "old"));
            File.WriteAllText(Path.Combine(logFolder, "client.log"), "a log line");
            // This top-level dump is expected to be sent and then to exist as crash_upload.dmp.
            File.WriteAllText(Path.Combine(logFolder, "crash.dmp"), "a dump");
            // Only the top level of the log folder is packed.
            File.WriteAllText(Path.Combine(logFolder, "old", "earlier.dmp"), "a dump");
            IGalvelioService service = LoggedIn(observer, appData);

            // restUploadLog is never called here, so this call alone must trigger an upload once a
            // dump lies in the folder.
            service.logMgrUpdateLogServer();

            Assert.True((bool)observer.Wait("onLogUploadResult")[0]);
            Assert.True(File.Exists(Path.Combine(logFolder, "crash_upload.dmp")));
            // The nested dump must still sit under its own name, untouched.
            Assert.True(File.Exists(Path.Combine(logFolder, "old", "earlier.dmp")));
        }

        [Fact]
        public void PushConnectsAndIsKickedOutBySecondLogin()
        {
            TestObserver observer = new TestObserver();
            IGalvelioService service = LoggedIn(observer);

            service.accessServerConnect();
            // The first status after connecting must report connected with a non-empty local IP.
            WSConnectionStatus status = (WSConnectionStatus)observer.Wait("onAccessServerConnChanged")[0];
            Assert.True(status.IsConnected);
            Assert.NotEqual(string.Empty, status.LocalIP);

            // A second sign-in of ALICE from another client must turn the service's open push
            // connection into a disconnected status with E_LOGIN_FROM_OTHER_DEVICE. The using
            // block closes that client after the check.
            using (Open("/websocket/message", ALICE, "secret1"))
            {
                status = (WSConnectionStatus)observer.Wait("onAccessServerConnChanged")[0];
                Assert.False(status.IsConnected);
                Assert.Equal(WSError.E_LOGIN_FROM_OTHER_DEVICE, status.ErrorCode);
            }
        }

        [Fact]
        public void ProxySwitchedOff_SignInAndPushReachTheCloud()
        {
            TestObserver observer = new TestObserver();
            IGalvelioService service = TestService.Create(observer);
            // Nothing listens on port 1; the proxy window switches a proxy off with ("", -1).
            service.setWebProxy("localhost", 1);
            // Both the REST sign-in and the push websocket below must then go out directly.
            service.setWebProxy(string.Empty, -1);

            service.restLogin(ALICE, "secret1");
            Assert.Equal(RestAPIResults.REST_API_SUCCESS, observer.Wait("onRestLoginResult")[0]);
            observer.Wait("onRestServerConfigChanged");
            service.accessServerConnect();
            Assert.True(((WSConnectionStatus)observer.Wait("onAccessServerConnChanged")[0]).IsConnected);
        }

        [Fact]
        public void PushedScheduleEventReachesTheObserver()
        {
            TestObserver observer = new TestObserver();
            IGalvelioService service = LoggedIn(observer);
            service.accessServerConnect();
            // The push channel must be connected before the message is posted, or there is nothing
            // to deliver it on.
            Assert.True(((WSConnectionStatus)observer.Wait("onAccessServerConnChanged")[0]).IsConnected);

            // Sent as a meeting's host would, once the stand-in holds the connection.
            string message = "{\"type\":\"scheduleEvent\",\"content\":{\"event\":{\"id\":\"ev-1\",\"title\":\"Weekly\",\"meetingRoomNumber\":\"9100001\",\"password\":\"1234\"},\"eventType\":\"STARTED\"}}";
            WebClient web = new WebClient();
            // The test server's push endpoint answers "0" until it holds the connection for
            // id=1001. The loop retries every 100 ms, up to 50 times (about 5 seconds), then moves
            // on and leaves the outcome to Wait's timeout.
            for (int i = 0; i < 50 && web.UploadString("https://" + TestService.Server + "/test/push?id=1001", message) == "0"; i++)
            {
                Thread.Sleep(100);
            }
            // Arguments are (ScheduledEvent, ScheduledEventType); the room number and STARTED must
            // survive the trip from the pushed JSON.
            object[] notified = observer.Wait("onAccessServerScheduleEventNotify");
            Assert.Equal("9100001", ((ScheduledEvent)notified[0]).meetingRoomNumber);
            Assert.Equal(ScheduledEventType.STARTED, notified[1]);
        }

        [Fact]
        public void WhiteboardLinesReachTheOtherSide()
        {
            TestObserver observer = new TestObserver();
            IGalvelioService service = LoggedIn(observer);
            int callIndex = Call(service, observer);

            // The second client joins board wb-1 before the service opens it, so it is already
            // listening when the first line is sent.
            using (ClientWebSocket bob = Open("/whiteboard/wb-1", "13800000002", "secret2"))
            {
                // The id in the JSON picks the board, and the width and height come back through
                // onWhiteboardOpened.
                service.startWhiteboard(callIndex, "{\"id\":\"wb-1\",\"width\":1280,\"height\":720}");
                object[] opened = observer.Wait("onWhiteboardOpened");
                Assert.Equal(1280, opened[0]);
                Assert.Equal(720, opened[1]);

                // A one-point red line must reach the other client as a "line" message, with its
                // points under content.p and its color under content.c.
                service.startDrawing("#FF0000FF", 3, new List<Point> { new Point(10, 20) });
                JObject line = Receive(bob);
                Assert.Equal("line", (string)line["type"]);
                Assert.Equal(10.0, (double)line["content"]["p"][0]["x"]);
                Assert.Equal("#FF0000FF", (string)line["content"]["c"]);

                // The other side's line uses the same message shape, here with seq 1 and a single
                // point (5, 6).
                string bobLine = "{\"type\":\"line\",\"content\":{\"seq\":1,\"c\":\"#0000FFFF\",\"w\":2,\"p\":[{\"x\":5,\"y\":6}]}}";
                bob.SendAsync(new ArraySegment<byte>(Encoding.UTF8.GetBytes(bobLine)), WebSocketMessageType.Text, true, CancellationToken.None).Wait();
                DrawLineResponseData drawn = (DrawLineResponseData)observer.Wait("onWhiteboardLineDrawed")[0];
                // A line drawn by the other side must reach the observer with an id ending in
                // "@DESK" and its points intact.
                Assert.EndsWith("@DESK", drawn.id);
                Assert.Equal(6.0, drawn.p[0].y);
            }
        }

        [Fact]
        public void WhiteboardClearComesBackToTheSender()
        {
            TestObserver observer = new TestObserver();
            IGalvelioService service = LoggedIn(observer);
            // With no second client joined, the clear must still come back to the sender's own
            // observer.
            service.startWhiteboard(Call(service, observer), "{\"id\":\"wb-2\",\"width\":1280,\"height\":720}");
            observer.Wait("onWhiteboardOpened");

            service.clearWhiteboard();

            observer.Wait("onWhiteboardAllLinesCleared");
        }

        [Fact]
        public void DualStreamStartReportsItsState()
        {
            TestObserver observer = new TestObserver();
            // Dual stream is started without signing in, inside a plain call.
            IGalvelioService service = TestService.Create(observer);
            int callIndex = Call(service, observer);

            service.dualStreamStart(callIndex, DualStreamModeManaged.DualStream_Both, DualStreamTypeManaged.DualStreamType_Sender);

            object[] state = observer.Wait("onDualStreamStateChanged");
            Assert.Equal(callIndex, state[0]);
            // The callback's first two arguments are the callIndex and the new state; mode and
            // reason are not checked.
            Assert.Equal(DualStreamStateManaged.DualStream_Start, state[1]);
        }

        [Fact]
        public void ShutdownEndsCleanly()
        {
            // Made here rather than by TestService, which would shut it down a second time.
            TestObserver observer = new TestObserver();
            string appData = Path.Combine(Path.GetTempPath(), "vellalix-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(appData);
            // Built directly through NemoServiceFactory, then pointed at the same server that
            // TestService uses.
            IGalvelioService service = NemoServiceFactory.createNemoService(observer, appData, false, WinDeviceType.PC_CLIENT);
            service.setServerAddress(TestService.Server);
            service.restLogin(ALICE, "secret1");
            // Only the server config is waited for; the login result stays in the observer,
            // untaken.
            observer.Wait("onRestServerConfigChanged");
            service.accessServerConnect();
            Assert.True(((WSConnectionStatus)observer.Wait("onAccessServerConnChanged")[0]).IsConnected);

            // Shutdown runs on a pool thread, so a hang fails the test after 10 seconds instead of
            // blocking the whole run.
            Assert.True(Task.Run(() => service.shutdown()).Wait(10000), "shutdown did not return");

            // A push channel left open would be kicked out by this second sign-in; closing it on
            // shutdown is no loss to report either.
            using (Open("/websocket/message", ALICE, "secret1"))
            {
                // The connected status was already taken above, so only a new
                // onAccessServerConnChanged could satisfy Wait. With none in 2 seconds, Wait calls
                // Assert.Fail, which throws the FailException this assertion expects.
                Assert.Throws<Xunit.Sdk.FailException>(() => observer.Wait("onAccessServerConnChanged", 2000));
            }
        }
    }
}
