using log4net;

namespace VellaLix.Module.Log
{
    /// <summary>
    /// The engine's log callback: its lines go to log4net.
    /// </summary>
    public static class SdkLog
    {
        private static ILog mLogger = LogManager.GetLogger("WinRTCSDK");

        public static void log(string message)
        {
            mLogger.Info(message);
        }
    }
}
