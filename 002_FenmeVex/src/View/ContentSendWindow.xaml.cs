using System.Windows;
using System.Windows.Input;
using VellaLix.Service;
using WinRTCSDK;

namespace FenmeVex.View
{
    /// <summary>
    /// The floating bar shown at the top of the screen while this side sends content; it stops
    /// the sharing.
    /// </summary>
    public partial class ContentSendWindow : Window
    {
        public ContentSendWindow()
        {
            InitializeComponent();
            Left = (SystemParameters.PrimaryScreenWidth - Width) / 2;
            Top = 0;
        }

        private void StopShare_Click(object sender, RoutedEventArgs e)
        {
            AppUIState ui = AppUIState.getIntance();
            NemoServiceFactory.getNemoService().dualStreamStop(ui.CallIndex, ui.DualStreamMode, DualStreamTypeManaged.DualStreamType_Sender);
        }

        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }
    }
}
