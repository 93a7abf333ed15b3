/*
 * Collects the current password, a new password and its confirmation, and sends a change request
 * through the Nemo service once all three pass their checks. Each password box validates itself on
 * LostFocus, stores the result in its flag, and shows or hides its hint. The OK handler reads
 * those flags instead of validating again, except that it compares the new password and
 * confirmation once more. The window binds to the shared DataManager instance, and whenever it
 * closes it calls AppUIState.SetMainWindowShadow(1).
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using FenmeVex.ViewModel;
using VellaLix.Service;

namespace FenmeVex.View
{
    /// <summary>
    /// ChangePasswordWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ChangePasswordWindow : Window
    {
        /// <summary>
        /// Each flag starts false, so pressing OK before a box has lost focus shows that box's hint
        /// and sends nothing.
        /// </summary>
        private bool mCurrentPasswordCorrect;
        private bool mNewPasswordCorrect;
        private bool mNewPasswordEnsureCorrect;

        public ChangePasswordWindow()
        {
            this.InitializeComponent();
            this.DataContext = FenmeVex.ViewModel.DataManager.GetInstance();
            // DataManager is a shared instance, so its password properties are cleared here to
            // keep values from an earlier use from carrying over.
            FenmeVex.ViewModel.DataManager.GetInstance().CurrentPassword = string.Empty;
            FenmeVex.ViewModel.DataManager.GetInstance().NewPassword = string.Empty;
            FenmeVex.ViewModel.DataManager.GetInstance().NewPasswordEnsure = string.Empty;
        }

        private void TitleBar_MouseMove(object sender, MouseEventArgs e)
        {
            if ( e.LeftButton == MouseButtonState.Pressed )
            {
                DragMove();
            }
        }

        /// <summary>
        /// Closed runs however the window is closed (OK, Cancel or the title-bar button), so the
        /// shadow call is made on every closing.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            AppUIState.getIntance().SetMainWindowShadow(1);
            this.Close();
        }

        private void Cancel_Button_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void Yes_Button_Click(object sender, RoutedEventArgs e)
        {
            // The new password may have been edited after the confirmation was checked.
            if ( tbNewPassword.Password != tbNewPasswordEnsure.Password )
            {
                mNewPasswordEnsureCorrect = false;
            }
            // The request is sent only when all three flags hold. It passes the two boxes'
            // passwords and two empty strings.
            if ( mCurrentPasswordCorrect && mNewPasswordCorrect && mNewPasswordEnsureCorrect )
            {
                NemoServiceFactory.getNemoService().restModifyPassword(tbCurrentPassword.Password, tbNewPassword.Password, "", "");
                this.Close();
            }

            // After a successful send all three flags are true, so none of these hints appear.
            // Otherwise every failing field shows its hint, not just the first one.
            if ( !mCurrentPasswordCorrect )
            {
                currentPasswordHint.Visibility = Visibility.Visible;
            }
            if ( !mNewPasswordCorrect )
            {
                newPasswdHint.Visibility = Visibility.Visible;
            }
            if ( !mNewPasswordEnsureCorrect )
            {
                newPasswdEnsureHint.Visibility = Visibility.Visible;
            }
        }

        private void BtnMainClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void tbCurrentPassword_LostFocus(object sender, RoutedEventArgs e)
        {
            // The check is made locally, against the login password that AppUIState holds.
            string sPasswordInput = AppUIState.getIntance().LoginPassword;
            string sPasswordFromUser = tbCurrentPassword.Password;
            if ( sPasswordInput != sPasswordFromUser )
            {
                mCurrentPasswordCorrect = false;

                currentPasswordHint.Visibility = Visibility.Visible;
            }
            else
            {
                mCurrentPasswordCorrect = true;

                currentPasswordHint.Visibility = Visibility.Collapsed;
            }
        }

        private void tbNewPassword_LostFocus(object sender, RoutedEventArgs e)
        {
            // The length must be 6 to 16 inclusive. For example, 5 characters fails, 6 and 16
            // pass, and 17 fails.
            int iTmp = tbNewPassword.Password.Length;
            if ( iTmp < 6 || iTmp > 16 )
            {
                mNewPasswordCorrect = false;

                newPasswdHint.Visibility = Visibility.Visible;
            }
            else
            {
                mNewPasswordCorrect = true;

                newPasswdHint.Visibility = Visibility.Collapsed;
            }
        }

        private void tbNewPasswordEnsure_LostFocus(object sender, RoutedEventArgs e)
        {
            // Compared when the confirmation box loses focus; OK compares the two boxes again, in
            // case the new password was edited afterwards.
            string sPasswordFromUser = tbNewPassword.Password;
            string sPasswordEnsured = tbNewPasswordEnsure.Password;
            // String != is an ordinal, case-sensitive comparison, so "Abc123" and "abc123" count
            // as different.
            if ( sPasswordFromUser != sPasswordEnsured )
            {
                mNewPasswordEnsureCorrect = false;

                newPasswdEnsureHint.Visibility = Visibility.Visible;
            }
            else
            {
                mNewPasswordEnsureCorrect = true;

                newPasswdEnsureHint.Visibility = Visibility.Collapsed;
            }
        }
    }
}
