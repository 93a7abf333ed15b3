namespace VellaLix.Utils.Common
{
    public static class VersionUtil
    {
        /// <summary>
        /// The service assembly's version, "a.b.c.d".
        /// </summary>
        public static string getSoftwareVersion()
        {
            return typeof(VersionUtil).Assembly.GetName().Version.ToString();
        }
    }
}
