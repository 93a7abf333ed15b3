/*
 * Shows a modal message dialog and reports which button closed it. Callers use the static Show,
 * which creates a new window, fills its title and message text elements, blocks in ShowDialog, and
 * then reads Result, which the button handlers set just before closing.
 */
using log4net;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace FenmeVex.View
{
    /// <summary>
    /// CustomMessageBox.xaml 的交互逻辑
    /// </summary>
    public partial class CustomMessageBox : Window
    {
        private MessageBoxResult mResult = MessageBoxResult.None;
        internal MessageBoxResult Result
        {
            get
            {
                return mResult;
            }
            set
            {
                mResult = value;
            }
        }


        private static CustomMessageBox mDialog;

        /// <summary>
        /// Private, so windows are only created through Show.
        /// </summary>
        private CustomMessageBox()
        {
            InitializeComponent();
        }

        public static MessageBoxResult Show(string title, string message)
        {
            MessageBoxResult result = MessageBoxResult.None;
            mDialog = new CustomMessageBox();
            mDialog.title.Text = title;
            mDialog.message.Text = message;
            mDialog.ShowDialog();
            // Stays None if the window was closed without any of the three button handlers
            // running.
            result = mDialog.Result;
            return result;
        }

        /// <summary>
        /// 标题移动手型
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TitleBar_MouseMove(object sender, MouseEventArgs e)
        {
            // WPF's DragMove requires the left mouse button to be down, so this check keeps plain
            // hovering over the title bar from starting a drag.
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                this.DragMove();
            }
        }

        private void BtnMainClose_Click(object sender, RoutedEventArgs e)
        {
            this.Result = MessageBoxResult.Cancel;
            this.Close();
        }

        private void Yes_Button_Click(object sender, RoutedEventArgs e)
        {
            this.Result = MessageBoxResult.OK;
            this.Close();
        }

        private void Cancel_Button_Click(object sender, RoutedEventArgs e)
        {
            this.Result = MessageBoxResult.Cancel ;
            this.Close();
        }
    }
}
