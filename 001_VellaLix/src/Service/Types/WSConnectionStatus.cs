namespace VellaLix.Service.Types
{
    /// <summary>
    /// State of a websocket channel (push or whiteboard). ErrorCode carries the server's refusal
    /// when the server closed the session.
    /// </summary>
    public class WSConnectionStatus
    {
        public bool IsConnected;
        public WSError ErrorCode = WSError.E_NOERROR;
        public string LocalIP = string.Empty;
    }
}
