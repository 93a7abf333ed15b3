// The e-mail verification notice.
// SettingsGeneralPage opens it (dimming the main window) once restBindEmail succeeded
// (onRestBindEmailResult); it says where the verification mail went. The verified state arrives
// later through onAccessServerValidateMailSuccessed.
using System;
using System.Windows;

namespace FenmeVex.View
{
    /// <summary>
    /// EmailVerifyWindow.xaml 的交互逻辑
    /// </summary>
    public partial class EmailVerifyWindow : Window
    {
        /// <summary>
        /// isModifyEmail is true when the address was newly set or changed, false when an existing
        /// address is verified again.
        /// </summary>
        public EmailVerifyWindow(bool isModifyEmail)
        {
            InitializeComponent();
            tbHint.Text = (string)Application.Current.FindResource(isModifyEmail ? "emailSavedVerifySent" : "emailVerifySentAgain");
            tbEmail.Text = AppUIState.getIntance().UserProfile.email;
        }

        private void Yes_Button_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            AppUIState.getIntance().SetMainWindowShadow(1);
        }
    }
}
