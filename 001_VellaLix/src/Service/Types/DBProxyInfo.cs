namespace VellaLix.Service.Types
{
    /// <summary>
    /// The proxy settings, kept as JSON by dbUpdateProxyInfo. type/udpType 1 = proxy on.
    /// </summary>
    public class DBProxyInfo
    {
        public int type;
        public string host;
        public int port;
        public int udpType;
        public string udpHost;
        public int udpPort;
    }
}
