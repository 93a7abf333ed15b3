/*
 * Handles two optional debug files in the user's profile folder. DeleteAecDebugConfigFile removes
 * the audio dump switch file if it exists. CheckCommonDebugConfigFile reads the JSON debug config
 * and stores it on AppUIState. For each proxy that is enabled, it passes the host and port to the
 * Nemo service. A missing file leaves all state untouched.
 */
using log4net;
using System;
using System.IO;
using FenmeVex.ViewModel;
using VellaLix.Service;
using VellaLix.Utils.Common;

namespace FenmeVex.View.Common
{
    /// <summary>
    /// The debug files in the user's profile folder: aelog.config (audio dump switch written by
    /// AecDebugWindow, removed at each start) and commondebug.config (a CommonDebugConfig as JSON:
    /// upgradeEnable and the tcp/udp proxies).
    /// </summary>
    static class ConfigHandle
    {
        private static ILog log = LogManager.GetLogger(typeof(ConfigHandle).Name);

        /// <summary>
        /// Both paths are the expanded %USERPROFILE% folder plus a file name, for example that
        /// folder followed by "\aelog.config".
        /// </summary>
        private static string USERPROFILE_PATH = Environment.ExpandEnvironmentVariables("%USERPROFILE%");
        private static string AEC_FILE_PATH = USERPROFILE_PATH + "\\aelog.config";
        private static string COMMON_DEBUG_FILE_PATH = USERPROFILE_PATH + "\\commondebug.config";

        public static void DeleteAecDebugConfigFile()
        {
            if (File.Exists(AEC_FILE_PATH))
            {
                File.Delete(AEC_FILE_PATH);
            }
        }

        public static void CheckCommonDebugConfigFile()
        {
            if (!File.Exists(COMMON_DEBUG_FILE_PATH))
            {
                return;
            }

            CommonDebugConfig config = (CommonDebugConfig)JsonUtil.toObject(File.ReadAllText(COMMON_DEBUG_FILE_PATH), typeof(CommonDebugConfig));
            // A null result means the text did not deserialize into a CommonDebugConfig. Only a
            // warning is logged, and AppUIState keeps whatever config it already had.
            if (config == null)
            {
                log.Warn("bad debug config " + COMMON_DEBUG_FILE_PATH);
                return;
            }
            log.Info("debug config found, upgradeEnable " + config.upgradeEnable);
            // The config is stored even when neither proxy is enabled.
            AppUIState.getIntance().CommonDebugConfig = config;

            // A proxy is set only when its section is present and enable is true; the TCP and UDP
            // proxies are decided independently.
            if (config.tcpProxyConfig != null && config.tcpProxyConfig.enable)
            {
                NemoServiceFactory.getNemoService().setWebProxy(config.tcpProxyConfig.host, config.tcpProxyConfig.port);
            }
            if (config.udpProxyConfig != null && config.udpProxyConfig.enable)
            {
                NemoServiceFactory.getNemoService().setMediaProxy(config.udpProxyConfig.host, config.udpProxyConfig.port);
            }
        }
    }
}
