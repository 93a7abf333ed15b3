/*
 * Records each INemoServiceObserver callback, from whichever thread raises it, as a name and an
 * argument array in one list guarded by a lock on that list. It lets a test thread block until a
 * chosen callback arrives. R appends a record and wakes all waiters. Wait finds the oldest untaken
 * record of a name and marks it taken, so no record is ever returned twice, and otherwise sleeps
 * on the monitor until a new record or the deadline. Records are never removed, so Seen also
 * counts records already taken, and a timeout message lists everything recorded so far.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Media.Imaging;
using WinRTCSDK;
using VellaLix.Module.RestAPI;
using VellaLix.Module.WebSocket;
using VellaLix.Service;
using VellaLix.Service.Types;
using Xunit;

namespace VellaLix.Tests
{
    /// <summary>
    /// The caller's side of the service in the tests, as AppUIState is in the program: it records
    /// every callback as its name and arguments.
    /// </summary>
    public class TestObserver : INemoServiceObserver
    {
        /// <summary>
        /// One recorded callback. Name is the callback's method name as written in its R call, Args
        /// are its parameters in order, and Taken becomes true once Wait has returned this record.
        /// </summary>
        private class Call
        {
            public string Name;
            public object[] Args;
            public bool Taken;
        }

        /// <summary>
        /// This list also serves as the monitor for Wait and R. Every read and write of it, and of
        /// the records' Taken flags, happens inside lock (mCalls).
        /// </summary>
        private readonly List<Call> mCalls = new List<Call>();

        /// <summary>
        /// The next not-yet-taken call of that name, its arguments; fails the test on timeout.
        /// </summary>
        public object[] Wait(string callback, int timeoutMs = 15000)
        {
            // The deadline is fixed once, so wake-ups caused by unrelated callbacks do not extend
            // the wait. It uses DateTime.Now, so a change of the system clock moves it too.
            DateTime end = DateTime.Now.AddMilliseconds(timeoutMs);
            lock (mCalls)
            {
                while (true)
                {
                    // Find returns the first match in insertion order. With two onCallStateChanged
                    // records, say SETUP then DIALING, the first Wait gets SETUP and the second
                    // gets DIALING.
                    Call call = mCalls.Find(c => c.Name == callback && !c.Taken);
                    if (call != null)
                    {
                        // The record is marked rather than removed, which keeps it for Seen and
                        // for the timeout message.
                        call.Taken = true;
                        return call.Args;
                    }
                    TimeSpan left = end - DateTime.Now;
                    // For example, with timeoutMs 15000 and no matching record, left drops to zero
                    // or below after about 15 seconds. Assert.Fail then throws, and the lock is
                    // released as the exception leaves the lock block.
                    if (left <= TimeSpan.Zero)
                    {
                        // Every recorded name, taken or not, in arrival order, shows whether the
                        // callback was missing or only came under another name.
                        Assert.Fail("no " + callback + " within " + timeoutMs + " ms; seen: " + string.Join(", ", mCalls.ConvertAll(c => c.Name)));
                    }
                    // Monitor.Wait releases the lock so R can add records. It returns on a pulse
                    // or once left has passed, and the loop then searches again and recomputes
                    // what time is left, so any wake-up that finds no match just waits again.
                    Monitor.Wait(mCalls, left);
                }
            }
        }

        /// <summary>
        /// True if any callback of that name was recorded, whether taken or not. It neither waits
        /// nor marks anything taken.
        /// </summary>
        public bool Seen(string callback)
        {
            lock (mCalls)
            {
                return mCalls.Exists(c => c.Name == callback);
            }
        }

        /// <summary>
        /// params collects the arguments, so a callback with no parameters records an empty array,
        /// never null. Value-type arguments such as ints, bools and enums are boxed here.
        /// </summary>
        private void R(string name, params object[] args)
        {
            lock (mCalls)
            {
                mCalls.Add(new Call { Name = name, Args = args });
                // PulseAll wakes every waiting thread, because waiters may be looking for
                // different names and a single pulse could wake the wrong one.
                Monitor.PulseAll(mCalls);
            }
        }

        /// <summary>
        /// Each callback records its own name and its parameters in declaration order, so
        /// Wait(name)[i] is the i-th parameter, and nothing else is done on the calling thread.
        /// </summary>
        public void onRestLoginResult(RestAPIResults result) { R("onRestLoginResult", result); }
        public void onRestLogoutResult(RestAPIResults result) { R("onRestLogoutResult", result); }
        public void onRestNemoRoomLoginResult(long deviceId) { R("onRestNemoRoomLoginResult", deviceId); }
        public void onRestUserProfileChanged(UserProfile userProfile, bool isEnterprise, UserDevice userDevice) { R("onRestUserProfileChanged", userProfile, isEnterprise, userDevice); }
        public void onRestNemoNumberChanged(string number, RestAPIResults result) { R("onRestNemoNumberChanged", number, result); }
        public void onRestUserDeviceListChanged(List<UserDevice> devices, RestAPIResults result) { R("onRestUserDeviceListChanged", devices, result); }
        public void onRestCloudMeetingListChanged(List<CloudMeetingRoom> rooms, RestAPIResults result) { R("onRestCloudMeetingListChanged", rooms, result); }
        public void onRestCallUrlInfo(CallUrlInfoResponse urlInfo, RestAPIResults result) { R("onRestCallUrlInfo", urlInfo, result); }
        public void onRestValidatePasswordResult(RestAPIResults result) { R("onRestValidatePasswordResult", result); }
        public void onRestEnterpriseContactsResult(EntContResponse enterpriseContacts, RestAPIResults result) { R("onRestEnterpriseContactsResult", enterpriseContacts, result); }
        public void onRestRecordAuthResult(RecordAuthor recordAuthor, RestAPIResults result) { R("onRestRecordAuthResult", recordAuthor, result); }
        public void onRestChargeStorageResult(ChargeStorage chargeStorage, RestAPIResults result) { R("onRestChargeStorageResult", chargeStorage, result); }
        public void onRestLocalTimeError(RestAPIResults result) { R("onRestLocalTimeError", result); }
        public void onRestChangedPasswordResult(string newPass, RestAPIResults result) { R("onRestChangedPasswordResult", newPass, result); }
        public void onRestVerifyVerficationCodeResult(RestAPIResults result) { R("onRestVerifyVerficationCodeResult", result); }
        public void onRestGetVerficationCodeResult(RestAPIResults result) { R("onRestGetVerficationCodeResult", result); }
        public void onRestRegisterResult(RestAPIResults result) { R("onRestRegisterResult", result); }
        public void onRestBindEmailResult(RestAPIResults result) { R("onRestBindEmailResult", result); }
        public void onRestCheckRegisterFormatResult(RestAPIResults result) { R("onRestCheckRegisterFormatResult", result); }
        public void onRestUpgradeEvent(VersionResponse version, RestAPIResults result) { R("onRestUpgradeEvent", version, result); }
        /// <summary>
        /// LoggedIn and the tests wait on this record after sign-in; only its arrival is used, not
        /// the config object.
        /// </summary>
        public void onRestServerConfigChanged(ServerConfigResponse serverConfig) { R("onRestServerConfigChanged", serverConfig); }
        public void onRestHtml5UrlChanged(Html5Urls h5Urls) { R("onRestHtml5UrlChanged", h5Urls); }
        public void onRestDeviceConfigResponse(DeviceConfigs devConfig) { R("onRestDeviceConfigResponse", devConfig); }
        public void onRestCustomConfigResponse(CustomConfigs customCfg) { R("onRestCustomConfigResponse", customCfg); }
        public void onRestSDKUserResponse(SDKUserResponse resp, RestAPIResults err) { R("onRestSDKUserResponse", resp, err); }
        public void onRestSDKConferenceResponse(SDKConferenceResponse resp, RestAPIResults err) { R("onRestSDKConferenceResponse", resp, err); }
        public void onDBGetLoginUserListResult(List<DBLoginUserInfo> userList) { R("onDBGetLoginUserListResult", userList); }
        public void onDBGetLoginUserResult(DBLoginUserInfo userInfo) { R("onDBGetLoginUserResult", userInfo); }
        public void onDBScheduleInfoListResult(List<DBScheduleInfo> scheduleInfoList) { R("onDBScheduleInfoListResult", scheduleInfoList); }
        public void onDBGetCallRecordInfoListResult(List<DBCallRecordInfo> callRecordList) { R("onDBGetCallRecordInfoListResult", callRecordList); }
        /// <summary>
        /// Recorded as [bool result, int errorCode]. A test compares the boxed errorCode with 200
        /// through object equality, which matches because both are ints.
        /// </summary>
        public void onLogUploadResult(bool result, int errorCode) { R("onLogUploadResult", result, errorCode); }
        public void onContentSendLargeDelayDetected(long sendDelay) { R("onContentSendLargeDelayDetected", sendDelay); }
        public void onContentFrameReady(BitmapSource bs) { R("onContentFrameReady", bs); }
        public void onWhiteboardServerConnChanged(WSConnectionStatus status) { R("onWhiteboardServerConnChanged", status); }
        /// <summary>
        /// width and height are boxed ints at [0] and [1], which the whiteboard test compares with
        /// 1280 and 720.
        /// </summary>
        public void onWhiteboardOpened(int width, int height) { R("onWhiteboardOpened", width, height); }
        public void onWhiteboardClosed() { R("onWhiteboardClosed"); }
        /// <summary>
        /// The DrawLineResponseData object itself is stored, and the test casts [0] back to it to
        /// read its id and points.
        /// </summary>
        public void onWhiteboardLineDrawed(DrawLineResponseData data) { R("onWhiteboardLineDrawed", data); }
        public void onWhiteboardAllLinesCleared() { R("onWhiteboardAllLinesCleared"); }
        /// <summary>
        /// The WSConnectionStatus object is stored as received. The push tests cast [0] to read
        /// IsConnected, LocalIP and ErrorCode.
        /// </summary>
        public void onAccessServerConnChanged(WSConnectionStatus status) { R("onAccessServerConnChanged", status); }
        public void onAccessServerCallMsgReceived(string callMsg) { R("onAccessServerCallMsgReceived", callMsg); }
        public void onAccessServerValidateMailSuccessed() { R("onAccessServerValidateMailSuccessed"); }
        public void onAccessServerDeviceConfigChangedNotify(DeviceConfigs configs) { R("onAccessServerDeviceConfigChangedNotify", configs); }
        public void onAccessServerUserDeviceChanged(DeviceUpdateOp type, UserDevice device) { R("onAccessServerUserDeviceChanged", type, device); }
        /// <summary>
        /// Recorded as [ScheduledEvent, ScheduledEventType], the order the schedule push test
        /// indexes.
        /// </summary>
        public void onAccessServerScheduleEventNotify(ScheduledEvent scheduleEvent, ScheduledEventType type) { R("onAccessServerScheduleEventNotify", scheduleEvent, type); }
        public void onAccessServerScheduleMeetingNotify(ScheduleMeetingContent smContent, ScheduledMeetingMsgType type) { R("onAccessServerScheduleMeetingNotify", smContent, type); }
        public void onAccessServerInviteCallNotify(CallUrlInfoResponse callInfo) { R("onAccessServerInviteCallNotify", callInfo); }
        public void onAccessServerRebootNotify() { R("onAccessServerRebootNotify"); }
        public void onAccessServerUpgradeNotify() { R("onAccessServerUpgradeNotify"); }
        public void onAccessServerRecordControlNotify(bool isStart) { R("onAccessServerRecordControlNotify", isStart); }
        public void onAccessServerContentControlNotify(bool isStart) { R("onAccessServerContentControlNotify", isStart); }
        public void onAccessServerCaptionNotify(CaptionNotify caption) { R("onAccessServerCaptionNotify", caption); }
        public void onAccessServerHandDownNotify() { R("onAccessServerHandDownNotify"); }
        public void onCallException(CallExceptionInfoManaged info) { R("onCallException", info); }
        /// <summary>
        /// NextCallState in the service tests casts [0] of this record, so every call state flows
        /// through here.
        /// </summary>
        public void onCallStateChanged(CallStateChangedInfoManaged info) { R("onCallStateChanged", info); }
        public void onRecordingStateChanged(RecordStateChangedManaged info) { R("onRecordingStateChanged", info); }
        public void onRecordingStateNotification(RecordStateNotifyManaged info) { R("onRecordingStateNotification", info); }
        public void onIMNotification(IMNotificationManaged info) { R("onIMNotification", info); }
        public void onIncommingCall(IncomingCallInfoManaged info) { R("onIncommingCall", info); }
        public void onVideoInputException(VideoExceptionInfoManaged info) { R("onVideoInputException", info); }
        public void onConfCall(IncomingCallInfoManaged info) { R("onConfCall", info); }
        public void onConfereeStateChanged(ConfereeStateInfoManaged info) { R("onConfereeStateChanged", info); }
        public void onCallEventReport(CallEventReportInfoManaged info) { R("onCallEventReport", info); }
        public void onCallReplace(CallReplaceInfoManaged info) { R("onCallReplace", info); }
        public void onContentStateChanged(ContentStateInfoManaged info) { R("onContentStateChanged", info); }
        public void onWhiteboardStateChanged(WhiteboardStateInfoManaged info) { R("onWhiteboardStateChanged", info); }
        public void onConfMgmtStateChanged(ConfMgmtInfoManaged info) { R("onConfMgmtStateChanged", info); }
        public void onVideoStreamRequested(VideoStreamRequestInfoManaged info) { R("onVideoStreamRequested", info); }
        public void onVideoStreamReleased(SourceIDInfoManaged info) { R("onVideoStreamReleased", info); }
        public void onAudioStreamRequested(SourceIDInfoManaged info) { R("onAudioStreamRequested", info); }
        public void onAudioStreamReleased(SourceIDInfoManaged info) { R("onAudioStreamReleased", info); }
        public void onLayoutChanged(LayoutChangedInfoManaged info) { R("onLayoutChanged", info); }
        public void onRosterChanged(RosterInfoManaged rosterInfo) { R("onRosterChanged", rosterInfo); }
        public void onMicArrayBestMicChanged(MicArrayBestMicInfoManaged info) { R("onMicArrayBestMicChanged", info); }
        public void onUdpBlockReport() { R("onUdpBlockReport"); }
        public void onStartMotor(CameraOperateManaged info) { R("onStartMotor", info); }
        public void onStopMotor() { R("onStopMotor"); }
        public void onStopTiltCamera() { R("onStopTiltCamera"); }
        public void onStopZoom() { R("onStopZoom"); }
        public void onMediaFileEvent(MediaFileEventArgMananged arg) { R("onMediaFileEvent", arg); }
        /// <summary>
        /// Four arguments in order: callIndex at [0], state at [1], mode at [2] and reason at [3].
        /// </summary>
        public void onDualStreamStateChanged(int callIndex, DualStreamStateManaged state, DualStreamModeManaged mode, DualStreamReasonManaged reason) { R("onDualStreamStateChanged", callIndex, state, mode, reason); }
        public void onAudioVolumeChanged(MediaDevTypeManaged type, bool changedBySelf) { R("onAudioVolumeChanged", type, changedBySelf); }
        public void onMediaDeviceChanged(MediaDevEventParamManaged evtParam) { R("onMediaDeviceChanged", evtParam); }
        public void onCameraCardHasContent(bool hasContent) { R("onCameraCardHasContent", hasContent); }
        public void onMicConnectionStatusChanged(MicConnectionStatusManaged statusParam) { R("onMicConnectionStatusChanged", statusParam); }
        /// <summary>
        /// Two-argument device callbacks keep the event first and its parameter second, matching
        /// the interface's parameter order.
        /// </summary>
        public void onVideoCaptureEvent(VideoCaptureDevEventManaged evt, VideoCaptureDevEventParamManaged param) { R("onVideoCaptureEvent", evt, param); }
    }
}
