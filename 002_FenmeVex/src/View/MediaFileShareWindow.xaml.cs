/*
 * Plays a shared media file and gives the user controls over it. The constructor shows the file
 * name and embeds the service's media-file video element. Playback begins only when
 * onMediaFileEvent reports OpenCompleted, which also sizes the seek slider to the file's duration.
 * PlaybackEnded switches the button back to play. mPlaying mirrors what the button shows, and
 * PlayPause_Click uses it to choose between pause and start. Stop sends dualStreamStop as the
 * sender. Closing the window detaches the video, then stops and releases the file.
 */
using System;
using System.Windows;
using System.Windows.Input;
using log4net;
using VellaLix.Service;
using WinRTCSDK;

namespace FenmeVex.View
{
    /// <summary>
    /// The player of a shared media file: AppUIState prepares the file when sharing starts; this
    /// window shows it, starts it when it is open, and offers play/pause, seek, volume and stop.
    /// </summary>
    public partial class MediaFileShareWindow : Window
    {
        private static ILog log = LogManager.GetLogger(typeof(MediaFileShareWindow).Name);

        /// <summary>
        /// Holds the state last requested or reported; it is never read back from the service.
        /// </summary>
        private bool mPlaying = false;

        public MediaFileShareWindow()
        {
            InitializeComponent();
            FileName.Text = AppUIState.getIntance().MediaSharingFileName;
            VideoHost.Child = CallSessionWindow.Detach(NemoServiceFactory.getNemoService().getVideoElement4MediaFile());
        }

        public void onMediaFileEvent(MediaFileEventArgMananged arg)
        {
            log.Info("onMediaFileEvent " + arg.eventType + ", errorCode: " + arg.errorCode);
            if (arg.eventType == MediaFileEventTypeMananged.OpenCompleted)
            {
                // The slider's range is the duration and its value the position, in the units the
                // service reports. Seeking sends the slider value back in those same units.
                SeekSlider.Maximum = Convert.ToDouble(arg.duration);
                SeekSlider.Value = Convert.ToDouble(arg.position);
                NemoServiceFactory.getNemoService().mediaFileStart();
                SetPlaying(true);
            }
            else if (arg.eventType == MediaFileEventTypeMananged.PlaybackEnded)
            {
                SetPlaying(false);
            }
        }

        private void SetPlaying(bool playing)
        {
            mPlaying = playing;
            PlayPauseBtn.Content = FindResource(playing ? "mediaPause" : "mediaPlay");
        }

        private void PlayPause_Click(object sender, RoutedEventArgs e)
        {
            if (mPlaying)
            {
                NemoServiceFactory.getNemoService().mediaFilePause();
            }
            else
            {
                NemoServiceFactory.getNemoService().mediaFileStart();
            }
            // The flag flips right after the call, without waiting for any event from the service.
            SetPlaying(!mPlaying);
        }

        private void SeekSlider_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // A seek is sent only on mouse up, not for every step of a drag. The cast truncates,
            // so a slider value of 12.7 seeks to 12.
            NemoServiceFactory.getNemoService().mediaFileSeek((long)SeekSlider.Value);
        }

        private void VolumeSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Changes made before the window is loaded, such as an initial value from XAML, do not
            // reach the service.
            if (IsLoaded)
            {
                NemoServiceFactory.getNemoService().mediaFileAdjustVolume((float)e.NewValue);
            }
        }

        private void StopShare_Click(object sender, RoutedEventArgs e)
        {
            AppUIState ui = AppUIState.getIntance();
            NemoServiceFactory.getNemoService().dualStreamStop(ui.CallIndex, ui.DualStreamMode, DualStreamTypeManaged.DualStreamType_Sender);
        }

        /// <summary>
        /// AppUIState closes the window when the sharing stops; the file is stopped and released.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            // The video element is detached from its host before the file is stopped and then
            // released.
            VideoHost.Child = null;
            NemoServiceFactory.getNemoService().mediaFileStop();
            NemoServiceFactory.getNemoService().mediaFileRelease();
        }

        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }
    }
}
