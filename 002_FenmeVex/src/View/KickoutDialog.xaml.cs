/*
 * A modal dialog with two choices. The close and Yes buttons only close it. Relogin asks the login
 * window's view model to log in again and then closes the dialog.
 */
using FenmeVex.ViewModel; 
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace FenmeVex.View
{
    /// <summary>
    /// KickoutDialog.xaml 的交互逻辑
    /// </summary>
    public partial class KickoutDialog : Window
    {
        public KickoutDialog()
        {
            InitializeComponent();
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

        private void Relogin_Button_Click(object sender, RoutedEventArgs e)
        {
            // This assumes AppUIState.LoginWindow exists and its DataContext is a LoginViewModel.
            // Otherwise the cast throws before the dialog closes.
            LoginViewModel vModel = (LoginViewModel)AppUIState.getIntance().LoginWindow.DataContext;
            vModel.reLogin();
            this.Close();
        }
    }
}
