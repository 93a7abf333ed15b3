using System.Management;

namespace FenmeVex.View.Common
{
    /// <summary>
    /// Maker and model of this computer (WMI Win32_ComputerSystem), sent in the n-ua header.
    /// </summary>
    public static class SysInfoUtil
    {
        public static string getManufacturer()
        {
            return WmiValue("Win32_ComputerSystem", "Manufacturer");
        }

        public static string getModel()
        {
            return WmiValue("Win32_ComputerSystem", "Model");
        }

        /// <summary>
        /// The property of the first object of the class, or "" when there is none.
        /// </summary>
        internal static string WmiValue(string wmiClass, string property)
        {
            using (ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT " + property + " FROM " + wmiClass))
            {
                foreach (ManagementObject obj in searcher.Get())
                {
                    object value = obj[property];
                    return value == null ? string.Empty : value.ToString().Trim();
                }
            }
            return string.Empty;
        }
    }
}
