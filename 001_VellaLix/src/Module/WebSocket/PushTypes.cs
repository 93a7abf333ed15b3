namespace VellaLix.Module.WebSocket
{
    /// <summary>
    /// The envelope of every message on the push and whiteboard channels:
    /// {"type":"...","content":...}.
    /// </summary>
    public class WSMessage
    {
        public string type;
        public object content;
    }

    public class ScheduledEvent
    {
        public string id;
        public string title;
        public string meetingRoomNumber;
        public string password;
    }

    public enum ScheduledEventType
    {
        STARTED,
        UPCOMING_CREATED,
        UPCOMING_UPDATED,
        UPCOMING_AGENDA_UPDATED
    }

    /// <summary>
    /// No caller reads a field of the scheduled-meeting message yet.
    /// </summary>
    public class ScheduleMeetingContent
    {
    }

    public enum ScheduledMeetingMsgType
    {
    }

    /// <summary>
    /// A caption the meeting shows during the call.
    /// </summary>
    public class CaptionNotify
    {
        public string content;
    }
}
