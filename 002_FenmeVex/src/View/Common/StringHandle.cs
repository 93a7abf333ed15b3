using System;
using System.Text;

namespace FenmeVex.View.Common
{
    /// <summary>
    /// Reading values out of the query strings of the links the web pages and the meeting links
    /// hand to the client.
    /// </summary>
    public static class StringHandle
    {
        /// <summary>
        /// The value after key ("name=") up to the next '&amp;', or "" when the key is absent.
        /// The key counts only at the start or after '?' or '&amp;'.
        /// </summary>
        public static string AnalysisCommon(string src, string key)
        {
            if (src == null)
            {
                return string.Empty;
            }
            int start = -1;
            int from = 0;
            while ((from = src.IndexOf(key, from, StringComparison.Ordinal)) != -1)
            {
                if (from == 0 || src[from - 1] == '?' || src[from - 1] == '&')
                {
                    start = from + key.Length;
                    break;
                }
                from += key.Length;
            }
            if (start == -1)
            {
                return string.Empty;
            }
            int end = src.IndexOf('&', start);
            return end == -1 ? src.Substring(start) : src.Substring(start, end - start);
        }

        public static string DecodeBase64(Encoding encoding, string base64)
        {
            return encoding.GetString(Convert.FromBase64String(base64));
        }
    }
}
