using System;
using System.Windows;
using System.Windows.Input;
using VellaLix.Service;
using WinRTCSDK;

namespace FenmeVex.View
{
    /// <summary>
    /// While the second camera is shared: starts it, shows its picture and stops the sharing.
    /// AppUIState stops the camera when the sharing is idle again.
    /// </summary>
    public partial class CameraShareWindow : Window
    {
        public CameraShareWindow()
        {
            InitializeComponent();
            NemoServiceFactory.getNemoService().StartCamera(VideoCaptureOrdinalManaged.CAP_ORDINAL_VICE);
            VideoHost.Child = CallSessionWindow.Detach(NemoServiceFactory.getNemoService().getVideoElement4Camera(VideoCaptureOrdinalManaged.CAP_ORDINAL_VICE));
        }

        private void StopShare_Click(object sender, RoutedEventArgs e)
        {
            AppUIState ui = AppUIState.getIntance();
            NemoServiceFactory.getNemoService().dualStreamStop(ui.CallIndex, ui.DualStreamMode, DualStreamTypeManaged.DualStreamType_Sender);
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            VideoHost.Child = null;
        }

        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }
    }
}
