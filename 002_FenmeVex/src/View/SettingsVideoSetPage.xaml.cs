/*
 * Lets the user choose the main camera and preview it, keeping the choice in AppUIState's
 * settings. Init revalidates the saved camera ID, fills the combo box and attaches the service's
 * camera video element, or a placeholder image when no camera exists; Uninit stops the camera and
 * detaches the preview. CheckVideoInDevice, called from Init and from the profile and
 * device-change notifications, makes the saved ID match a present camera. SetAppSettingsInfo
 * writes the local settings copy back to AppUIState. Combo box indexes line up with
 * videoInDeviceList, so both are rebuilt together.
 */
using log4net;
using FenmeVex.ViewModel;
using VellaLix.Module.RestAPI;
using VellaLix.Service;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using WinRTCSDK;
using VellaLix.Service.Types;
using System.Windows.Threading;
using System.Web;

namespace FenmeVex.View
{
    /// <summary>
    /// SettingsVideoSetPage.xaml 的交互逻辑
    /// </summary>
    public partial class SettingsVideoSetPage : Page
    {
        DBAppSettingsInfo mAppSettngsInfo = new DBAppSettingsInfo();
        /// <summary>
        /// Set while the combo box is rebuilt, because clearing it and assigning SelectedIndex
        /// raise SelectionChanged, which would otherwise choose the device again and save settings.
        /// </summary>
        bool isInitSelectChanged = true;
        /// <summary>
        /// Refreshed from the service before each use; item i of the combo box describes element i
        /// of this array.
        /// </summary>
        MediaDevInfoManaged[] videoInDeviceList;
        private static readonly ILog log = LogManager.GetLogger(typeof(SettingsVideoSetPage).Name);

        public SettingsVideoSetPage()
        {
            InitializeComponent();
            videoInDeviceList = NemoServiceFactory.getNemoService().GetMediaDevList(MediaDevTypeManaged.MEDIA_DEV_VIDEO_IN);
            // When no camera is present at construction, the shared DataManager flag is raised for
            // bound views.
            if (videoInDeviceList.Length <= 0)
            {
                DataManager.GetInstance().NoCameraAvailable = true;
            }
        }

        public void Init()
        {
            mAppSettngsInfo = AppUIState.getIntance().AppSettingsInfo;
            // Falls back to the first camera, and saves it, when the saved one is gone.
            CheckVideoInDevice();
            isInitSelectChanged = true;
            InitVideoInDeviceList();
            isInitSelectChanged = false;

            // The old preview is detached first and the list is read again; an empty list shows
            // the placeholder image instead of live video.
            LocalCameraBd.Child = null;
            videoInDeviceList = NemoServiceFactory.getNemoService().GetMediaDevList(MediaDevTypeManaged.MEDIA_DEV_VIDEO_IN);
            if (videoInDeviceList.Length <= 0)
            {
                Image img = new Image();
                img.Source = (BitmapImage)Application.Current.FindResource("imgLayoutItemBG");
                LocalCameraBd.Child = img;
            }
            else
            {
                log.Info("---video elemt--- DrawCameraVideoLayout");
                ChooseDevParamManaged chooseParam = new ChooseDevParamManaged();
                chooseParam.devType = MediaDevTypeManaged.MEDIA_DEV_VIDEO_IN;
                // CheckVideoInDevice above has made the saved ID one of the present cameras.
                chooseParam.symbolicLink = mAppSettngsInfo.videoInID;
                chooseParam.vidCapOrdinal = VideoCaptureOrdinalManaged.CAP_ORDINAL_MAIN;
                NemoServiceFactory.getNemoService().ChooseMediaDev(chooseParam);
                NemoServiceFactory.getNemoService().StartCamera(VideoCaptureOrdinalManaged.CAP_ORDINAL_MAIN);
                FrameworkElement videoElement = NemoServiceFactory.getNemoService().getVideoElement4Camera(VideoCaptureOrdinalManaged.CAP_ORDINAL_MAIN);
                LocalCameraBd.Child = videoElement;
            }
        }

        public void Uninit()
        {
            // Stops the main capture ordinal that Init started, then removes the video element so
            // the page holds no live preview while hidden.
            NemoServiceFactory.getNemoService().StopCamera(VideoCaptureOrdinalManaged.CAP_ORDINAL_MAIN);

            LocalCameraBd.Child = null;
        }

        public void onUserProfileChanged(UserProfile profile)
        {
            // Only revalidates the saved camera against the new profile's settings; the combo box
            // keeps its items until the next Init or device event.
            mAppSettngsInfo = AppUIState.getIntance().AppSettingsInfo;
            CheckVideoInDevice();
        }

        /// <summary>
        /// Only video-input events matter. On removal CheckVideoInDevice keeps the saved camera
        /// when it is still present, else falls back to the first remaining device and saves it.
        /// </summary>
        public void onMediaDeviceChanged(MediaDevTypeManaged type, MediaDevEventManaged evt)
        {
            mAppSettngsInfo = AppUIState.getIntance().AppSettingsInfo;
            log.Info("onMediaDeviceChanged type: " + type + ", evt:" + evt);
            if (type != MediaDevTypeManaged.MEDIA_DEV_VIDEO_IN)
            {
                return;
            }
            if (evt == MediaDevEventManaged.MEDIA_DEV_REMOVED)
            {
                CheckVideoInDevice();

                // This saves even when the saved camera is still present, which rewrites unchanged
                // settings.
                SetAppSettingsInfo();
            }
            // Runs for arrivals too, so a new camera appears in the list while the selection stays
            // on the saved ID.
            isInitSelectChanged = true;
            InitVideoInDeviceList();
            isInitSelectChanged = false;
        }

        private void CheckVideoInDevice()
        {
            videoInDeviceList = NemoServiceFactory.getNemoService().GetMediaDevList(MediaDevTypeManaged.MEDIA_DEV_VIDEO_IN);
            // With no cameras, the flag is set and the saved ID is left as it is.
            if (videoInDeviceList.Length <= 0)
            {
                DataManager.GetInstance().NoCameraAvailable = true;
                return;
            }
            int i = 0;
            bool flag = false;
            ChooseDevParamManaged chooseParam = new ChooseDevParamManaged();
            flag = false;
            if (videoInDeviceList.Length > 0)
            {
                // Example: with cameras [A, B] and saved B, B is selected and nothing is saved;
                // with saved C (unplugged), it falls through to select A, store A as videoInID and
                // save it.
                for (i = 0; i < videoInDeviceList.Length; i++)
                {
                    if (videoInDeviceList[i].symbolicLink.Equals(mAppSettngsInfo.videoInID))
                    {
                        flag = true;
                        chooseParam.devType = MediaDevTypeManaged.MEDIA_DEV_VIDEO_IN;
                        chooseParam.symbolicLink = videoInDeviceList[i].symbolicLink;
                        chooseParam.vidCapOrdinal = VideoCaptureOrdinalManaged.CAP_ORDINAL_MAIN;
                        NemoServiceFactory.getNemoService().ChooseMediaDev(chooseParam);
                        // StartCamera runs only when CameraMuteStatus returns true; otherwise the
                        // device is chosen but not started.
                        if (AppUIState.getIntance().CameraMuteStatus())
                        {
                            NemoServiceFactory.getNemoService().StartCamera(VideoCaptureOrdinalManaged.CAP_ORDINAL_MAIN);
                        }
                        break;
                    }
                }
                if (!flag)
                {
                    mAppSettngsInfo.videoInID = videoInDeviceList[0].symbolicLink;
                    chooseParam.devType = MediaDevTypeManaged.MEDIA_DEV_VIDEO_IN;
                    chooseParam.symbolicLink = videoInDeviceList[0].symbolicLink;
                    chooseParam.vidCapOrdinal = VideoCaptureOrdinalManaged.CAP_ORDINAL_MAIN;
                    NemoServiceFactory.getNemoService().ChooseMediaDev(chooseParam);
                    if (AppUIState.getIntance().CameraMuteStatus())
                    {
                        NemoServiceFactory.getNemoService().StartCamera(VideoCaptureOrdinalManaged.CAP_ORDINAL_MAIN);
                    }
                    SetAppSettingsInfo();
                }
            }
        }

        private void InitVideoInDeviceList()
        {
            videoDeviceComboBox.Items.Clear();
            videoInDeviceList = NemoServiceFactory.getNemoService().GetMediaDevList(MediaDevTypeManaged.MEDIA_DEV_VIDEO_IN);
            if (videoInDeviceList.Length <= 0)
            {
                log.Info("InitAudioInDeviceList videoInDeviceList is null");
                return;
            }
            int item_idx = 0;
            item_idx = 0;
            for (; item_idx < videoInDeviceList.Length; ++item_idx)
            {
                videoDeviceComboBox.Items.Add(new CameraListItem(videoInDeviceList[item_idx]));
            }
            if (item_idx >= 0)
            {
                videoDeviceComboBox.SelectedIndex = 0; //设置第一项播放器为当前的默认播放设备项
                // The first item is the default; the loop moves the selection to the saved ID. For
                // example, saved B in [A, B, C] selects index 1, and an unknown ID leaves index 0.
                for (int i = 0; i < videoInDeviceList.Length; i++)
                {
                    if (videoInDeviceList[i].symbolicLink.Equals(mAppSettngsInfo.videoInID))
                    {
                        videoDeviceComboBox.SelectedIndex = i;
                        break;
                    }
                }
            }
        }

        private void videoDeviceComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ChooseDevParamManaged chooseParam = new ChooseDevParamManaged();

            int selected_item_idx = videoDeviceComboBox.SelectedIndex;
            // Index -1 comes from the list being cleared; changes made while isInitSelectChanged
            // is set are ignored.
            if (selected_item_idx < 0 || isInitSelectChanged)
            {
                return;
            }
            // The bounds check guards against the combo box and videoInDeviceList getting out of
            // step.
            if (selected_item_idx < videoInDeviceList.Length)
            {
                chooseParam.devType = MediaDevTypeManaged.MEDIA_DEV_VIDEO_IN;
                chooseParam.symbolicLink = videoInDeviceList[selected_item_idx].symbolicLink;
                chooseParam.vidCapOrdinal = VideoCaptureOrdinalManaged.CAP_ORDINAL_MAIN;
                NemoServiceFactory.getNemoService().ChooseMediaDev(chooseParam);

                // The chosen camera's ID is saved at once, so the selection persists without a
                // separate save step.
                mAppSettngsInfo.videoInID = videoInDeviceList[selected_item_idx].symbolicLink;
                SetAppSettingsInfo();
            }
        }

        private void SetAppSettingsInfo()
        {
            AppUIState.getIntance().AppSettingsInfo = mAppSettngsInfo;
        }

        private void VideoImageCB_Click(object sender, RoutedEventArgs e)
        {
            // The checkbox state is passed straight through as the local preview flip flag for the
            // main capture.
            NemoServiceFactory.getNemoService().SetLocalPreviewFlipping(VideoCaptureOrdinalManaged.CAP_ORDINAL_MAIN, VideoImageCB.IsChecked.Value);
        }
    }
}
