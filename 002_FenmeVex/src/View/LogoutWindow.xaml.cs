/*
 * Asks the user to confirm logging out and raises YesClicked when OK is pressed and a handler is
 * attached. mIsLogout records that the event was raised, so Window_Closed calls
 * AppUIState.SetMainWindowShadow(1) only when the dialog closes without a logout.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace FenmeVex.View
{
    /// <summary>
    /// LogoutWindow.xaml 的交互逻辑
    /// </summary>
    public partial class LogoutWindow : Window
    {
        public delegate void delYesClicked();

        public event delYesClicked YesClicked;

        private bool mIsLogout;

        public LogoutWindow()
        {
            this.InitializeComponent();
        }

        private void TitleBar_MouseMove(object sender, MouseEventArgs e)
        {
            if ( e.LeftButton == MouseButtonState.Pressed )
            {
                DragMove();
            }
        }

        private void BtnMainClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void Yes_Button_Click(object sender, RoutedEventArgs e)
        {
            // With no subscriber, OK behaves like Cancel: mIsLogout stays false and the shadow
            // call runs on close.
            if ( YesClicked != null )
            {
                // The flag is set before the event is raised, so it is already true if a handler
                // closes this window.
                mIsLogout = true;
                YesClicked();
            }

            this.Close();
        }

        private void Cancel_Button_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            if ( !mIsLogout )
            {
                AppUIState.getIntance().SetMainWindowShadow(1);
            }
        }
    }
}
