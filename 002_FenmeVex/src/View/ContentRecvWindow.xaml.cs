using System.ComponentModel;
using System.Windows;
using log4net;
using FenmeVex.ViewModel;
using VellaLix.Service;
using WinRTCSDK;

namespace FenmeVex.View
{
    /// <summary>
    /// Shows received content: the content video tile of the layout, or the image frames of
    /// picture content. For a content-only join it is also the call window (ContentRecvViewModel).
    /// </summary>
    public partial class ContentRecvWindow : Window
    {
        private static ILog log = LogManager.GetLogger(typeof(ContentRecvWindow).Name);

        private ContentRecvViewModel mVM = new ContentRecvViewModel();

        public ContentRecvWindow()
        {
            InitializeComponent();
            DataContext = mVM;
            mVM.CallWindow = this;
        }

        public void Show(bool isHideToolBar)
        {
            Toolbar.Visibility = isHideToolBar ? Visibility.Collapsed : Visibility.Visible;
            Show();
        }

        public void ShowToolBar()
        {
            Toolbar.Visibility = Visibility.Visible;
        }

        public void StartTimer()
        {
            mVM.startTimer();
        }

        /// <summary>
        /// The content entry of the layout; an entry with no source id clears the picture.
        /// </summary>
        public void SetContentVideoResource(SDKLayoutInfoManaged layout)
        {
            ContentImage.Visibility = Visibility.Collapsed;
            if (string.IsNullOrEmpty(layout.dataSourceID))
            {
                ContentHost.Child = null;
            }
            else
            {
                ContentHost.Child = CallSessionWindow.Detach(NemoServiceFactory.getNemoService().getVideoElement(layout.dataSourceID));
            }
        }

        /// <summary>
        /// Picture content: the frames of onContentFrameReady replace the video tile.
        /// </summary>
        public void SetContentImageResource()
        {
            ContentHost.Child = null;
            ContentImage.Visibility = Visibility.Visible;
        }

        public void DisableSharingBtn()
        {
            mVM.SharingEnabled = false;
        }

        public void EnableSharingBtn()
        {
            mVM.SharingEnabled = true;
        }

        public void NormalWindow()
        {
            WindowState = WindowState.Normal;
            Activate();
        }

        public void MinimizeWindow()
        {
            WindowState = WindowState.Minimized;
        }

        public void onConfMgmtStateChanged(ConfMgmtInfoManaged info)
        {
            log.Info("onConfMgmtStateChanged");
        }

        private void PasswordOK_Click(object sender, RoutedEventArgs e)
        {
            mVM.validatePassword(PasswordInput.Password);
        }

        /// <summary>
        /// Closing the window by hand during a call hangs up; it closes when the call has ended.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            if (!mVM.CanClose)
            {
                e.Cancel = true;
                mVM.HangUpExecute();
            }
        }
    }
}
