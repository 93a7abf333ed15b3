using System;
using System.Windows;
using VellaLix.Service;
using WinRTCSDK;

namespace FenmeVex.View
{
    /// <summary>
    /// Modal choice of the camera to share (every camera but the one the call uses). OK makes it
    /// the second capture device and records it in AppUIState.SharingLocalCameraLink; Cancel
    /// leaves that empty.
    /// </summary>
    public partial class SharingCameraSettingWindow : Window
    {
        private bool mClosedByButton = false;

        public SharingCameraSettingWindow()
        {
            InitializeComponent();
            string mainCamera = AppUIState.getIntance().AppSettingsInfo.videoInID;
            foreach (MediaDevInfoManaged dev in NemoServiceFactory.getNemoService().GetMediaDevList(MediaDevTypeManaged.MEDIA_DEV_VIDEO_IN))
            {
                if (!dev.symbolicLink.Equals(mainCamera))
                {
                    CameraComboBox.Items.Add(new CameraListItem(dev));
                }
            }
            if (CameraComboBox.Items.Count > 0)
            {
                CameraComboBox.SelectedIndex = 0;
            }
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            CameraListItem item = CameraComboBox.SelectedItem as CameraListItem;
            if (item != null)
            {
                ChooseDevParamManaged param = new ChooseDevParamManaged();
                param.devType = MediaDevTypeManaged.MEDIA_DEV_VIDEO_IN;
                param.symbolicLink = item.DevInfo.symbolicLink;
                param.vidCapOrdinal = VideoCaptureOrdinalManaged.CAP_ORDINAL_VICE;
                NemoServiceFactory.getNemoService().ChooseMediaDev(param);
                AppUIState.getIntance().SharingLocalCameraLink = item.DevInfo.symbolicLink;
            }
            mClosedByButton = true;
            AppUIState.getIntance().CloseSharingCameraSettingWindow();
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            mClosedByButton = true;
            AppUIState.getIntance().CloseSharingCameraSettingWindow();
        }

        /// <summary>
        /// Closed from the title bar: AppUIState drops the window too.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            if (!mClosedByButton)
            {
                AppUIState.getIntance().CloseSharingCameraSettingWindow();
            }
        }
    }
}
