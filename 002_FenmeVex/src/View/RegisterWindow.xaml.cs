/*
 * Runs a four-step registration wizard and a password-reset variant of it, using the shared
 * DataManager singleton as binding source and state store. Button handlers check input locally and
 * then run a DataManager command. The replies come back through the public on...Result methods,
 * which swap the visible step panel or show an error hint. Step 1 asks for a code for the phone
 * number, step 2 checks that code, step 3 sends name and password, and step 4 sends an email and
 * closes. Closing the window wipes the registration fields in DataManager and notifies AppUIState.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using System.Windows.Threading;
using FenmeVex.ViewModel;
using System.Text.RegularExpressions;
using VellaLix.Module.RestAPI;

namespace FenmeVex.View
{
    /// <summary>
    /// RegisterWindow.xaml 的交互逻辑
    /// </summary>
    public partial class RegisterWindow : Window
    {
        public RegisterWindow(bool isForgot = false)
        {
            InitializeComponent();
            // The window binds to the same DataManager instance that its commands and callbacks
            // use, so values held there outlive this window until Window_Closed clears them.
            DataContext = DataManager.GetInstance();
        }

        public void SetForgotStatus(bool isForgot = false)
        {
            // The flag lives on DataManager, where onRestChangedPasswordResult reads it later;
            // passing false only clears the flag and changes no control's visibility.
            DataManager.GetInstance().IsForgotStat = isForgot;
            if (isForgot == true)
            {
                // Reset mode swaps in the reset title and shows the reset button and new-password
                // input in place of the register verify button.
                tbRegisterTitle.Text = (string)Application.Current.FindResource("forgotPasswdTitle");
                this.Title = (string)Application.Current.FindResource("forgotPasswdTitle");
                ForgotPasswordVerifyBtn.Visibility = System.Windows.Visibility.Visible;
                ForgotPasswordInput.Visibility = System.Windows.Visibility.Visible;
                RegisterVerifyBtn.Visibility = System.Windows.Visibility.Hidden;
            }
        }

        public void onRestChangedPasswordResult(RestAPIResults result)
        {
            if (result == RestAPIResults.REST_API_SUCCESS)
            {
                // In reset mode a successful change ends the flow, so the window closes, which
                // also runs Window_Closed and clears the stored fields; registration instead moves
                // from step 2 to step 3.
                if (DataManager.GetInstance().IsForgotStat == true)
                {
                    this.Close();
                    return;
                }
                this.RegisterStep2.Visibility = System.Windows.Visibility.Hidden;
                this.RegisterStep3.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                // A failed reply reuses the verification-code hint, the same one
                // ResetPasswordBtn_Click shows for a malformed code.
                this.tbVerificationCodeInputErrorHint.Visibility = System.Windows.Visibility.Visible;
            }
        }

        public void onRestGetVerificationCodeResult(RestAPIResults result)
        {
            if (result == RestAPIResults.REST_API_SUCCESS)
            {
                // Only success leaves step 1, and the resend timer starts at the same moment step
                // 2 appears.
                this.RegisterStep1.Visibility = System.Windows.Visibility.Hidden;
                this.RegisterStep2.Visibility = System.Windows.Visibility.Visible;
                DataManager.GetInstance().StartResendTimer();
                return;
            }
            else if (result == RestAPIResults.REST_API_VERIFICATION_CODE_ERROR_TELEPHONE_NUMBER_NULL)
            {
                // Each known failure code picks its own hint text; REACH_MAX_TIMES and SEND_FAILED
                // share one text.
                this.tbCellphoneInputErrorHint.Text = (string)Application.Current.FindResource("TBCellphoneInputErrorHint");
            }
            else if (result == RestAPIResults.REST_API_VERIFICATION_CODE_ERROR_ALREADY_EXISTED)
            {
                this.tbCellphoneInputErrorHint.Text = (string)Application.Current.FindResource("TBVerificationCodeErrorAlreadyExistedHint");
            }
            else if (result == RestAPIResults.REST_API_VERIFICATION_CODE_ERROR_AREA_CODE_NULL)
            {
                this.tbCellphoneInputErrorHint.Text = (string)Application.Current.FindResource("TBVerificationCodeErrorNumberNullHint");
            }
            else if (result == RestAPIResults.REST_API_VERIFICATION_CODE_ERROR_REACH_MAX_TIMES ||
                result == RestAPIResults.REST_API_VERIFICATION_CODE_ERROR_SEND_FAILED)
            {
                this.tbCellphoneInputErrorHint.Text = (string)Application.Current.FindResource("TBVerificationCodeErrorMaxTimesHint");
            }
            // Every non-success result reaches here and shows the hint; a code not matched above
            // leaves the text as it was, whether from the XAML or from an earlier reply.
            this.tbCellphoneInputErrorHint.Visibility = System.Windows.Visibility.Visible;
        }

        public void onRestVerifyVerificationCodeResult(RestAPIResults result)
        {
            if (result == RestAPIResults.REST_API_SUCCESS)
            {
                // On failure the user stays on step 2 with the hint shown and can retry.
                this.RegisterStep2.Visibility = System.Windows.Visibility.Hidden;
                this.RegisterStep3.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                this.tbVerificationCodeInputErrorHint.Visibility = System.Windows.Visibility.Visible;
            }
        }

        public void onRestRegisterResult(RestAPIResults result)
        {
            // Only success is handled; any other result leaves step 3 visible with no hint.
            if (result == RestAPIResults.REST_API_SUCCESS)
            {
                this.RegisterStep3.Visibility = System.Windows.Visibility.Hidden;
                this.RegisterStep4.Visibility = System.Windows.Visibility.Visible;
            }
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

        private void Window_Closed(object sender, EventArgs e)
        {
            // Clearing these fields on the singleton keeps a later RegisterWindow, which binds to
            // the same instance, from showing this session's entries.
            DataManager.GetInstance().RegisterAccount = string.Empty;
            DataManager.GetInstance().RegisterCellphone = string.Empty;
            DataManager.GetInstance().RegisterName = string.Empty;
            DataManager.GetInstance().RegisterPassword = string.Empty;
            DataManager.GetInstance().RegisterVerificationCode = string.Empty;
            DataManager.GetInstance().RegisterVerificationCodeHint = string.Empty;
            DataManager.GetInstance().ForgotPassword = string.Empty;

            AppUIState.getIntance().CloseRegisterWindow();
        }

        private void Step1NextBtn_Click(object sender, RoutedEventArgs e)
        {
            // Accepts one or more digits and rejects an empty string; an accepted number asks for
            // the code, and the reply (onRestGetVerificationCodeResult) moves to step 2.
            bool isValid = Regex.IsMatch(tbRegisterCellphone.Text, @"^[0-9]\d*$");
            if (isValid == false)
            {
                tbCellphoneInputErrorHint.Visibility = Visibility.Visible;
            }
            else
            {
                tbCellphoneInputErrorHint.Visibility = Visibility.Hidden;
                DataManager.GetInstance().Register.Execute(null);
            }
        }

        private void Step2NextBtn_Click(object sender, RoutedEventArgs e)
        {
            // In .NET, \d also matches non-ASCII decimal digits, so the first character must be
            // 0-9 but later ones need not be; an empty box fails the match.
            bool isValid = Regex.IsMatch(tbRegisterVerificationCode.Text, @"^[0-9]\d*$");
            if (tbRegisterVerificationCode.Text.Length <= 0 || isValid == false)
            {
                tbVerificationCodeInputErrorHint.Visibility = Visibility.Visible;
            }
            else
            {
                tbVerificationCodeInputErrorHint.Visibility = Visibility.Hidden;
                DataManager.GetInstance().VerityCode.Execute(null);
            }
        }

        private void Step2PrevBtn_Click(object sender, RoutedEventArgs e)
        {
            // Going back only swaps the panels; the number typed in step 1 stays in its box.
            RegisterStep1.Visibility = Visibility.Visible;
            RegisterStep2.Visibility = Visibility.Hidden;
        }

        private void Step3NextBtn_Click(object sender, RoutedEventArgs e)
        {
            // Any one of ; : , = - ( ) @ # * \ [ ] { } or a tab, CR or LF anywhere in the name
            // rejects it, so "Li-Ming" fails on the hyphen while "Li Ming" passes.
            bool isContainBlankSign = Regex.IsMatch(tbRegisterName.Text, "[\\;\\:\\,\\=\\-\\(\\)\\@\\#*\\\\\\r\\n\\t\\]\\[\\}\\{]+");
            if (isContainBlankSign == true || tbRegisterName.Text.Length <= 0)
            {
                tbRegisterNameErrorHint.Visibility = Visibility.Visible;
            }
            else if (tbRegisterPassword.Text.Length < 6 || tbRegisterPassword.Text.Length > 16)
            {
                // Password length must be 6 to 16 characters inclusive: 5 characters fail, while 6
                // and 16 pass. The name hint is hidden here because the name has already passed.
                tbRegisterNameErrorHint.Visibility = Visibility.Hidden;
                tbRegisterPasswordErrorHint.Visibility = Visibility.Visible;
            }
            else
            {
                tbRegisterNameErrorHint.Visibility = Visibility.Hidden;
                tbRegisterPasswordErrorHint.Visibility = Visibility.Hidden;
                // The reply to this command arrives in onRestRegisterResult, which moves on to
                // step 4.
                DataManager.GetInstance().RegisterUserInfo.Execute(null);
            }
        }

        private void Step4NextBtn_Click(object sender, RoutedEventArgs e)
        {
            if (tbRegisterEmail.Text.Length <= 0)
            {
                tbRegisterEmailErrorHint.Visibility = Visibility.Visible;
            }
            else
            {
                tbRegisterEmailErrorHint.Visibility = Visibility.Hidden;
                // The window closes right after starting the email command, without waiting for
                // any reply.
                DataManager.GetInstance().RegisterEmail.Execute(null);
                this.Close();
            }
        }

        private void ResetPasswordBtn_Click(object sender, RoutedEventArgs e)
        {
            // Reset mode checks the code first and then checks that a new password was typed; a
            // code error shows only the code hint and leaves the password hint as it was.
            bool isValid = Regex.IsMatch(tbRegisterVerificationCode.Text, @"^[0-9]\d*$");
            if (tbRegisterVerificationCode.Text.Length <= 0 || isValid == false)
            {
                tbVerificationCodeInputErrorHint.Visibility = Visibility.Visible;
            }
            else if (tbForgotPassword.Text.Length <= 0)
            {
                tbResetPasswdInputErrorHint.Visibility = Visibility.Visible;
            }
            else
            {
                tbResetPasswdInputErrorHint.Visibility = Visibility.Hidden;
                tbVerificationCodeInputErrorHint.Visibility = Visibility.Hidden;
                // Reset runs the same VerityCode command as step 2, and the new password only has
                // to be non-empty here, while step 3 requires 6 to 16 characters.
                DataManager.GetInstance().VerityCode.Execute(null);
            }
        }
    }
}
