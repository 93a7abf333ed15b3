/*
 * Plain data holders used by the view models: country dialing codes, six-column text rows, a
 * notification payload carrying an integer array, and debug settings with optional TCP and UDP
 * proxy entries.
 */
using log4net;
using Microsoft.Win32;
using FenmeVex.View;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace FenmeVex.ViewModel
{
    class CountryCode
    {
        public string Code { get; set; }
        public string CountryName { get; set; }
        public string defaultCode = "+86";
        /// <summary>
        /// Prepends "+" to the given code, so "86" becomes "+86"; a code that already starts with
        /// "+" would get a second one.
        /// </summary>
        public CountryCode(string code, string name)
        {
            Code = "+" + code;
            CountryName = name;
        }
        /// <summary>
        /// Field initializers run before this body, so defaultCode already holds "+86" here.
        /// </summary>
        public CountryCode()
        {
            Code = defaultCode;
            CountryName = "中国";
        }
    }

    public class CallStatictisLineItems
    {
        public string mItem1 { get; set; }

        public string mItem2 { get; set; }
        public string mItem3 { get; set; }
        public string mItem4 { get; set; }
        public string mItem5 { get; set; }
        public string mItem6 { get; set; }

        /// <summary>
        /// All six cells start empty rather than null.
        /// </summary>
        public CallStatictisLineItems ()
        {
            mItem1 = string.Empty;
            mItem2 = string.Empty;
            mItem3 = string.Empty;
            mItem4 = string.Empty;
            mItem5 = string.Empty;
            mItem6 = string.Empty;
        }
    }

    public class IMNotifyInfo
    {
        public int[] ccs;
    }

    class ProxyConfig
    {
        public bool enable;
        public string host;
        public int port;
    }

    class CommonDebugConfig
    {
        /// <summary>
        /// Upgrades stay enabled unless turned off; both proxy configs stay null until assigned.
        /// </summary>
        public bool upgradeEnable = true;
        public ProxyConfig tcpProxyConfig;
        public ProxyConfig udpProxyConfig;
    }
}
