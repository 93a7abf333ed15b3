using System;
using System.IO;
using VellaLix.Service;
using VellaLix.Service.Types;

namespace VellaLix.Tests
{
    /// <summary>
    /// Creates the service as the program does, pointed at the cloud stand-in.
    /// </summary>
    public static class TestService
    {
        private static IGalvelioService mLast;

        public static string Server
        {
            get { return "localhost:" + (Environment.GetEnvironmentVariable("CLOUD_PORT") ?? "18443"); }
        }

        /// <summary>
        /// Shuts the previous service down; a new temp folder when appDataPath is null.
        /// </summary>
        public static IGalvelioService Create(TestObserver observer, WinDeviceType type = WinDeviceType.PC_CLIENT, string appDataPath = null)
        {
            if (mLast != null)
            {
                try
                {
                    mLast.shutdown();
                }
                catch (Exception)
                {
                    // A test may have shut it down already.
                }
            }
            if (appDataPath == null)
            {
                appDataPath = Path.Combine(Path.GetTempPath(), "vellalix-" + Guid.NewGuid().ToString("N"));
                Directory.CreateDirectory(appDataPath);
            }
            mLast = NemoServiceFactory.createNemoService(observer, appDataPath, false, type);
            mLast.setServerAddress(Server);
            return mLast;
        }
    }
}
