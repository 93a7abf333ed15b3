/*
 * Lets the user edit general account and client settings, keeping them in the shared AppUIState
 * singleton and in the service layer. InitAppSettingsInfo copies the shared state into the
 * controls and shows one of the set, verify or modify email buttons, depending on whether an email
 * exists and whether it is verified. Email changes run as a chain of steps. A button click asks
 * the service to check the encoded address. onRestCheckRegisterFormatResult then requests the
 * binding, onRestBindEmailResult opens the verification window, and
 * onAccessServerValidateMailSuccessed marks the address verified. Applying a new server address,
 * or confirming the logout or proxy dialog, raises LogoutClicked for the page's subscribers.
 */
using log4net;
using VellaLix.Module.RestAPI;
using VellaLix.Service;
using VellaLix.Service.Types;
using VellaLix.Utils.Common;
using System;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;

namespace FenmeVex.View
{
    /// <summary>
    /// SettingsGeneralPage.xaml 的交互逻辑
    /// </summary>
    public partial class SettingsGeneralPage : Page
    {
        public delegate void delLogoutClicked();

        /// <summary>
        /// Raised after a changed server address is applied and when the logout or proxy dialog is
        /// confirmed. It is null when nobody has subscribed, which is why every raise checks it
        /// first.
        /// </summary>
        public event delLogoutClicked LogoutClicked;

        private static ILog log = LogManager.GetLogger(typeof(SettingsGeneralPage).Name);

        /// <summary>
        /// Set by the modify button (true) or the verify button (false) before the check request
        /// goes out. It is read only later, when onRestBindEmailResult creates the verification
        /// window.
        /// </summary>
        private bool mIsModifyEmail;

        /// <summary>
        /// Holds the last profile passed to onUserProfileChanged and is read only for its
        /// displayName. The email section uses mUserProfile instead.
        /// </summary>
        private UserProfile userProfile = new UserProfile();
        /// <summary>
        /// Login record shared with AppUIState. The auto-login checkbox edits it in place, then
        /// stores it back to the shared state and persists it.
        /// </summary>
        private DBLoginUserInfo mLoginUserInfo = new DBLoginUserInfo();
        /// <summary>
        /// Profile behind the email section. InitAppSettingsInfo reloads it from shared state, and
        /// the email callbacks write it back after each change.
        /// </summary>
        private UserProfile mUserProfile = new UserProfile();

        public SettingsGeneralPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Also hides the display-name error hint. The email section has three states, each ending
        /// in an early return so that exactly one button stays visible: no email shows only Set, an
        /// unverified email shows only Verify, and a verified email shows only Modify.
        /// </summary>
        public void InitAppSettingsInfo()
        {
            mLoginUserInfo = AppUIState.getIntance().LoginUserInfo;
            cbShareAudio.IsChecked = AppUIState.getIntance().EnableContentAudio;
            cbAutoLogin.IsChecked = mLoginUserInfo.autoLogin;
            tbServerAddress.Text = NemoServiceFactory.getNemoService().dbGetServerAddress();
            DisplayNameTB.Text = AppUIState.getIntance().DisplayName;
            DisplayNameInputErrorHint.Visibility = Visibility.Collapsed;

            mUserProfile = AppUIState.getIntance().UserProfile;
            tbEmail.Text = mUserProfile.email;
            // A null email and an empty one are treated alike as not set.
            if (mUserProfile.email == null || mUserProfile.email.Length <= 0)
            {
                verifiedStatusTB.Text = (string)Application.Current.FindResource("generalNotSet");
                emailSetBtn.Visibility = Visibility.Visible;
                emailVerifyBtn.Visibility = Visibility.Collapsed;
                emailModifyBtn.Visibility = Visibility.Collapsed;
                return;
            }

            if (!mUserProfile.validate)
            {
                verifiedStatusTB.Text = (string)Application.Current.FindResource("generalNotVerified");
                emailModifyBtn.Visibility = Visibility.Collapsed;
                emailSetBtn.Visibility = Visibility.Collapsed;
                emailVerifyBtn.Visibility = Visibility.Visible;
                return;
            }

            verifiedStatusTB.Text = (string)Application.Current.FindResource("generalVerified");
            emailModifyBtn.Visibility = Visibility.Visible;
            emailSetBtn.Visibility = Visibility.Collapsed;
            emailVerifyBtn.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// A successful format check leads straight to binding and already switches the UI to the
        /// not-verified state. Any other result only shows the input error hint and leaves the
        /// buttons as they were.
        /// </summary>
        public void onRestCheckRegisterFormatResult(RestAPIResults result)
        {
            if (result == RestAPIResults.REST_API_SUCCESS)
            {
                // Reads the text box again in plain form, rather than the base64 value that was
                // sent to the check.
                NemoServiceFactory.getNemoService().restBindEmail(tbEmail.Text);
                verifiedStatusTB.Text = (string)Application.Current.FindResource("generalNotVerified");
                emailModifyBtn.Visibility = Visibility.Collapsed;
                emailSetBtn.Visibility = Visibility.Collapsed;
                emailVerifyBtn.Visibility = Visibility.Visible;
                return;
            }

            emailInputErrorHint.Text = (string)Application.Current.FindResource("TBEmailInputErrorHint");
        }

        /// <summary>
        /// On success this updates the shared profile, dims the main window to 0.7 and shows a
        /// non-modal verification window owned by the main control window, passing which flow
        /// started it. An already-existing address shows a hint, and any other failure leaves the
        /// UI untouched.
        /// </summary>
        public void onRestBindEmailResult(RestAPIResults result)
        {
            if (result == RestAPIResults.REST_API_SUCCESS)
            {
                // The profile email is updated only after the server accepts the binding, and
                // stays unverified until the server confirms it.
                mUserProfile.email = tbEmail.Text;
                mUserProfile.validate = false;
                AppUIState.getIntance().UserProfile = mUserProfile;
                AppUIState.getIntance().SetMainWindowShadow(0.7);
                EmailVerifyWindow verifyWindow = new EmailVerifyWindow(mIsModifyEmail);
                verifyWindow.Owner = AppUIState.getIntance().MainControlWindow;
                verifyWindow.Show();
                return;
            }

            if (result == RestAPIResults.REST_API_VERIFICATION_EMAIL_EXIST)
            {
                emailInputErrorHint.Text = (string)Application.Current.FindResource("TBEmailExistErrorHint");
            }
        }

        public void onAccessServerValidateMailSuccessed()
        {
            // Updates the local profile and the shared one together, so a later
            // InitAppSettingsInfo shows the verified state.
            mUserProfile.validate = true;
            AppUIState.getIntance().UserProfile = mUserProfile;
            verifiedStatusTB.Text = (string)Application.Current.FindResource("generalVerified");
            emailModifyBtn.Visibility = Visibility.Visible;
            emailVerifyBtn.Visibility = Visibility.Collapsed;
            emailSetBtn.Visibility = Visibility.Collapsed;
        }

        public void onUserProfileChanged(UserProfile profile)
        {
            userProfile = profile;
            // Anonymous logins skip the display-name sync entirely.
            if (!AppUIState.getIntance().mAnonymousLogin)
            {
                setDeskDisplayName();
            }
        }

        /// <summary>
        /// If no display name is stored yet, one is built from the profile name followed by the
        /// localized defaultDisplayName suffix. For example, "Ann" plus a suffix of "'s PC" gives
        /// "Ann's PC". The name is then pushed to the text box, the REST service and the local
        /// service, and both service calls run on every call.
        /// </summary>
        private void setDeskDisplayName()
        {
            if (AppUIState.getIntance().DisplayName == string.Empty)
            {
                AppUIState.getIntance().DisplayName = userProfile.displayName + (string)Application.Current.FindResource("defaultDisplayName");
            }

            DisplayNameTB.Text = AppUIState.getIntance().DisplayName;
            NemoServiceFactory.getNemoService().restSetDisplayName(AppUIState.getIntance().DisplayName);
            NemoServiceFactory.getNemoService().setDisplayName(AppUIState.getIntance().DisplayName);
        }

        private void DisplayNameTB_LostFocus(object sender, RoutedEventArgs e)
        {
            // Acts only when the text differs from the stored name, so leaving the box unchanged
            // sends nothing.
            if (!DisplayNameTB.Text.Equals(AppUIState.getIntance().DisplayName))
            {
                string displayName = DisplayNameTB.Text;
                // Rejects the name if it contains any of ; : , = - ( ) @ # * or a backslash,
                // carriage return, newline, tab, square bracket or curly brace. For example,
                // "Room-1" fails because of the hyphen: the hint is shown and the stored name is
                // kept.
                bool hasInvalidChars = Regex.IsMatch(displayName, "[\\;\\:\\,\\=\\-\\(\\)\\@\\#*\\\\\\r\\n\\t\\]\\[\\}\\{]+");
                if (hasInvalidChars)
                {
                    DisplayNameInputErrorHint.Visibility = Visibility.Visible;
                    return;
                }

                DisplayNameInputErrorHint.Visibility = Visibility.Collapsed;
                AppUIState.getIntance().DisplayName = displayName;
                setDeskDisplayName();
            }
        }

        private void cloudServer_Click(object sender, RoutedEventArgs e)
        {
            string serverAddress = tbServerAddress.Text;
            // An unchanged address does nothing and triggers no logout.
            if (serverAddress == NemoServiceFactory.getNemoService().dbGetServerAddress())
            {
                return;
            }

            // An empty box falls back to GlobalDefs.ServerHost, so clearing the field and applying
            // it restores the default.
            if (serverAddress == null || serverAddress == string.Empty)
            {
                serverAddress = GlobalDefs.ServerHost;
            }

            // The address is saved first, then applied to the live service. After that,
            // subscribers are told to log out and the login window is reinitialised so the next
            // login uses the new address.
            NemoServiceFactory.getNemoService().dbUpdateServerAddress(serverAddress);
            NemoServiceFactory.getNemoService().setServerAddress(serverAddress);
            if (LogoutClicked != null)
            {
                LogoutClicked();
            }

            AppUIState.getIntance().LoginWindow.InitLoginWindow();
        }

        private void RestoreBtn_Click(object sender, RoutedEventArgs e)
        {
            // Only fills the box; nothing is saved until cloudServer_Click runs.
            tbServerAddress.Text = GlobalDefs.ServerHost;
        }

        private void cbShareAudio_Click(object sender, RoutedEventArgs e)
        {
            AppUIState.getIntance().EnableContentAudio = cbShareAudio.IsChecked.Value;
        }

        private void cbAutoLogin_Click(object sender, RoutedEventArgs e)
        {
            // Turning auto-login on stores the current login password in protected form and marks
            // it as stored. Turning it off changes only the flag and leaves the stored password
            // fields as they were.
            mLoginUserInfo.autoLogin = cbAutoLogin.IsChecked.Value;
            if (mLoginUserInfo.autoLogin)
            {
                mLoginUserInfo.password = PasswordProtection.protect(AppUIState.getIntance().LoginPassword);
                mLoginUserInfo.storePassword = true;
            }

            AppUIState.getIntance().LoginUserInfo = mLoginUserInfo;
            NemoServiceFactory.getNemoService().dbUpdateLoginUser(mLoginUserInfo);
        }

        private void PasswordModifyBtn_Click(object sender, RoutedEventArgs e)
        {
            AppUIState.getIntance().OpenPasswordModifyWindow();
        }

        private void SwitchAccountBtn_Click(object sender, RoutedEventArgs e)
        {
            // Each dialog launcher dims the main window to 0.7 before showing a non-modal dialog
            // owned by the main control window.
            AppUIState.getIntance().SetMainWindowShadow(0.7);
            LogoutWindow logoutWindow = new LogoutWindow();
            logoutWindow.YesClicked += new LogoutWindow.delYesClicked(LogoutDlgYesClicked);
            logoutWindow.Owner = AppUIState.getIntance().MainControlWindow;
            logoutWindow.Show();
        }

        private void LogoutDlgYesClicked()
        {
            if (LogoutClicked != null)
            {
                LogoutClicked();
            }
        }

        private void ProxyBtn_Click(object sender, RoutedEventArgs e)
        {
            AppUIState.getIntance().SetMainWindowShadow(0.7);
            ProxySetWindow proxyWindow = new ProxySetWindow();
            // Confirming the proxy dialog goes through LogoutDlgYesClicked, so it also raises
            // LogoutClicked.
            proxyWindow.YesClicked += new ProxySetWindow.delYesClicked(LogoutDlgYesClicked);
            proxyWindow.Owner = AppUIState.getIntance().MainControlWindow;
            proxyWindow.Show();
        }

        private void NetTestBtn_Click(object sender, RoutedEventArgs e)
        {
            AppUIState.getIntance().SetMainWindowShadow(0.7);
            NetTestWindow netTestWindow = new NetTestWindow();
            netTestWindow.Owner = AppUIState.getIntance().MainControlWindow;
            netTestWindow.Show();
        }

        private void modifyEmail_Click(object sender, RoutedEventArgs e)
        {
            string email = tbEmail.Text;
            // Only a basic check is made: the text must be non-empty and contain "@". For example,
            // "a@b" passes, while "ab" shows the hint.
            if (email.Length <= 0 || email.IndexOf("@") == -1)
            {
                emailInputErrorHint.Text = (string)Application.Current.FindResource("TBEmailInputErrorHint");
                return;
            }

            emailInputErrorHint.Text = "";
            // An address equal to the one already in the profile sends no request.
            if (mUserProfile.email == null || !mUserProfile.email.Equals(email))
            {
                // The address is sent as base64 of its bytes in the system default code page, with
                // 0 passed as the first argument.
                byte[] emailBytes = Encoding.Default.GetBytes(email);
                string encodedEmail = Convert.ToBase64String(emailBytes);
                mIsModifyEmail = true;
                NemoServiceFactory.getNemoService().restCheckRegisterFormat(0, encodedEmail);
            }
        }

        private void verifyEmail_Click(object sender, RoutedEventArgs e)
        {
            // Unlike modify, verify sends the check even when the address is unchanged, and clears
            // mIsModifyEmail so the verification window opens in verify mode.
            string email = tbEmail.Text;
            if (email.Length <= 0 || email.IndexOf("@") == -1)
            {
                emailInputErrorHint.Text = (string)Application.Current.FindResource("TBEmailInputErrorHint");
                return;
            }

            emailInputErrorHint.Text = "";
            byte[] emailBytes = Encoding.Default.GetBytes(email);
            string encodedEmail = Convert.ToBase64String(emailBytes);
            mIsModifyEmail = false;
            NemoServiceFactory.getNemoService().restCheckRegisterFormat(0, encodedEmail);
        }
    }
}
