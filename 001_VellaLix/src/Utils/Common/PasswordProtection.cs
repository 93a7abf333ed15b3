using log4net;
using System;
using System.Security.Cryptography;
using System.Text;

namespace VellaLix.Utils.Common
{
    /// <summary>
    /// The remembered login password as stored in the database: encrypted for the current Windows
    /// user (DPAPI) and written as Base64.
    /// </summary>
    public static class PasswordProtection
    {
        private static ILog log = LogManager.GetLogger(typeof(PasswordProtection).Name);

        public static string protect(string plain)
        {
            byte[] data = ProtectedData.Protect(Encoding.UTF8.GetBytes(plain), null, DataProtectionScope.CurrentUser);
            return Convert.ToBase64String(data);
        }

        /// <summary>
        /// A stored value that cannot be decrypted (other user or machine, damaged) gives "".
        /// </summary>
        public static string unprotect(string stored)
        {
            try
            {
                byte[] data = ProtectedData.Unprotect(Convert.FromBase64String(stored), null, DataProtectionScope.CurrentUser);
                return Encoding.UTF8.GetString(data);
            }
            catch (Exception e)
            {
                log.Warn("fail to unprotect stored password: " + e.Message);
                return string.Empty;
            }
        }
    }
}
