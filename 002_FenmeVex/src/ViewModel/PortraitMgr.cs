/*
 * Caches portrait images as files in a "portrait" folder under the app data path, one file per
 * URL, named by a hash of that URL. getPortait loads a file that is already there fully into
 * memory and returns it. Otherwise it starts an asynchronous WebClient download to that same path
 * and returns null, and the callback gets the URL and the local path once the file is written. If
 * a cached file fails to load, or a download fails, the file is deleted so the next call downloads
 * it again.
 */
using log4net;
using System;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Media.Imaging;

namespace FenmeVex.ViewModel
{
    /// <summary>
    /// Portrait images by URL: one already downloaded is returned at once, otherwise it is
    /// downloaded into the app data folder and onDownloaded(url, localFile) is called when done.
    /// </summary>
    class PortraitMgr
    {
        private static ILog log = LogManager.GetLogger(typeof(PortraitMgr).Name);

        /// <summary>
        /// Created on the first getInstance call; later calls return that same object.
        /// </summary>
        private static PortraitMgr mInstance = null;

        private string mFolder;

        private PortraitMgr()
        {
            mFolder = Path.Combine(FenmeVex.Common.AppPathUtils.GetAppDataPath(), "portrait");
            // CreateDirectory does nothing when the folder already exists.
            Directory.CreateDirectory(mFolder);
        }

        public static PortraitMgr getInstance()
        {
            if (mInstance == null)
            {
                mInstance = new PortraitMgr();
            }
            return mInstance;
        }

        /// <summary>
        /// Returns the cached image, or null while it is downloaded (callers keep the old one).
        /// </summary>
        public BitmapImage getPortait(string url, Action<string, string> onDownloaded)
        {
            if (url == null || url.Length <= 0)
            {
                return null;
            }

            string localFile = Path.Combine(mFolder, fileNameOf(url));
            if (File.Exists(localFile))
            {
                try
                {
                    BitmapImage image = new BitmapImage();
                    image.BeginInit();
                    // OnLoad reads the whole file during EndInit and then releases it, so the
                    // cached file can later be deleted or overwritten.
                    image.CacheOption = BitmapCacheOption.OnLoad;
                    image.UriSource = new Uri(localFile, UriKind.Absolute);
                    image.EndInit();
                    return image;
                }
                catch (Exception e)
                {
                    log.Warn("bad cached portrait " + localFile + ", download again", e);
                    // Removing the unreadable file lets the download below write a fresh copy to
                    // the same path.
                    File.Delete(localFile);
                }
            }

            WebClient client = new WebClient();
            client.DownloadFileCompleted += (sender, e) =>
            {
                // Each download has its own client, which is disposed here once that download
                // ends.
                client.Dispose();
                if (e.Error != null)
                {
                    log.Warn("fail to download portrait " + url, e.Error);
                    File.Delete(localFile);
                    return;
                }
                // This runs from the completion event, after getPortait has already returned null.
                onDownloaded(url, localFile);
            };
            client.DownloadFileAsync(new Uri(url), localFile);
            return null;
        }

        private static string fileNameOf(string url)
        {
            using (MD5 md5 = MD5.Create())
            {
                byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(url));
                // BitConverter gives 16 hyphen-separated hex pairs. Dropping the hyphens leaves 32
                // characters plus ".img", so the same URL always maps to the same file.
                return BitConverter.ToString(hash).Replace("-", "") + ".img";
            }
        }
    }
}
