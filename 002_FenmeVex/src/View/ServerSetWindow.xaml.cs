/*
 * Lets the user view and change the server address. The window opens showing the stored address,
 * with the default host as a hint. Saving passes the address to the service's stored setting and
 * its live setting, then reinitializes the login window. Restore only refills the box, while
 * cancel and close discard any edits.
 */
using log4net;
using FenmeVex.ViewModel;
using System.Windows;
using System.Windows.Input;
using VellaLix.Module.RestAPI;
using VellaLix.Service;

namespace FenmeVex.View
{
    /// <summary>
    /// ServerSetWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ServerSetWindow : Window
    {
        /// <summary>
        /// 构造函数.
        /// </summary>
        public ServerSetWindow()
        {
            InitializeComponent();
            // The box starts with the stored address, and the hint text always shows the default
            // host for comparison.
            tbServerAddress.Text = NemoServiceFactory.getNemoService().dbGetServerAddress();
            tbServerHint.Text = GlobalDefs.ServerHost;
        }

        /// <summary>
        /// 移动标题栏, 用于没有标题栏的窗体.
        /// </summary>
        /// <param name="sender">事件的源.</param>
        /// <param name="e">事件数据.(e.LeftButton 鼠标左键被按下的. 检查是为了防止右键.)</param>
        private void TitleBar_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                this.DragMove();
            }
        }

        /// <summary>
        /// 保存服务器地址并退出.
        /// </summary>
        private void EnsureBtn_click(object sender, RoutedEventArgs e)
        {
            string address = tbServerAddress.Text;
            // An empty box falls back to the default host, so saving with nothing typed restores
            // the default.
            if (address == null || address == string.Empty)
            {
                address = GlobalDefs.ServerHost;
            }

            // Both service calls take the same address and run before InitLoginWindow, so the
            // login window is reinitialized only after the address is set.
            NemoServiceFactory.getNemoService().dbUpdateServerAddress(address);
            NemoServiceFactory.getNemoService().setServerAddress(address);

            AppUIState.getIntance().LoginWindow.InitLoginWindow();
            this.Close();
        }

        /// <summary>
        /// 恢复默认服务器设置.
        /// </summary>
        private void RestoreBtn_Click(object sender, RoutedEventArgs e)
        {
            // Only refills the box; nothing is saved until EnsureBtn_click runs.
            tbServerAddress.Text = GlobalDefs.ServerHost;
        }


        /// <summary>
        /// 取消设置服务器.
        /// </summary>
        private void CancelBtn_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// 关闭窗口.
        /// </summary>
        private void CloseBtn_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
