using VellaLix.Utils.Common;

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

        /// <summary>
        /// The JSON that dbUpdateProxyInfo stores and AppUIState.CheckProxyConfig reads back.
        /// </summary>
        public override string ToString()
        {
            return JsonUtil.toJson(this);
        }
    }
}
