/*
 * Drives the upgrade window through UpgradeState. init offers a new version when AppUIState has a
 * latest URL. startDownload fetches that URL while updating Progress. The completion handler then
 * either restores the offer after a cancel, marks a failure, or starts the downloaded installer
 * and shuts the application down. mClient is non-null only between startDownload and the
 * completion event, which blocks a second download and tells stop whether there is anything to
 * cancel.
 */
using log4net;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Windows;

namespace FenmeVex.ViewModel
{
    /// <summary>
    /// State of the upgrade window: whether a newer version exists (AppUIState.LatestVersionUrl,
    /// from VersionResponse.appUrl), the download of its installer and the start of that installer.
    /// </summary>
    class UpgradeViewModel : ObservableObject
    {
        private static ILog log = LogManager.GetLogger(typeof(UpgradeViewModel).Name);

        private WebClient mClient = null;
        private string mInstallerPath = string.Empty;

        private UpgradeState mState = UpgradeState.E_INIT;
        public UpgradeState State
        {
            get { return mState; }
            set
            {
                mState = value;
                RaisePropertyChanged("State");
            }
        }

        private int mProgress = 0;
        public int Progress
        {
            get { return mProgress; }
            set
            {
                mProgress = value;
                RaisePropertyChanged("Progress");
            }
        }

        public string VersionName
        {
            get { return AppUIState.getIntance().LatestVersionName; }
        }

        /// <summary>
        /// Called each time the window opens. A mandatory upgrade set before keeps its state.
        /// </summary>
        public void init()
        {
            RaisePropertyChanged("VersionName");
            // Reopening the window during a download or a mandatory upgrade must not reset State.
            if (State == UpgradeState.E_MANDATORY_UPGRADE || State == UpgradeState.E_DOWNLOADING)
            {
                return;
            }
            // An empty LatestVersionUrl means there is no newer version.
            State = AppUIState.getIntance().LatestVersionUrl.Length > 0 ? UpgradeState.E_HAS_NEW_VERSOIN : UpgradeState.E_INIT;
        }

        /// <summary>
        /// Downloads the installer of the latest version into folder; when done the installer is
        /// started and the program exits so that it can be replaced.
        /// </summary>
        public void startDownload(string folder)
        {
            string url = AppUIState.getIntance().LatestVersionUrl;
            if (url.Length <= 0 || mClient != null)
            {
                return;
            }

            // For ".../pkg/setup_2.exe?x=1", LocalPath drops the query and GetFileName yields
            // "setup_2.exe". A URL ending in a slash yields an empty name, so "setup.exe" is used
            // instead.
            string fileName = Path.GetFileName(new Uri(url).LocalPath);
            if (fileName.Length <= 0)
            {
                fileName = "setup.exe";
            }
            mInstallerPath = Path.Combine(folder, fileName);
            log.Info("download " + url + " to " + mInstallerPath);

            // Progress is reset before the state changes, so the window does not show the previous
            // run's percentage.
            Progress = 0;
            State = UpgradeState.E_DOWNLOADING;
            mClient = new WebClient();
            // The handlers are attached before DownloadFileAsync, so no event is missed.
            mClient.DownloadProgressChanged += onDownloadProgressChanged;
            mClient.DownloadFileCompleted += onDownloadFileCompleted;
            mClient.DownloadFileAsync(new Uri(url), mInstallerPath);
        }

        /// <summary>
        /// Cancels a running download.
        /// </summary>
        public void stop()
        {
            if (mClient != null)
            {
                // CancelAsync only requests cancellation; the completion handler still runs with
                // Cancelled set and resets State.
                mClient.CancelAsync();
            }
        }

        private void onDownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            Progress = e.ProgressPercentage;
        }

        private void onDownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
        {
            // Clearing mClient first lets a later startDownload begin again, whatever the outcome.
            mClient.Dispose();
            mClient = null;

            if (e.Cancelled)
            {
                log.Info("upgrade download cancelled");
                // After a cancel, the window offers the upgrade again, as mandatory or optional
                // according to AppUIState.
                State = AppUIState.getIntance().MandatoryUpgrade ? UpgradeState.E_MANDATORY_UPGRADE : UpgradeState.E_HAS_NEW_VERSOIN;
                return;
            }
            if (e.Error != null)
            {
                log.Error("upgrade download failed", e.Error);
                State = UpgradeState.E_FAILURE;
                return;
            }

            State = UpgradeState.E_COMPLETED;
            try
            {
                Process.Start(mInstallerPath);
                // Shutdown runs only if Process.Start succeeded; if starting the installer throws,
                // the app stays open and shows E_FAILURE.
                Application.Current.Shutdown();
            }
            catch (Exception ex)
            {
                log.Error("fail to start installer " + mInstallerPath, ex);
                State = UpgradeState.E_FAILURE;
            }
        }
    }
}
