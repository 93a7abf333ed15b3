using VellaLix.Service.Types;

namespace VellaLix.Service
{
    /// <summary>
    /// Builds the service and hands out the current one. Each createNemoService builds a new
    /// NemoServiceImpl, which replaces the one before it.
    /// </summary>
    public static class NemoServiceFactory
    {
        private static IGalvelioService mService;

        public static IGalvelioService createNemoService(INemoServiceObserver observer, string appDataPath, bool bDevEnv, WinDeviceType winClientType)
        {
            mService = new NemoServiceImpl(observer, appDataPath, bDevEnv, winClientType);
            return mService;
        }

        public static IGalvelioService getNemoService()
        {
            return mService;
        }
    }
}
