/*
 * Code-behind for the login window, which switches between three panels: normal login, anonymous
 * call, and a three-step register or reset-password panel. It switches them by toggling the
 * Visibility of grids and step panels. LoginViewModel is the DataContext; every handler casts it
 * back, and it keeps login state, error text and the register fields. REST results come back
 * through the public onRest… methods, which advance a step or show a hint. Step1PrevBtn_Click is
 * the common reset back to normal login. Shared launch and branding data is read from and written
 * to the AppUIState singleton.
 */
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Input;

using VellaLix.Module.RestAPI;
using VellaLix.Service;

using FenmeVex.ViewModel;
using System.Diagnostics;
using System.Text.RegularExpressions;
using FenmeVex.View.Common;

namespace FenmeVex.View
{
    /// <summary>
    /// LoginWindow.xaml 的交互逻辑
    /// </summary>
    public partial class LoginWindow : Window
    {
        /// <summary>
        /// 日志
        /// </summary>
        private static log4net.ILog log = log4net.LogManager.GetLogger(typeof(LoginWindow).Name);
        /// <summary>
        /// 注册网页链接
        /// </summary>
        private string RegisterWebsiteLorlelia = "http://new.meetportal.example/home/register.html";

        /// <summary>
        /// 找回密码网页链接
        /// </summary>
        private string FindpswWebsiteLorlelia = "http://c.meetportal.example/findpwd.html";

        /// <summary>
        /// 服务协议网页链接
        /// </summary>
        private string ServiceAgreementLorlelia = "http://www.meetportal.example/videoagreement.html";

        /// <summary>
        /// 构造函数
        /// </summary>
        public LoginWindow()
        {
            // InitializeComponent has to run first, because every later line touches named
            // controls (tbTitle, CallNumberTB, ServiceAgreementSP) that only exist after the XAML
            // is loaded.
            InitializeComponent();
            // Every handler casts DataContext to LoginViewModel, so assigning a DataContext of
            // another type would make those casts throw InvalidCastException.
            this.DataContext = new LoginViewModel();
            ((LoginViewModel)this.DataContext).PropertyChanged += LoginViewModel_PropertyChanged;
            // When the application was started for an anonymous call, the anonymous panel and its
            // fields are filled in and shown straight away, before the window is displayed.
            if (AppUIState.getIntance().mAnonymousLogin)
            {
                this.AnonymousCallNotify();
            }
            // An empty title marks the normal login panel; the anonymous and register panels put
            // their own resource text here.
            tbTitle.Text = "";

            // The window Title is replaced only for the three named variants; for the TorreRa key
            // or any unmatched key, the Title from the XAML stays.
            if (!AppUIState.getIntance().CustomerizedKey.Equals(AppUIState.getIntance().TorreRaCustomizedName)) {
                if (AppUIState.getIntance().CustomerizedKey.Equals(AppUIState.getIntance().RENREDEXCustomizedName)) {
                    Title = (string) Application.Current.FindResource("CUSTOM_RENREDEX_TITLE");
                }
                else if (AppUIState.getIntance().CustomerizedKey.Equals(AppUIState.getIntance().LorleliaCustomizedName)) {
                    Title = (string)Application.Current.FindResource("CUSTOM_LORLELIA_TITLE");
                }
                else if (AppUIState.getIntance().CustomerizedKey.Equals(AppUIState.getIntance().ValsaZaCustomizedName)) {
                    Title = (string)Application.Current.FindResource("CUSTOM_VALSAZA_TITLE");
                    // Only this variant hides the service agreement panel, and Collapsed also
                    // frees its layout space.
                    ServiceAgreementSP.Visibility = Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// 匿名呼叫过来时，远程通知界面，并从后台服务获取数据
        /// </summary>
        public void AnonymousCallNotify()
        {
            log.Info("---jdoe---: AnonymousCallNotify");
            // The server address arrives Base64-encoded after the "addr=" key of the launch
            // string; a missing or empty value leaves the current server unchanged.
            string address = StringHandle.AnalysisCommon(AppUIState.getIntance().mAnonFulllStr, "addr=");
            if (address != null && address.Length > 0)
            {
                // FromBase64String throws FormatException on malformed text, and nothing here
                // catches it, so the exception reaches the constructor.
                byte[] b = System.Convert.FromBase64String(address);
                System.Text.UTF8Encoding utf8 = new System.Text.UTF8Encoding(false);
                string text = utf8.GetString(b);
                // The same decoded text is both stored through dbUpdateServerAddress and applied
                // through setServerAddress.
                VellaLix.Service.NemoServiceFactory.getNemoService().dbUpdateServerAddress(text);
                VellaLix.Service.NemoServiceFactory.getNemoService().setServerAddress(text);
            }
            
            // The meeting number comes from the "code=" key; the display name is whatever
            // DisplayNameTB holds at this point, since the launch string gives no name here.
            CallNumberTB.Text = StringHandle.AnalysisCommon(AppUIState.getIntance().mAnonFulllStr, "code=");
            ((LoginViewModel)this.DataContext).AnonymousNumber = CallNumberTB.Text;
            ((LoginViewModel)this.DataContext).AnonymousName = DisplayNameTB.Text;

            // Hidden rather than Collapsed keeps the normal panel's layout space, so both grids
            // can share the same area.
            this.gridAnonymousLogin.Visibility = Visibility.Visible;
            gridNormalLogin.Visibility = Visibility.Hidden;
        }
        /// <summary>
        /// 初始化
        /// </summary>
        public void InitLoginWindow()
        {
            // This is a case-sensitive string comparison: any stored address that differs from
            // GlobalDefs.ServerHost, including a null one, counts as a custom server.
            bool isdefaultserver = VellaLix.Module.RestAPI.GlobalDefs.ServerHost.Equals(NemoServiceFactory.getNemoService().dbGetServerAddress());

            // Registration and password recovery are only offered against the default server; on
            // any other server both links are hidden.
            if (isdefaultserver)
            {
                this.tbForgetPassword.Visibility = Visibility.Visible;
                this.tbRegisterAccount.Visibility = Visibility.Visible;
            }
            else
            {
                this.tbForgetPassword.Visibility = Visibility.Hidden;
                this.tbRegisterAccount.Visibility = Visibility.Hidden;
            }
        }

        #region --窗口功能实现--
        /// <summary>
        /// Closing the login window ends the whole application, including when the close button
        /// calls Close(); this is why a successful anonymous call hides the window instead.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            Application.Current.Shutdown();
        }

        private void TitleBar_MouseMove(object sender, MouseEventArgs e)
        {
            // DragMove throws InvalidOperationException unless the left button is down, so the
            // drag only starts while it is pressed.
            if (e.LeftButton == MouseButtonState.Pressed)
                this.DragMove();
        }
        #endregion

        /// <summary>
        /// 关闭登录窗口
        /// </summary>
        private void BtnMainClose_Click(object sender, RoutedEventArgs e)
        {
             // Close raises Closed, which reaches Window_Closed and shuts the application down.
             Close();
        }

        private void BtnMainMinimize_Click(object sender, RoutedEventArgs e)
        {
            this.WindowState = WindowState.Minimized;
        }

        private void listItem_Click(object sender, RoutedEventArgs e)
        {
            // Each history row has its own delete button, whose DataContext is the history entry.
            // IndexOf finds that entry's position in the combo box, and the position is passed to
            // DeleteHistory as it is; an entry that is not found gives -1.
            Button btn = (Button)sender;

            int index = this.comboUserHistory.Items.IndexOf(btn.DataContext);
            ((LoginViewModel)this.DataContext).DeleteHistory(index);
        }

        private void comboUserHistory_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }

        private void cbCountryCode_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

        }

        /// <summary>
        /// Unchecking tbMenu closes the dropdown menu first. The About window is modeless (Show),
        /// while the server and proxy windows below are modal (ShowDialog) and block until they are
        /// closed.
        /// </summary>
        private void tbAbout_MouseUp(object sender, MouseButtonEventArgs e)
        {
            this.tbMenu.IsChecked = false;

            AboutWindow about = new AboutWindow();
            about.Owner = this;
            about.Show();
        }
        private void tbServer_MouseUp(object sender, MouseButtonEventArgs e)
        {
            this.tbMenu.IsChecked = false;
            
            ServerSetWindow server = new ServerSetWindow();
            server.Owner = this;
            server.ShowDialog();
        }
        private void tbProxy_MouseUp(object sender, MouseButtonEventArgs e)
        {
            this.tbMenu.IsChecked = false;

            ProxySetWindow proxy = new ProxySetWindow();
            proxy.Owner = this;
            proxy.ShowDialog();
        }

        /// <summary>
        /// Clicks are ignored while a login is in progress, so the panels cannot switch under a
        /// running login.
        /// </summary>
        private void register_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (((LoginViewModel)this.DataContext).LoginState == ELoginState.E_LOGIN_LOGING)
            {
                return;
            }
            tbMenu.IsChecked = false;
            SetRegisterStatus(false);
        }

        /// <summary>
        /// Password recovery reuses the register panel, and SetRegisterStatus(true) switches it to
        /// the reset layout.
        /// </summary>
        private void forgetPassword_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (((LoginViewModel)this.DataContext).LoginState == ELoginState.E_LOGIN_LOGING)
            {
                return;
            }
            tbMenu.IsChecked = false;
            SetRegisterStatus(true);
        }

        /// <summary>
        /// A PasswordBox cannot be bound: the typed password goes to the view-model, and a
        /// password the view-model sets (a remembered user) is shown in the box.
        /// </summary>
        private void passwordBox_PasswordChanged(object sender, RoutedEventArgs e)
        {
            ((LoginViewModel)this.DataContext).Password = passwordBox.Password;
        }

        /// <summary>
        /// The inequality check breaks the loop: setting passwordBox.Password raises
        /// PasswordChanged, which writes the same value back into the view-model, and the next
        /// PropertyChanged then finds the two equal and stops.
        /// </summary>
        private void LoginViewModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Password" && passwordBox.Password != ((LoginViewModel)this.DataContext).Password)
            {
                passwordBox.Password = ((LoginViewModel)this.DataContext).Password;
            }
        }

        //提示栏页面隐藏问题暂时解决方法
        private void comboUserHistory_DropDownClosed(object sender, EventArgs e)
        {
            ((LoginViewModel)this.DataContext).onDropClosed();
        }

        /// <summary>
        /// Clears the anonymous launch string and code in AppUIState, and the number and name in
        /// the view-model, so none of them is carried into a normal login.
        /// </summary>
        private void NormalLogin_Click(object sender, EventArgs e)
        {
            AppUIState.getIntance().mAnonFulllStr = string.Empty;
            AppUIState.getIntance().mAnonCodeStr = string.Empty;
            ((LoginViewModel)this.DataContext).AnonymousNumber = string.Empty;
            ((LoginViewModel)this.DataContext).AnonymousName = string.Empty;
        }

        /// <summary>
        /// Opening the anonymous panel by hand works like AnonymousCallNotify, but without reading
        /// the launch string, so the fields keep whatever they hold.
        /// </summary>
        private void AnonymousLogin_MouseLeftButtonUp(object sender, EventArgs e)
        {
            if (((LoginViewModel)this.DataContext).LoginState == ELoginState.E_LOGIN_LOGING)
            {
                return;
            }
            CallNumberTB.Focus();
            tbTitle.Text = (string)Application.Current.FindResource("anonymousCall");

            gridAnonymousLogin.Visibility = Visibility.Visible;
            gridNormalLogin.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Both the number and the nickname are required. If either is empty, the else branch picks
        /// which message to show.
        /// </summary>
        private void AnonymousCall_Click(object sender, EventArgs e)
        {
            string number = CallNumberTB.Text;
            string nickname = DisplayNameTB.Text;
            if ((nickname.Length > 0) && (number.Length > 0))
            {

                // The pattern matches any single one of ; : , = - ( ) @ # * \ CR LF TAB ] [ } {.
                // For example, "Ann-Lee" is rejected because of '-', and "8801#" is rejected
                // because of '#'.
                bool nameIllegalCharacter = Regex.IsMatch(nickname, @"[\;\:\,\=\-\(\)\@\#*\\\r\n\t\]\[\}\{]+");
                nameIllegalCharacter = nameIllegalCharacter || Regex.IsMatch(number, @"[\;\:\,\=\-\(\)\@\#*\\\r\n\t\]\[\}\{]+");
                if (nameIllegalCharacter)
                {
                    ((LoginViewModel)this.DataContext).LoginState = ELoginState.E_LOGIN_FAIL_UNKNOWN;
                    ((LoginViewModel)this.DataContext).LoginErrorText = (string)Application.Current.FindResource("displayIllegalCharHint");
                }
                else
                {
                    //保存。进入会议之后，自动按下相应按钮
                    DataManager.GetInstance().InCallVideoMute = cbCameraControl.IsChecked.Value;
                    // IsChecked.Value throws if a checkbox is in the indeterminate (null) state,
                    // so both checkboxes must be two-state.
                    DataManager.GetInstance().InCallMicMute = cbMicControl.IsChecked.Value;
                    // The anonymous flags and the meeting number go into AppUIState before the
                    // REST call, because restAnonymousLogin is passed only the nickname.
                    AppUIState.getIntance().mAnonymousLogin = true;
                    AppUIState.getIntance().mAnonymousCall = true;
                    AppUIState.getIntance().mAnonCodeStr = number;
                    NemoServiceFactory.getNemoService().restAnonymousLogin(nickname);
                    // Hide rather than Close, because closing would reach Window_Closed and shut
                    // the application down.
                    this.Hide();
                }
            }
            else
            {
                ((LoginViewModel)this.DataContext).LoginState = ELoginState.E_LOGIN_FAIL_UNKNOWN;
                // When both fields are empty, the missing-number message wins, because the number
                // is tested first.
                if (number.Length <= 0) {
                    ((LoginViewModel)this.DataContext).LoginErrorText = (string)Application.Current.FindResource("anonCallNumberIsNull");
                } else {
                    ((LoginViewModel)this.DataContext).LoginErrorText = (string)Application.Current.FindResource("anonCallNameIsNull");
                }
            }
        }

        /// <summary>
        /// Cancel returns to the normal panel and puts focus on the account combo box; the
        /// anonymous fields keep their values.
        /// </summary>
        private void AnonymousCancel_CLick(object sender, EventArgs e)
        {
            tbTitle.Text = "";
            comboUserHistory.Focus();
            gridAnonymousLogin.Visibility = Visibility.Hidden;
            gridNormalLogin.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// The default false opens registration and true opens password reset. The error hint row
        /// is collapsed to zero height here, and Step1PrevBtn_Click restores it to 35.
        /// </summary>
        public void SetRegisterStatus(bool isForgot = false)
        {
            ((LoginViewModel)this.DataContext).IsForgotStat = isForgot;

            rowLoginErrorHintGrid.Height = new GridLength(0);
            this.gridNormalLogin.Visibility = Visibility.Hidden;
            this.gridRegister.Visibility = Visibility.Visible;
            if (isForgot)
            {
                this.tbTitle.Text = (string)Application.Current.FindResource("forgotPasswdTitle");
                this.ForgotPasswordVerifyBtn.Visibility = Visibility.Visible;
                this.ForgotPasswordInput.Visibility = Visibility.Visible;
                this.RegisterVerifyBtn.Visibility = Visibility.Hidden;
            }
            else
            {
                this.tbTitle.Text = (string)Application.Current.FindResource("registerTitle");
                this.ForgotPasswordVerifyBtn.Visibility = Visibility.Hidden;
                this.ForgotPasswordInput.Visibility = Visibility.Hidden;
                this.RegisterVerifyBtn.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// After a successful password change, the user is logged in with the password held in
        /// AppUIState.LoginPassword. The register panel is then reset; Step1PrevBtn_Click ignores
        /// its arguments, so null is fine.
        /// </summary>
        public void onRestChangedPasswordResult(RestAPIResults result)
        {
            if (result == RestAPIResults.REST_API_SUCCESS)
            {
                ((LoginViewModel)this.DataContext).LoginByRegister(AppUIState.getIntance().LoginPassword);
                this.Step1PrevBtn_Click(null, null);
            }
            else
            {
                this.tbVerificationCodeInputErrorHint.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// On success, the flow moves from step 1 (phone number) to step 2 (code) and starts the
        /// resend countdown.
        /// </summary>
        public void onRestGetVerificationCodeResult(RestAPIResults result)
        {
            if (result == RestAPIResults.REST_API_SUCCESS)
            {
                this.RegisterStep1.Visibility = Visibility.Hidden;
                this.RegisterStep2.Visibility = Visibility.Visible;
                //重发验证码计时
                ((LoginViewModel)this.DataContext).StartResendTimer();
            }
            else
            {
                // Each known error code has its own hint text. REACH_MAX_TIMES and SEND_FAILED
                // share one message, and any other code leaves the previous text in place but
                // still makes it visible.
                if (result == RestAPIResults.REST_API_VERIFICATION_CODE_ERROR_TELEPHONE_NUMBER_NULL)
                {
                    tbCellphoneInputErrorHint.Text = (string)Application.Current.FindResource("TBCellphoneInputErrorHint");
                }
                else if (result == RestAPIResults.REST_API_VERIFICATION_CODE_ERROR_ALREADY_EXISTED)
                {
                    tbCellphoneInputErrorHint.Text = (string)Application.Current.FindResource("TBVerificationCodeErrorAlreadyExistedHint");
                }
                else if (result == RestAPIResults.REST_API_VERIFICATION_CODE_ERROR_AREA_CODE_NULL)
                {
                    tbCellphoneInputErrorHint.Text = (string)Application.Current.FindResource("TBVerificationCodeErrorNumberNullHint");
                }
                else if (result == RestAPIResults.REST_API_VERIFICATION_CODE_ERROR_NOT_REGISTERED){
                    tbCellphoneInputErrorHint.Text = (string)Application.Current.FindResource("TBVerificationCodeErrorNotRegisteredHint");
                }
                else if (result == RestAPIResults.REST_API_VERIFICATION_CODE_ERROR_REACH_MAX_TIMES || result == RestAPIResults.REST_API_VERIFICATION_CODE_ERROR_SEND_FAILED)
                {
                    tbCellphoneInputErrorHint.Text = (string)Application.Current.FindResource("TBVerificationCodeErrorMaxTimesHint");
                }
                this.tbCellphoneInputErrorHint.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// A correct code advances from step 2 to step 3; a wrong one only shows the code hint and
        /// stays on step 2.
        /// </summary>
        public void onRestVerifyVerificationCodeResult(RestAPIResults result)
        {
            if (result == RestAPIResults.REST_API_SUCCESS)
            {
                this.RegisterStep2.Visibility = Visibility.Hidden;
                this.RegisterStep3.Visibility = Visibility.Visible;
            }
            else
            {
                this.tbVerificationCodeInputErrorHint.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// A successful registration logs in through LoginByRegister with no password argument,
        /// then resets the panel back to normal login.
        /// </summary>
        public void onRestRegisterResult(RestAPIResults result)
        {
            if (result == RestAPIResults.REST_API_SUCCESS)
            {
                ((LoginViewModel)this.DataContext).LoginByRegister();
                this.Step1PrevBtn_Click(null, null);
            }
            else
            {
                // Only the email-exists code changes the hint text; any other failure shows
                // whatever text the email hint already holds.
                if (result == RestAPIResults.REST_API_VERIFICATION_EMAIL_EXIST)
                {
                    tbEmailInputErrorHint.Text = (string)Application.Current.FindResource("TBEmailExistErrorHint");
                }
                this.tbEmailInputErrorHint.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// A passed format check hands on to RegisterAccountFuc. A failed one always shows the
        /// generic email-format hint.
        /// </summary>
        public void onRestCheckRegisterFormatResult(RestAPIResults result)
        {
            if (result == RestAPIResults.REST_API_SUCCESS)
            {
                ((LoginViewModel)this.DataContext).RegisterAccountFuc();
            }
            else
            {
                tbEmailInputErrorHint.Text = (string)Application.Current.FindResource("TBEmailInputErrorHint");
                this.tbEmailInputErrorHint.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// ^[0-9]\d*$ needs one or more digits and nothing else. "13800000000" passes, while "",
        /// "+86138" and "138 000" fail.
        /// </summary>
        private void Step1NextBtn_Click(object sender, RoutedEventArgs e)
        {
            bool isCountryNo = Regex.IsMatch(tbRegisterCellphone.Text, @"^[0-9]\d*$");
            if (!isCountryNo)
            {
                this.tbCellphoneInputErrorHint.Visibility = Visibility.Visible;
                return;
            }

            this.tbCellphoneInputErrorHint.Visibility = Visibility.Hidden;
            ((LoginViewModel)this.DataContext).Register.Execute(null);
        }

        /// <summary>
        /// This is the full reset: step 1 is shown, the normal login grid and its error row are
        /// restored, all six hints are hidden, and the view-model's register fields are cleared.
        /// </summary>
        private void Step1PrevBtn_Click(object sender, RoutedEventArgs e)
        {
            this.tbTitle.Text = string.Empty;
            this.RegisterStep1.Visibility = Visibility.Visible;
            this.RegisterStep2.Visibility = Visibility.Hidden;
            this.RegisterStep3.Visibility = Visibility.Hidden;

            rowLoginErrorHintGrid.Height = new GridLength(35);
            this.gridNormalLogin.Visibility = Visibility.Visible;
            this.gridRegister.Visibility = Visibility.Hidden;

            this.tbCellphoneInputErrorHint.Visibility = Visibility.Hidden;
            this.tbVerificationCodeInputErrorHint.Visibility = Visibility.Hidden;
            this.tbResetPasswdInputErrorHint.Visibility = Visibility.Hidden;
            this.tbRegisterNameErrorHint.Visibility = Visibility.Hidden;
            this.tbRegisterPasswordErrorHint.Visibility = Visibility.Hidden;
            this.tbEmailInputErrorHint.Visibility = Visibility.Hidden;
            ((LoginViewModel)this.DataContext).RegisterInfoClear();
        }

        /// <summary>
        /// The code must be all digits; an empty code fails both checks. Only a valid code runs the
        /// view-model's VerityCode command.
        /// </summary>
        private void Step2NextBtn_Click(object sender, RoutedEventArgs e)
        {
            bool isCountryNo = Regex.IsMatch(tbRegisterVerificationCode.Text, @"^[0-9]\d*$");
            if (tbRegisterVerificationCode.Text.Length <= 0 || !isCountryNo)
            {
                this.tbVerificationCodeInputErrorHint.Visibility = Visibility.Visible;
                return;
            }

            this.tbVerificationCodeInputErrorHint.Visibility = Visibility.Hidden;
            ((LoginViewModel)this.DataContext).VerityCode.Execute(null);
        }

        /// <summary>
        /// Going back only swaps the panels, so the entered phone number and code stay.
        /// </summary>
        private void Step2PrevBtn_Click(object sender, RoutedEventArgs e)
        {
            this.RegisterStep1.Visibility = Visibility.Visible;
            this.RegisterStep2.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// The checks run in order: name, then password, then email. Each check that passes hides
        /// its own hint, and the first one that fails returns, leaving the hints of later fields as
        /// they were.
        /// </summary>
        private void Step3CompleteBtn_Click(object sender, RoutedEventArgs e)
        {
            bool nameIllegalChar = Regex.IsMatch(tbRegisterName.Text, @"[\;\:\,\=\-\(\)\@\#*\\\r\n\t\]\[\}\{]+");
            if (nameIllegalChar || tbRegisterName.Text.Length <= 0)
            {
                this.tbRegisterNameErrorHint.Visibility = Visibility.Visible;
                return;
            }

            this.tbRegisterNameErrorHint.Visibility = Visibility.Hidden;

            // For example, "abc12" (5 characters) is rejected, a 16-character password is
            // accepted, and a 17-character one is rejected.
            if (tbRegisterPassword.Text.Length < 6 || tbRegisterPassword.Text.Length > 16)//密码长度限制6-16位，留手机端使用
            {
                this.tbRegisterPasswordErrorHint.Visibility = Visibility.Visible;
                return;
            }

            this.tbRegisterPasswordErrorHint.Visibility = Visibility.Hidden;

            // Only emptiness is checked here; the email format is judged later, through
            // onRestCheckRegisterFormatResult.
            if (tbRegisterEmail.Text.Length <= 0)
            {
                this.tbEmailInputErrorHint.Visibility = Visibility.Visible;
                return;
            }

            this.tbEmailInputErrorHint.Visibility = Visibility.Hidden;
            ((LoginViewModel)this.DataContext).RegisterUserInfo.Execute(null);
        }

        /// <summary>
        /// Going back only swaps the panels, so the entered name, password and email stay.
        /// </summary>
        private void Step3PrevBtn_Click(object sender, RoutedEventArgs e)
        {
            this.RegisterStep2.Visibility = Visibility.Visible;
            this.RegisterStep3.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// The reset path checks that the code is all digits and that the new password is not
        /// empty. It then runs the same VerityCode command as Step2NextBtn_Click.
        /// </summary>
        private void ResetPasswordBtn_Click(object sender, RoutedEventArgs e)
        {
            bool isCountryNo = Regex.IsMatch(tbRegisterVerificationCode.Text, @"^[0-9]\d*$");
            if (tbRegisterVerificationCode.Text.Length <= 0 || !isCountryNo)
            {
                this.tbVerificationCodeInputErrorHint.Visibility = Visibility.Visible;
                return;
            }

            if (tbForgotPassword.Text.Length <= 0)
            {
                this.tbResetPasswdInputErrorHint.Visibility = Visibility.Visible;
                return;
            }

            this.tbResetPasswdInputErrorHint.Visibility = Visibility.Hidden;
            this.tbVerificationCodeInputErrorHint.Visibility = Visibility.Hidden;
            ((LoginViewModel)this.DataContext).VerityCode.Execute(null);
        }

        /// <summary>
        /// The Lorlelia variant opens its own agreement link, and every other variant opens the
        /// default one. If Process.Start throws, the warning is logged and the window stays usable.
        /// </summary>
        private void TorreraProtocol_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (AppUIState.getIntance().CustomerizedKey.Equals(AppUIState.getIntance().LorleliaCustomizedName)) {
                    Process.Start(ServiceAgreementLorlelia);
                }
                else {
                    Process.Start("http://www.confvendor.example/forum/tos");
                }
            }
            catch (Exception ex)
            {
                log.Warn("fail to open forgetPassword url " + ex.Message);
            }
        }
    }
}
