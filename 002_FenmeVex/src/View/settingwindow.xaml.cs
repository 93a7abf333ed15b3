/*
 * Lets the user pick the microphone, speaker and camera, and toggle sharing of content audio; a
 * string-to-Visibility converter sits in the same file. The window edits a working copy of
 * AppUIState's settings. It fills three combo boxes from the service's device lists and preselects
 * the saved device or a fallback. isInitSelectChanged is raised while a list is rebuilt, so that
 * selection events fired by the rebuild do not overwrite the saved ids. OK applies the chosen
 * devices through ChooseMediaDev and stores the copy back into AppUIState. Every close path then
 * notifies AppUIState and re-enables the call window.
 */
using log4net;
using FenmeVex.ViewModel;
using VellaLix;
using VellaLix.Module.RestAPI;
using VellaLix.Service;
using VellaLix.Service.Types;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using WinRTCSDK;

namespace FenmeVex.View
{
    /// <summary>
    /// Converts a non-empty string to Visible. Null, an empty string, or any value that is not a
    /// string gives Collapsed.
    /// </summary>
    internal class StringToVisibilityConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is string)
            {
                string s = value as String;
                if (s == null || s.Length == 0)
                {
                    return Visibility.Collapsed;
                }
                else
                {
                    return Visibility.Visible;
                }
            }

            return Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Has no reverse conversion, so bindings that use this converter must be one-way.
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// SettingWindow.xaml 的交互逻辑
    /// </summary>
    public partial class SettingWindow : Window
    {
        private static ILog log = LogManager.GetLogger(typeof(SettingWindow).Name);
        /// <summary>
        /// A working copy of the device settings; InitAppSettingsInfo replaces it with a fresh copy
        /// each time.
        /// </summary>
        DBAppSettingsInfo mAppSettngsInfo = new DBAppSettingsInfo();
        /// <summary>
        /// The last device lists fetched from the service. For the audio lists, combo-box indexes
        /// equal array indexes.
        /// </summary>
        MediaDevInfoManaged[] audioInDeviceList;
        MediaDevInfoManaged[] audioOutDeviceList;
        MediaDevInfoManaged[] videoInDeviceList;
        /// <summary>
        /// Starts true, so selection events raised before the first fill are ignored.
        /// </summary>
        bool isInitSelectChanged = true;
        String mUserId = String.Empty;

        public SettingWindow()
        {
            InitializeComponent();
            InitAppSettingsInfo();
        }

        public void InitAppSettingsInfo()
        {
            // The checkbox shows AppUIState's current value, and its click handler writes that
            // value back right away, not on OK.
            cbShareAudio.IsChecked = AppUIState.getIntance().EnableContentAudio;
            mUserId = AppUIState.getIntance().UserProfile.id.ToString();
            // A copy of AppUIState's AppSettingsInfo, so the selection handlers change nothing
            // shared until OK stores it back.
            DBAppSettingsInfo shared = AppUIState.getIntance().AppSettingsInfo;
            mAppSettngsInfo = new DBAppSettingsInfo { userId = shared.userId, displayName = shared.displayName,
                audioInID = shared.audioInID, audioOutID = shared.audioOutID, videoInID = shared.videoInID };
            isInitSelectChanged = true;

            InitAudioInDeviceList();
            InitAudioOutDeviceList();
            InitVideoInDeviceList();
            isInitSelectChanged = false;
        }
        /// <summary>
        /// When a device is removed, its stored id is cleared so that the rebuilt list falls back
        /// to a default. For example, if the microphone is unplugged, audioInID becomes empty and
        /// InitAudioInDeviceList picks the first communications-role input or index 0. Only the
        /// list for the changed type is rebuilt, with events suppressed.
        /// </summary>
        public void onMediaDeviceChanged(MediaDevTypeManaged type, MediaDevEventManaged evt)
        {
            log.Info("onMediaDeviceChanged type: " + type.ToString() + ", evt:" + evt.ToString());
            if (evt == MediaDevEventManaged.MEDIA_DEV_REMOVED)
            {
                switch (type)
                {
                case MediaDevTypeManaged.MEDIA_DEV_AUDIO_IN:
                        mAppSettngsInfo.audioInID = string.Empty;
                        break;
                    case MediaDevTypeManaged.MEDIA_DEV_AUDIO_OUT:
                        mAppSettngsInfo.audioOutID = string.Empty;
                        break;
                    case MediaDevTypeManaged.MEDIA_DEV_VIDEO_IN:
                        mAppSettngsInfo.videoInID = string.Empty;
                        break;

                }
            }
            isInitSelectChanged = true;
            switch (type)
            {
                case MediaDevTypeManaged.MEDIA_DEV_AUDIO_IN:
                    InitAudioInDeviceList();
                    break;
                case MediaDevTypeManaged.MEDIA_DEV_AUDIO_OUT:
                    InitAudioOutDeviceList();
                    break;
                case MediaDevTypeManaged.MEDIA_DEV_VIDEO_IN:
                    InitVideoInDeviceList();
                    break;
            }
            isInitSelectChanged = false;
        }

        /// <summary>
        /// Index 0 is the default. A device whose symbolicLink equals the saved id wins; otherwise
        /// the first device flagged bCommunicationsRole is chosen. For example, with [A, B(comm),
        /// C] a saved id of C selects 2, and an empty id selects 1.
        /// </summary>
        private void InitAudioInDeviceList()
        {
            audioInDeviceComboBox.Items.Clear();

            audioInDeviceList = NemoServiceFactory.getNemoService().GetMediaDevList(MediaDevTypeManaged.MEDIA_DEV_AUDIO_IN);
            // With no devices the combo box stays empty, and the saved id is left as it is.
            if (audioInDeviceList.Length <= 0)
            {
                log.Info("InitAudioInDeviceList audioInDeviceList is null");
                return;
            }
            int index = 0;
            for (index = 0; index < audioInDeviceList.Length; index++)
            {
                audioInDeviceComboBox.Items.Add(new CameraListItem(audioInDeviceList[index]));
            }
            if (index >= 0)
            {
                bool exit = false;
                audioInDeviceComboBox.SelectedIndex = 0;
                for (int i = 0; i < audioInDeviceList.Length; i++)
                {
                    if (audioInDeviceList[i].symbolicLink.Equals(mAppSettngsInfo.audioInID))
                    {
                        exit = true;
                        audioInDeviceComboBox.SelectedIndex = i;
                        break;
                    }
                }
                if (!exit)
                {
                    for (int i = 0; i < audioInDeviceList.Length; i++)
                    {
                        if (audioInDeviceList[i].audioDevInfo.bCommunicationsRole)
                        {
                            audioInDeviceComboBox.SelectedIndex = i;
                            return;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Uses the same selection rule as the input list, applied to output devices and
        /// audioOutID.
        /// </summary>
        private void InitAudioOutDeviceList()
        {
            audioOutDeviceComboBox.Items.Clear();
            audioOutDeviceList = NemoServiceFactory.getNemoService().GetMediaDevList(MediaDevTypeManaged.MEDIA_DEV_AUDIO_OUT);
            if (audioOutDeviceList.Length <= 0)
            {
                log.Info("InitAudioInDeviceList audioInDeviceList is null");
                return;
            }

            int index = 0;
            for (index = 0; index < audioOutDeviceList.Length; index++)
            {
                audioOutDeviceComboBox.Items.Add(new CameraListItem(audioOutDeviceList[index]));
            }
            if (index >= 0)
            {
                bool exit = false;
                audioOutDeviceComboBox.SelectedIndex = 0;
                for (int i = 0; i < audioOutDeviceList.Length; i++)
                {
                    if (audioOutDeviceList[i].symbolicLink.Equals(mAppSettngsInfo.audioOutID))
                    {
                        exit = true;
                        audioOutDeviceComboBox.SelectedIndex = i;
                        break;
                    }
                }
                if (!exit)
                {
                    for (int i = 0; i < audioOutDeviceList.Length; i++)
                    {
                        if (audioOutDeviceList[i].audioDevInfo.bCommunicationsRole)
                        {
                            audioOutDeviceComboBox.SelectedIndex = i;
                            return;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The device currently used for camera sharing (SharingLocalCameraLink) is left out of the
        /// list. The selection is the saved videoInID if it is present, or else index 0; there is
        /// no communications-role fallback.
        /// </summary>
        private void InitVideoInDeviceList()
        {
            videoDeviceComboBox.Items.Clear();

            videoInDeviceList = NemoServiceFactory.getNemoService().GetMediaDevList(MediaDevTypeManaged.MEDIA_DEV_VIDEO_IN);
            if (videoInDeviceList.Length <= 0)
            {
                log.Info("InitAudioInDeviceList audioInDeviceList is null");
                return;
            }
            int index = 0;
            for (index = 0; index < videoInDeviceList.Length; index++)
            {
                if (!videoInDeviceList[index].symbolicLink.Equals(AppUIState.getIntance().SharingLocalCameraLink))
                {
                    videoDeviceComboBox.Items.Add(new CameraListItem(videoInDeviceList[index]));
                }
            }
            if (index >= 0)
            {
                videoDeviceComboBox.SelectedIndex = 0;
                for (int i = 0; i < videoDeviceComboBox.Items.Count; i++)
                {
                    // Indexes here count the combo-box items, which leave out the sharing camera.
                    if (((CameraListItem)videoDeviceComboBox.Items[i]).DevInfo.symbolicLink.Equals(mAppSettngsInfo.videoInID))
                    {
                        videoDeviceComboBox.SelectedIndex = i;
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Stores the symbolicLink of the chosen entry into the working copy only. Nothing changes
        /// in the shared settings until OK.
        /// </summary>
        private void audioInDeviceComboBox_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            int index = audioInDeviceComboBox.SelectedIndex;
            if (index < 0 || isInitSelectChanged)
                return;

            if (index <= audioInDeviceList.Length)
            {
                mAppSettngsInfo.audioInID = audioInDeviceList[index].symbolicLink;
            }
        }
        private void audioOutDeviceComboBox_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            int index = audioOutDeviceComboBox.SelectedIndex;
            if (index < 0 || isInitSelectChanged)
                return;

            if (index <= audioOutDeviceList.Length)
            {
                mAppSettngsInfo.audioOutID = audioOutDeviceList[index].symbolicLink;
            }
        }

        /// <summary>
        /// The device is taken from the selected item, since the combo box leaves out the sharing
        /// camera that videoInDeviceList still holds.
        /// </summary>
        private void videoDeviceComboBox_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            int index = videoDeviceComboBox.SelectedIndex;
            if (index < 0 || isInitSelectChanged)
                return;
            if (index <= videoInDeviceList.Length)
            {
                mAppSettngsInfo.videoInID = ((CameraListItem)videoDeviceComboBox.SelectedItem).DevInfo.symbolicLink;
            }
        }

        /// <summary>
        /// One parameter object is reused for all three calls, applied in the order video, audio
        /// in, audio out. vidCapOrdinal is set only in the video branch and is still set for the
        /// audio calls after it. An empty id skips that device.
        /// </summary>
        private void SetAppSetting()
        {
            ChooseDevParamManaged param = new ChooseDevParamManaged();
            if (mAppSettngsInfo.videoInID != string.Empty)
            {
                param.devType = MediaDevTypeManaged.MEDIA_DEV_VIDEO_IN;
                param.symbolicLink = mAppSettngsInfo.videoInID;
                param.vidCapOrdinal = VideoCaptureOrdinalManaged.CAP_ORDINAL_MAIN;
                NemoServiceFactory.getNemoService().ChooseMediaDev(param);
            }
            if (mAppSettngsInfo.audioInID != string.Empty)
            {
                param.devType = MediaDevTypeManaged.MEDIA_DEV_AUDIO_IN;
                param.symbolicLink = mAppSettngsInfo.audioInID;
                NemoServiceFactory.getNemoService().ChooseMediaDev(param);
            }

            if (mAppSettngsInfo.audioOutID != string.Empty)
            {
                param.devType = MediaDevTypeManaged.MEDIA_DEV_AUDIO_OUT;
                param.symbolicLink = mAppSettngsInfo.audioOutID;
                NemoServiceFactory.getNemoService().ChooseMediaDev(param);
            }

            // Stores the working copy object itself, so afterwards this window's field and
            // AppUIState refer to the same instance.
            AppUIState.getIntance().AppSettingsInfo = mAppSettngsInfo;
        }
        private void Cancel_Button_Click(object sender, RoutedEventArgs e)
        {
            // Closing without SetAppSetting discards the device choices, though the share-audio
            // checkbox has already been saved.
            Close();
        }
        private void Yes_Button_Click(object sender, RoutedEventArgs e)
        {            
            SetAppSetting();
            Close();
        }

        private void TitleBar_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
                this.DragMove();
        }

        private void BtnMainClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
        private void Window_Closed(object sender, EventArgs e)
        {
            // Runs on every close path: OK, Cancel and the title-bar close button alike.
            AppUIState.getIntance().CloseSettingWindow();
            AppUIState.getIntance().SetCallWindowEnableStatus(true);
        }

        private void cbShareAudio_Click(object sender, RoutedEventArgs e)
        {
            AppUIState.getIntance().EnableContentAudio = cbShareAudio.IsChecked.Value;
        }
    }
}
