using System;
using System.IO;

namespace FenmeVex.Common
{
    /// <summary>
    /// Folders of the program under the user's application data: the data root handed to the
    /// service, and its "log" folder, where log4net writes, the crash handler puts its dumps and
    /// LogUploader (appDataPath + "log\") collects the logs it uploads.
    /// </summary>
    public static class AppPathUtils
    {
        private const String APP_FOLDER_NAME = "FenmeVex";

        public static String GetAppDataPath()
        {
            String path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), APP_FOLDER_NAME);
            Directory.CreateDirectory(path);
            return path;
        }

        public static String GetLogDir()
        {
            String path = Path.Combine(GetAppDataPath(), "log") + Path.DirectorySeparatorChar;
            Directory.CreateDirectory(path);
            return path;
        }
    }
}
