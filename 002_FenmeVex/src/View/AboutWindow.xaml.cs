using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace FenmeVex.View
{
    /// <summary>
    /// AboutWindow.xaml 的交互逻辑
    /// </summary>
    public partial class AboutWindow : Window
    {
        /// <summary>
        /// 构造函数。
        /// </summary>
        public AboutWindow()
        {
            this.InitializeComponent();
        }


        /// <summary>
        /// 拖动窗口
        /// </summary>
        /// <param name="sender">未使用</param>
        /// <param name="e">未使用</param> 
        private void TitleBar_MouseMove(object sender, MouseEventArgs e)
        {
            // DragMove must only be called while the left button is down. The title bar and the
            // body both route here, so either can drag the window.
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                DragMove();
            }
        }


        /// <summary>
        /// 关闭窗口
        /// </summary>
        /// <param name="sender">未使用</param>
        /// <param name="e">未使用</param>
        private void BtnMainClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }


        /// <summary>
        /// 关闭窗口
        /// </summary>
        /// <param name="sender">未使用</param>
        /// <param name="e">未使用</param>
        private void Yes_Button_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// 检查版本升级，并关闭窗口
        /// </summary>
        /// <param name="sender">未使用</param>
        /// <param name="e">未使用</param>
        private void CheckUpgradeBtn_Click(object sender, RoutedEventArgs e)
        {
            // The version request is only sent when upgrades are enabled in the debug config. The
            // window closes in both cases and does not wait for the reply.
            if (AppUIState.getIntance().CommonDebugConfig.upgradeEnable)
                VellaLix.Service.NemoServiceFactory.getNemoService().restGetLatestVersion("desktop_pc");

            Close();
        }
    }
}
