/*
 * Lists what AccessMgr reports: one method for each pushed message type it knows, plus the
 * connection state. AccessMgr calls them on the push channel's own thread, not the thread that
 * called connect.
 */
using VellaLix.Module.RestAPI;
using VellaLix.Service.Types;

namespace VellaLix.Module.WebSocket
{
    public interface IAccessMgrCallbacks
    {
        /// <summary>
        /// Called on every connect and every loss; LocalIP is set only when IsConnected is true,
        /// ErrorCode only when it is false.
        /// </summary>
        void onAccessServerConnChanged(WSConnectionStatus status);
        void onAccessServerCallMsgReceived(string callMsg);
        void onAccessServerValidateMailSuccessed();
        void onAccessServerDeviceConfigChangedNotify(DeviceConfigs configs);
        void onAccessServerUserDeviceChanged(DeviceUpdateOp type, UserDevice device);
        void onAccessServerScheduleEventNotify(ScheduledEvent scheduleEvent, ScheduledEventType type);
        void onAccessServerScheduleMeetingNotify(ScheduleMeetingContent smContent, ScheduledMeetingMsgType type);
        void onAccessServerInviteCallNotify(CallUrlInfoResponse callInfo);
        void onAccessServerRebootNotify();
        void onAccessServerUpgradeNotify();
        void onAccessServerRecordControlNotify(bool isStart);
        void onAccessServerContentControlNotify(bool isStart);
        void onAccessServerCaptionNotify(CaptionNotify caption);
        void onAccessServerHandDownNotify();
    }
}
