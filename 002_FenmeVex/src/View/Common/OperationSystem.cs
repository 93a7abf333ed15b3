namespace FenmeVex.View.Common
{
    /// <summary>
    /// Windows version of this computer (WMI Win32_OperatingSystem, e.g. "10.0.19045"), sent in
    /// the n-ua header.
    /// </summary>
    public static class OperationSystem
    {
        public static string getOSVersion()
        {
            return SysInfoUtil.WmiValue("Win32_OperatingSystem", "Version");
        }
    }
}
