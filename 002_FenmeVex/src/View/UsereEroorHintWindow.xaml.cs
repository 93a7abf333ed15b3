/*
 * A modal window that shows one error message, with close and Yes buttons that both just close it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace FenmeVex.View
{
    /// <summary>
    /// UserLoginErrorHintWindow.xaml 的交互逻辑
    /// </summary>
    public partial class UserLoginErrorHintWindow : Window
    {

        /// <summary>
        /// The constructor itself shows the window modally through SetHintInfo, so `new` does not
        /// return until the user closes it. Calling Show or ShowDialog on the closed instance
        /// afterwards throws InvalidOperationException.
        /// </summary>
        public UserLoginErrorHintWindow(string errorInfo)
        {
            InitializeComponent(); 
            SetHintInfo(errorInfo);
        }

        private void SetHintInfo(string errorInfo)
        { 
            // The text is set before ShowDialog, so the message is visible when the dialog first
            // appears.
            tbErrorInfo.Text =  errorInfo;
            ShowDialog();
        }
        private void TitleBar_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                this.DragMove();
            }
        }
        private void BtnMainClose_Click(object sender, RoutedEventArgs e)
        { 
            this.Close();
        }

        private void Yes_Button_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
