/*
 * Drives a WPF login window and its registration and password-reset flows. Bound properties and
 * commands collect input, and the actions pass it to the service returned by NemoServiceFactory;
 * public methods such as onLoginResult and onGetLoginUserListResult take the results and update
 * state. The list of remembered users is held in UsersInfo, newest first and capped at 32 entries,
 * and is mirrored into the service's database with passwords run through PasswordProtection.
 * Setting LoginState to an unknown failure starts a one-shot timer that returns it to the initial
 * state after five seconds. A dispatcher timer counts down sixty seconds before the resend-code
 * button is enabled again.
 */
using log4net;
using VellaLix.Module.RestAPI;
using VellaLix.Service;
using VellaLix.Service.Types;
using VellaLix.Utils.Common;
using FenmeVex.View;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Timers;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace FenmeVex.ViewModel
{
    /// <summary>
    /// Raises change notifications through ObservableObject for each bound property. Most string
    /// setters ignore null and unchanged values, so a binding writing back the same value raises no
    /// extra event.
    /// </summary>
    class LoginViewModel : ObservableObject
    {

        private static ILog log = LogManager.GetLogger(typeof(LoginViewModel).Name);

        /// <summary>
        /// Delay in milliseconds before an unknown login failure is reset to E_LOGIN_INIT by
        /// failureCleanTimer.
        /// </summary>
        private const int FAILURE_CLEAN_INTERVAL = 5000;

        /// <summary>
        /// Only the 32 newest remembered users are loaded by onGetLoginUserListResult; older ones
        /// are deleted from the database.
        /// </summary>
        private const int MAX_USER_HISTORY_COUNT = 32;

        /// <summary>
        /// Splits a stored account of the form "+code-number" so that only the number part is
        /// shown; for example " +44-12345 " gives group 1 "+44" and group 2 "12345". Surrounding
        /// whitespace is allowed, and anything else does not match.
        /// </summary>
        private Regex userNameRex = new Regex(@"^\s*(\+\d+)\-(\d+)\s*$");
        private string userName = string.Empty;

        /// <summary>
        /// Field initializers run before this body, so the default logo and agreement text are
        /// already loaded; the body replaces them only when the customization key equals one of
        /// three known customization names.
        /// </summary>
        public LoginViewModel()
        {

            // The country list is filled first so that SelectedCountryCode already points at its
            // first entry.
            InitCountryCodeList();

            if (AppUIState.getIntance().CustomerizedKey.Equals(AppUIState.getIntance().RENREDEXCustomizedName))
            {
                this.BusinessLogo = (BitmapImage)Application.Current.FindResource("imgRENREDEXLogoBig");
            }
            else if (AppUIState.getIntance().CustomerizedKey.Equals(AppUIState.getIntance().LorleliaCustomizedName))
            {
                this.BusinessLogo = (BitmapImage)Application.Current.FindResource("imgLorleliaLogoBig");
                this.VendorSeiviceAggment = (string)Application.Current.FindResource("CUSTOM_LORLELIA_PROTOCOL");
            }
            else if (AppUIState.getIntance().CustomerizedKey.Equals(AppUIState.getIntance().ValsaZaCustomizedName))
            {
                this.BusinessLogo = (BitmapImage)Application.Current.FindResource("imgValsaZaLogoBig");
                this.VendorSeiviceAggment = (string)Application.Current.FindResource("CUSTOM_VALSAZA_PROTOCOL");
            }
        }

        /// <summary>
        /// Default logo, loaded from application resources when the object is created; it stays in
        /// place when no customization key matches.
        /// </summary>
        private BitmapImage mBusinessLogo = (BitmapImage)Application.Current.FindResource("imgLoginLogo");

        public BitmapImage BusinessLogo
        {
            get => mBusinessLogo;
            // Ignores null, so a missing resource cast to null cannot clear the logo. It raises a
            // change event even when the same image is assigned again.
            set
            {
                if (null != value)
                {
                    mBusinessLogo = value;
                    this.RaisePropertyChanged("BusinessLogo");
                }
            }
        }

        /// <summary>
        /// Default agreement text, which two of the customizations replace in the constructor.
        /// </summary>
        private string mVendorSeiviceAggment = (string)Application.Current.FindResource("torreraProtol");
        public string VendorSeiviceAggment
        {
            get => mVendorSeiviceAggment;
            set
            {
                if (null != value)
                {
                    mVendorSeiviceAggment = value;
                    this.RaisePropertyChanged("VendorSeiviceAggment");
                }
            }
        }

        /// <summary>
        /// Backing fields for the two check boxes. Their setters keep one rule: automatic login
        /// implies a stored password.
        /// </summary>
        private bool storePassword;

        private bool autoLogin;

        private ELoginState mLoginState;

        /// <summary>
        /// Created by startFailureStartTimer and set back to null by stopFailureStartTimer. At most
        /// one instance exists at a time, and its identity is compared in OnTimedFailureCleanEvent.
        /// </summary>
        private System.Timers.Timer failureCleanTimer = null;

        /// <summary>
        /// Logs in without user action only when the selected remembered entry allows automatic
        /// login, keeps a non-empty password and has a name, no anonymous login is active, and
        /// LatestVersionUrl is empty. LoginExecute reads the edit fields UserName and Password,
        /// which the CurrentUsersInfo setter has already copied from that entry.
        /// </summary>
        public void triggerAutoLogin()
        {
            if (this.CurrentUsersInfo.AutoLogin && this.CurrentUsersInfo.StorePassword && this.CurrentUsersInfo.Password.Length > 0 && CurrentUsersInfo.Name.Length > 0 && !AppUIState.getIntance().mAnonymousLogin && AppUIState.getIntance().LatestVersionUrl.Length <= 0)
            {
                log.Info("auto login for user " + CurrentUsersInfo.Name);
                this.LoginExecute();
            }
        }

        /// <summary>
        /// Public field backing AnonymousNumber; assigning it directly raises no change event.
        /// </summary>
        public string mAnonymousNumber = string.Empty;
        public string AnonymousNumber
        {
            get => mAnonymousNumber;
            set
            {
                if (null != value && !value.Equals(mAnonymousNumber))
                {
                    mAnonymousNumber = value;
                    this.RaisePropertyChanged("AnonymousNumber");
                }
            }
        }

        public string mAnonymousName = string.Empty;
        public string AnonymousName
        {
            get => mAnonymousName;
            set
            {
                if (null != value && !value.Equals(mAnonymousName))
                {
                    mAnonymousName = value;
                    this.RaisePropertyChanged("AnonymousName");
                }
            }
        }
        public string UserName
        {
            get => userName;
            set
            {
                if (null != value && !value.Equals(userName))
                {
                    userName = value;
                    this.RaisePropertyChanged("UserName");
                }
            }
        }

        private string password = string.Empty;

        public string Password
        {
            get => password;
            set
            {
                if (null != value && !value.Equals(password))
                {
                    password = value;
                    this.RaisePropertyChanged("Password");
                }
            }
        }

        /// <summary>
        /// Turning the stored password off also turns AutoLogin off. The two setters call each
        /// other only when a value actually changes, so they cannot recurse without end.
        /// </summary>
        public bool StorePassword
        {
            get { return this.storePassword; }

            set
            {
                if (value != this.storePassword)
                {
                    this.storePassword = value;
                    this.RaisePropertyChanged("StorePassword");
                    if (!this.storePassword)
                    {
                        this.AutoLogin = false;
                    }
                }
            }
        }

        private string mLoginErrorText = string.Empty;
        public string LoginErrorText
        {
            get => mLoginErrorText;
            set
            {
                if (null != value && !value.Equals(mLoginErrorText))
                {
                    mLoginErrorText = value;
                    this.RaisePropertyChanged("LoginErrorText");
                }
            }
        }

        /// <summary>
        /// Turning automatic login on forces StorePassword on, because automatic login needs a
        /// saved password.
        /// </summary>
        public bool AutoLogin
        {
            get { return this.autoLogin; }
            set
            {
                if (value != this.autoLogin)
                {
                    this.autoLogin = value;
                    this.RaisePropertyChanged("AutoLogin");
                    if (this.autoLogin)
                    {
                        this.StorePassword = true;
                    }
                }
            }
        }

        private ObservableCollection<UserLoginInfo> usersInfo = new ObservableCollection<UserLoginInfo>();

        /// <summary>
        /// The setter raises a change event even when the same collection is assigned again, as
        /// updateUserList does.
        /// </summary>
        public ObservableCollection<UserLoginInfo> UsersInfo
        {
            get { return this.usersInfo; }
            set
            {
                this.usersInfo = value;
                this.RaisePropertyChanged("UsersInfo");
            }
        }

        private UserLoginInfo currentUsersInfo = new UserLoginInfo();

        public UserLoginInfo CurrentUsersInfo
        {
            get { return this.currentUsersInfo; }
            // Copies the chosen entry into the edit fields in this order: UserName, AutoLogin,
            // StorePassword, Password. Because AutoLogin and StorePassword are coupled, an entry
            // with AutoLogin true and StorePassword false first turns StorePassword on, then off
            // again, and that turns AutoLogin off. Both end false.
            set
            {
                if (null != value)
                {
                    this.currentUsersInfo = value;
                    this.RaisePropertyChanged("CurrentUsersInfo");
                    this.UserName = currentUsersInfo.Name;
                    this.AutoLogin = currentUsersInfo.AutoLogin;
                    this.StorePassword = currentUsersInfo.StorePassword;
                    this.Password = currentUsersInfo.Password;
                }
            }
        }

        /// <summary>
        /// When the drop-down closes with typed text that differs from the selected entry,
        /// assigning the same entry again runs the setter, which pushes the entry's name, flags and
        /// password back into the edit fields.
        /// </summary>
        public void onDropClosed()
        {
            if (!UserName.Equals(CurrentUsersInfo.Name))
            {
                CurrentUsersInfo = currentUsersInfo;
            }
        }

        public ELoginState LoginState
        {
            get { return this.mLoginState; }
            // Only a real change reaches the timer logic. Entering E_LOGIN_FAIL_UNKNOWN arms the
            // five-second reset, and a new attempt (E_LOGIN_LOGING) or a reset (E_LOGIN_INIT)
            // cancels a pending one. Other failure states leave the timer as it is.
            set
            {
                if (value != this.mLoginState)
                {
                    this.mLoginState = value;
                    this.RaisePropertyChanged("LoginState");
                    if (mLoginState == ELoginState.E_LOGIN_FAIL_UNKNOWN)
                    {
                        this.startFailureStartTimer();
                    }
                    else if (mLoginState == ELoginState.E_LOGIN_LOGING || mLoginState == ELoginState.E_LOGIN_INIT)
                    {
                        this.stopFailureStartTimer();
                    }
                }
            }
        }

        /// <summary>
        /// Logs in with the account built by RegisterExecute, which is the selected country code, a
        /// hyphen and the cellphone digits, together with the given password.
        /// </summary>
        public void LoginByRegister(String passwd)
        {
            this.UserName = mRegisterAccount;
            this.Password = passwd;
            this.LoginExecute();
        }

        /// <summary>
        /// Same as the overload above, but uses the password typed during registration.
        /// </summary>
        public void LoginByRegister()
        {
            this.UserName = mRegisterAccount;
            this.Password = mRegisterPassword;
            this.LoginExecute();
        }

        /// <summary>
        /// Shared path for the Login command, reLogin, automatic login and the register overloads.
        /// The request is asynchronous, so this method leaves the state at E_LOGIN_LOGING, and
        /// onLoginResult is where a RestAPIResults value is turned into a final state.
        /// </summary>
        private void LoginExecute()
        {
            string username = this.UserName;
            log.Info("Login with " + username);

            // Rejects a password longer than 16 characters or an empty user name before any
            // request is made; an empty password with a name still goes through. The dialog is
            // modal, so this method waits until the user closes it.
            if (this.Password.Length > 16 || this.UserName.Length <= 0)
            {
                log.Warn("password length is error");
                this.LoginState = ELoginState.E_LOGIN_FAIL_USER_PASSWORD;
                UserPasswordErrorWindow w = new UserPasswordErrorWindow();
                w.ShowDialog();

            }
            else
            {
                this.LoginState = ELoginState.E_LOGIN_LOGING;
                // A login with a name and password ends anonymous mode, and triggerAutoLogin
                // checks that flag.
                AppUIState.getIntance().mAnonymousLogin = false;
                NemoServiceFactory.getNemoService().restLogin(username, this.Password);
            }

            // Runs after either branch, so AppUIState also receives a password that was rejected.
            AppUIState.getIntance().LoginPassword = this.Password;
        }

        private bool CanLogin()
        {
            return true;

        }

        public ICommand Login
        {
            get
            {
                // A new RelayCommand is built on each read of the property; the command itself
                // keeps no state.
                return new RelayCommand(this.LoginExecute, this.CanLogin);
            }
        }

        public void reLogin()
        {
            this.LoginExecute();
        }

        public void GetCallRecordInfoList()
        {
            NemoServiceFactory.getNemoService().dbGetCallRecordInfoList(this.UserName);
        }

        /// <summary>
        /// Returns true only for REST_API_SUCCESS. On success the user is moved to the front of the
        /// history and persisted, then call records and the stored login user are requested for
        /// that name. Each failure code is mapped to a LoginState and a message.
        /// </summary>
        public bool onLoginResult(RestAPIResults err)
        {
            if (err == RestAPIResults.REST_API_SUCCESS)
            {

                this.LoginState = ELoginState.E_LOGIN_SUCCUSS;
                UserLoginInfo info = new UserLoginInfo();
                info.Name = this.UserName;

                info.StorePassword = this.StorePassword;
                info.AutoLogin = this.AutoLogin;
                info.Password = this.Password;
                // DateTime ticks of the login time; onGetLoginUserListResult sorts on this value
                // to put the newest user first.
                info.LoginDate = System.DateTime.Now.Ticks;
                // Persists the entry before Password is cleared below, so the database copy gets
                // either the protected password or an empty string depending on StorePassword.
                this.updateUserList(info);
                if (info.StorePassword == false)
                {
                    this.Password = "";
                }

                GetCallRecordInfoList();
                NemoServiceFactory.getNemoService().dbGetLoginUser(info.Name);
                return true;
            }

            else if (RestAPIResults.REST_API_ERROR_LOGIN_NAME_PASSWORD_WRONG == err)
            {

                this.LoginState = ELoginState.E_LOGIN_FAIL_USER_PASSWORD;
                UserPasswordErrorWindow w = new UserPasswordErrorWindow();
                w.ShowDialog();
            }

            else if (RestAPIResults.REST_API_ERROR_LOGIN_USER_NO_EXIST == err)
            {
                this.LoginState = ELoginState.E_LOGIN_FAIL_USER_PASSWORD;
                UserPasswordErrorWindow w = new UserPasswordErrorWindow();
                w.ShowDialog();
            }

            else if (RestAPIResults.REST_API_PERMISSIONDENIED == err)
            {
                this.LoginState = ELoginState.E_LOGIN_FAIL_NOT_ENTERPRISE;
                string Errorinfo = (string)Application.Current.FindResource("loginFailureBy2018");
                UserLoginErrorHintWindow w = new UserLoginErrorHintWindow(Errorinfo);

            }

            else if (RestAPIResults.REST_API_OPERATE_FREQUENTLY == err)
            {
                this.LoginState = ELoginState.E_LOGIN_FAIL_NOT_ENTERPRISE;
                string Errorinfo = (string)Application.Current.FindResource("loginFailureBy4103");
                UserLoginErrorHintWindow w = new UserLoginErrorHintWindow(Errorinfo);
            }
            else if (RestAPIResults.REST_API_LOCAL_ATTEMPTS == err)
            {
                this.LoginState = ELoginState.E_LOGIN_FAIL_NOT_ENTERPRISE;
                string Errorinfo = (string)Application.Current.FindResource("loginFailureBy4104");
                UserLoginErrorHintWindow w = new UserLoginErrorHintWindow(Errorinfo);
            }

            else if (RestAPIResults.REST_API_USER_NOT_ACTIVE == err)
            {
                this.LoginState = ELoginState.E_LOGIN_FAIL_NOT_ENTERPRISE;
                string Errorinfo = (string)Application.Current.FindResource("loginFailureBy2009");
                UserLoginErrorHintWindow w = new UserLoginErrorHintWindow(Errorinfo);
            }
            else if (RestAPIResults.REST_API_ERROR_CONTROL_PARA == err)
            {
                this.LoginState = ELoginState.E_LOGIN_FAIL_UNKNOWN;
                this.LoginErrorText = (string)Application.Current.FindResource("versionTooLowTip");
            }
            else
            {
                this.LoginState = ELoginState.E_LOGIN_FAIL_UNKNOWN;
                this.LoginErrorText = (string)Application.Current.FindResource("loginFailureByTimeout");
            }

            return false;
        }

        /// <summary>
        /// Sets E_LOGIN_FAIL_UNKNOWN, so the window returns to E_LOGIN_INIT after five seconds, and
        /// picks the login-failure or call-failure hint from the flag.
        /// </summary>
        public void AnonCallFailed(bool isLoginFailed)
        {
            this.LoginState = ELoginState.E_LOGIN_FAIL_UNKNOWN;
            if (isLoginFailed)
            {
                this.LoginErrorText = (string)Application.Current.FindResource("anonLoginFailHint");
            }
            else
            {
                this.LoginErrorText = (string)Application.Current.FindResource("anonCallFailHint");
            }
        }

        /// <summary>
        /// Resets the state first, which also stops a pending failure timer, then blocks on the
        /// modal dialog; Activate runs only after the dialog has closed.
        /// </summary>
        public void onTickout()
        {
            this.LoginState = ELoginState.E_LOGIN_INIT;
            KickoutDialog kick = new KickoutDialog();
            kick.ShowDialog();
            kick.Activate();
        }

        /// <summary>
        /// Restores saved settings for one user. AutoLogin is copied only when the password is
        /// stored, and a saved password is trimmed and passed through PasswordProtection.unprotect
        /// before use; an empty one leaves Password unchanged.
        /// </summary>
        public void InitLogin(DBLoginUserInfo info)
        {
            this.LoginState = ELoginState.E_LOGIN_INIT;
            this.StorePassword = info.storePassword;
            if (this.StorePassword)
            {
                this.AutoLogin = info.autoLogin;
            }


            if (info.password.Length > 0)
            {
                this.Password = PasswordProtection.unprotect(info.password.Trim());
            }
        }

        private static Comparison<DBLoginUserInfo> cu;

        /// <summary>
        /// Removes every entry for the same user, then puts the new entry at index 0, so the list
        /// holds each user once and the newest first. An entry also counts as the same user when it
        /// contains "+" and "-" and the text after the first "-" equals the new name; for example
        /// "+44-12345" is removed when "12345" logs in.
        /// </summary>
        public void updateUserList(UserLoginInfo current)
        {
            ObservableCollection<UserLoginInfo> info = this.UsersInfo;
            // Walks backwards so that RemoveAt does not shift entries that have not been checked
            // yet.
            for (int i = UsersInfo.Count - 1; i >= 0; i--)
            {
                if (this.UsersInfo.ElementAt(i).Name.Equals(current.Name))
                {
                    info.RemoveAt(i);
                    continue;
                }
                else
                {
                    int index = this.UsersInfo.ElementAt(i).Name.IndexOf("-");
                    if (this.UsersInfo.ElementAt(i).Name.IndexOf("+") != -1 && index != -1)
                    {
                        string modifyUserInfo = this.UsersInfo.ElementAt(i).Name.Substring(index + 1);
                        if (modifyUserInfo.Equals(current.Name))
                        {
                            info.RemoveAt(i);
                        }
                    }
                }
            }

            // Reassigns the same collection, which raises UsersInfo so bindings refresh.
            this.UsersInfo = info;

            this.UsersInfo.Insert(0, current);

            this.UserName = current.Name;

            DBLoginUserInfo newInfo = new DBLoginUserInfo();
            newInfo.userID = current.Name;
            newInfo.storePassword = current.StorePassword;
            newInfo.autoLogin = current.AutoLogin;

            newInfo.date = current.LoginDate;

            // Only a stored password is written, and it is passed through
            // PasswordProtection.protect first; otherwise the database row gets an empty password.
            if (current.StorePassword)
            {
                newInfo.password = PasswordProtection.protect(current.Password);
            }
            else
            {
                newInfo.password = string.Empty;
            }

            NemoServiceFactory.getNemoService().dbUpdateLoginUser(newInfo);
        }

        /// <summary>
        /// Rebuilds the history from database rows. A copy is sorted by date, newest first, and the
        /// first 32 rows are turned into entries while the rest are deleted from the database.
        /// Names of the form "+code-number" keep only the number, and rows whose shortened name is
        /// already listed are skipped. The newest entry, or an empty one, becomes current.
        /// </summary>
        public void onGetLoginUserListResult(List<DBLoginUserInfo> userList)
        {

            this.UsersInfo.Clear();

            // Sorting a copy leaves the caller's list in its original order.
            List<DBLoginUserInfo> nlist = new List<DBLoginUserInfo>(userList);
            nlist.Sort(delegate (DBLoginUserInfo x, DBLoginUserInfo y)
            {
                return y.date.CompareTo(x.date);
            });

            for (int i = 0; i < nlist.Count; i++)
            {
                DBLoginUserInfo info = nlist.ElementAt(i);


                // The check uses the position in the sorted list, so duplicates skipped within the
                // first 32 rows still count toward the limit and are not deleted.
                if (i < MAX_USER_HISTORY_COUNT)
                {
                    try
                    {
                        string name = info.userID.Trim();
                        string tmpName = string.Empty;
                        Match match = userNameRex.Match(name);
                        if (match.Success)
                        {
                            // For example, "+44-12345" is listed as "12345", which matches the
                            // plain number later typed into UserName.
                            tmpName = match.Groups[2].Value;
                        } else
                        {
                            tmpName = name;
                        }

                        bool bcontinue = false;
                        foreach (UserLoginInfo tmpInfo in this.UsersInfo)
                        {
                            if (tmpInfo.Name.Equals(tmpName))
                            {
                                bcontinue = true;
                                break;
                            }
                        }

                        if (bcontinue)
                        {
                            continue;
                        }

                        {
                            string passwrd = string.Empty;
                            if (info.storePassword)
                            {
                                passwrd = PasswordProtection.unprotect(info.password.Trim());
                            }

                            {
                                UserLoginInfo userInfo = new UserLoginInfo(tmpName, passwrd, info.storePassword, info.autoLogin, "", info.date);
                                this.UsersInfo.Add(userInfo);
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        log.Warn("fail to parser user info " + e.Message);
                    }
                }
                else
                {
                    log.Info("remove user history for " + info.userID);
                    NemoServiceFactory.getNemoService().dbDeleteLoginUser(info.userID);
                }
            }

            if (UsersInfo.Count > 0)
            {
                CurrentUsersInfo = this.usersInfo.ElementAt(0);
            }
            else
            {
                CurrentUsersInfo = new UserLoginInfo();
            }
        }

        /// <summary>
        /// Removes one remembered user by list position. If that user was selected, the entry that
        /// moves into the same position becomes current, or the previous one if the last entry was
        /// removed, or an empty entry if the list is now empty. The database is then cleared and
        /// rewritten from what remains.
        /// </summary>
        public void DeleteHistory(int index)
        {
            log.Warn("DeleteHistory to delete " + index);
            if (index < 0 || index >= UsersInfo.Count)
            {
                log.Warn("DeleteHistory index out of size " + index);
                return;
            }

            // Compared before RemoveAt, because the removal shifts positions. For example, with
            // three entries and index 2 selected, two remain; 2 is not less than the count, so
            // index 1 becomes current.
            bool deleteCur = index == this.UsersInfo.IndexOf(CurrentUsersInfo);

            this.UsersInfo.RemoveAt(index);

            if (deleteCur)
            {
                if (this.UsersInfo.Count == 0)
                {
                    CurrentUsersInfo = new UserLoginInfo();
                }
                else if (this.UsersInfo.Count > index)
                {
                    CurrentUsersInfo = this.usersInfo.ElementAt(index);
                }
                else if (index > 0)
                {
                    CurrentUsersInfo = this.usersInfo.ElementAt(index - 1);
                }
                else
                {
                    CurrentUsersInfo = this.usersInfo.ElementAt(0);
                }
            }
            //remove all user
            NemoServiceFactory.getNemoService().dbClearAllLoginUser();

            //insert cur user
            foreach (UserLoginInfo info in this.UsersInfo)
            {
                // The database is rebuilt from the in-memory list after the clear, keeping each
                // remaining entry's login date so the newest-first order survives.
                DBLoginUserInfo newInfo = new DBLoginUserInfo();
                newInfo.userID = info.Name;
                newInfo.date = info.LoginDate;
                newInfo.autoLogin = info.AutoLogin;
                newInfo.storePassword = info.StorePassword;

                if (info.StorePassword)
                {
                    newInfo.password = PasswordProtection.protect(info.Password);
                }
                else
                {
                    newInfo.password = string.Empty;
                }

                NemoServiceFactory.getNemoService().dbUpdateLoginUser(newInfo);
            }
        }
        /// <summary>
        /// DispatcherTimer ticks on the UI thread, so its handler can set bound properties
        /// directly.
        /// </summary>
        private System.Windows.Threading.DispatcherTimer mResendVertifyCodeTimer;
        private bool mResendVerificationCodeBtnEnable = false;
        /// <summary>
        /// Selects the password-reset flow instead of registration in RegisterExecute and
        /// VerityCodeExecute.
        /// </summary>
        public bool IsForgotStat = false;

        /// <summary>
        /// Creates the one-shot timer only when none is pending. AutoReset false means Elapsed is
        /// raised once, five seconds after the start.
        /// </summary>
        private void startFailureStartTimer()
        {
            if (null == this.failureCleanTimer)
            {
                this.failureCleanTimer = new System.Timers.Timer();
                // System.Timers.Timer raises Elapsed on a thread-pool thread, so the handler sets
                // LoginState through the app dispatcher.
                this.failureCleanTimer.Elapsed += OnTimedFailureCleanEvent;
                this.failureCleanTimer.Interval = FAILURE_CLEAN_INTERVAL;
                this.failureCleanTimer.AutoReset = false;
                this.failureCleanTimer.Enabled = true;
                this.failureCleanTimer.Start();
            }
        }

        private void OnTimedFailureCleanEvent(System.Object source, ElapsedEventArgs e)
        {
            AppUIState.getIntance().AppDispatcher.BeginInvoke((Action)(() =>
            {
                // A new attempt or a reset has stopped this timer in the meantime.
                if (source == this.failureCleanTimer)
                {
                    this.LoginState = ELoginState.E_LOGIN_INIT;
                }
            }));
        }

        /// <summary>
        /// Setting the field to null lets a callback that is already queued find that its source no
        /// longer matches, so it does not reset the state.
        /// </summary>
        private void stopFailureStartTimer()
        {
            if (null != this.failureCleanTimer)
            {
                this.failureCleanTimer.Stop();
                this.failureCleanTimer.Close();
                this.failureCleanTimer = null;
            }
        }

        private string mRegisterCellphone = string.Empty;

        public string RegisterCellphone
        {
            get => mRegisterCellphone;
            set
            {
                if (null != value && !value.Equals(mRegisterCellphone))
                {
                    mRegisterCellphone = value;
                    this.RaisePropertyChanged("RegisterCellphone");
                }
            }
        }

        private string mForgotPassword = string.Empty;

        public string ForgotPassword
        {
            get => mForgotPassword;
            set
            {
                if (null != value && !value.Equals(mForgotPassword))
                {
                    mForgotPassword = value;
                    this.RaisePropertyChanged("ForgotPassword");
                }
            }
        }
        private string mRegisterName = string.Empty;
        public string RegisterName
        {
            get => mRegisterName;
            set
            {
                if (null != value && !value.Equals(mRegisterName))
                {
                    mRegisterName = value;
                    this.RaisePropertyChanged("RegisterName");
                }
            }
        }
        private string mRegisterPassword = string.Empty;
        public string RegisterPassword
        {
            get => mRegisterPassword;
            set
            {
                if (null != value && !value.Equals(mRegisterPassword))
                {
                    mRegisterPassword = value;
                    this.RaisePropertyChanged("RegisterPassword");
                }
            }
        }

        private string mRegisterAccount = string.Empty;
        public string RegisterAccount
        {
            get => mRegisterAccount;
            set
            {
                if (null != value && !value.Equals(mRegisterAccount))
                {
                    mRegisterAccount = value;
                    // The hint is built from two resource strings around the new account each time
                    // the account changes, including when it becomes empty.
                    RegisterVerificationCodeHint = (string)Application.Current.FindResource("TextVerifyCodeHint1") + value + (string)Application.Current.FindResource("TextVerifyCodeHint2");
                    this.RaisePropertyChanged("RegisterAccount");
                }
            }
        }
        private string mRegisterEmail = string.Empty;
        public string RegisterEmailInfo
        {
            get => mRegisterEmail;
            set
            {
                if (null != value && !value.Equals(mRegisterEmail))
                {
                    mRegisterEmail = value;
                    this.RaisePropertyChanged("RegisterEmailInfo");
                }
            }
        }
        private string mRegisterVerificationCode = string.Empty;
        public string RegisterVerificationCode
        {
            get => mRegisterVerificationCode;
            set
            {
                if (null != value && !value.Equals(mRegisterVerificationCode))
                {
                    mRegisterVerificationCode = value;
                    this.RaisePropertyChanged("RegisterVerificationCode");
                }
            }
        }
        private string mRegisterVerificationCodeHint = string.Empty;
        public string RegisterVerificationCodeHint
        {
            get => mRegisterVerificationCodeHint;
            set
            {
                if (null != value && !value.Equals(mRegisterVerificationCodeHint))
                {
                    mRegisterVerificationCodeHint = value;
                    this.RaisePropertyChanged("RegisterVerificationCodeHint");
                }
            }
        }
        /// <summary>
        /// Seconds left before a new verification code can be requested;
        /// ReGetVerificationCodeTimerEvent decrements it once per tick.
        /// </summary>
        private int mCountdown = 60;
        private string mResendVerificationCodeTime = "(60s)";
        public string ResendVerificationCodeTime
        {
            get => mResendVerificationCodeTime;
            set
            {
                if (null != value && !value.Equals(mResendVerificationCodeTime))
                {
                    mResendVerificationCodeTime = value;
                    this.RaisePropertyChanged("ResendVerificationCodeTime");
                }
            }
        }
        public bool ResendVerificationCodeBtnEnable
        {
            get => mResendVerificationCodeBtnEnable;
            set
            {
                if (!value.Equals(mResendVerificationCodeBtnEnable))
                {
                    mResendVerificationCodeBtnEnable = value;
                    this.RaisePropertyChanged("ResendVerificationCodeBtnEnable");
                }
            }
        }

        private ObservableCollection<CountryCode> mCountryCodeList = new ObservableCollection<CountryCode>();

        public ObservableCollection<CountryCode> CountryCodeList
        {
            get => mCountryCodeList;
            set
            {
                if (value != null)
                {
                    mCountryCodeList = value;
                    this.RaisePropertyChanged("CountryCodeList");
                }
            }
        }

        CountryCode mSelectedCountryCode = new CountryCode();
        public CountryCode SelectedCountryCode
        {
            get => mSelectedCountryCode;
            set
            {
                if (null != value)
                {
                    mSelectedCountryCode = value;
                    this.RaisePropertyChanged("SelectedCountryCode");
                }
            }
        }

        private void InitCountryCodeList()
        {
            // Each resource entry must hold at least two comma-separated fields, used as the two
            // CountryCode constructor arguments. The array must also not be empty, because
            // ElementAt(0) selects the first entry.
            string[] countryCodeString = (string[])Application.Current.FindResource("CountryCodes");
            string[] countryCode;
            foreach (string str in countryCodeString)
            {
                countryCode = str.Split(',');
                CountryCode code = new CountryCode(countryCode[0], countryCode[1]);
                CountryCodeList.Add(code);
            }
            SelectedCountryCode = CountryCodeList.ElementAt(0);
        }

        /// <summary>
        /// Replaces any running countdown, disables the resend button and shows "(60s)". TimeSpan
        /// counts in 100-nanosecond ticks, so 10,000,000 ticks make a one-second interval.
        /// </summary>
        public void StartResendTimer()
        {
            if (mResendVertifyCodeTimer != null)
            {
                mResendVertifyCodeTimer.Stop();
                mResendVertifyCodeTimer = null;
            }

            ResendVerificationCodeBtnEnable = false;
            mCountdown = 60;
            ResendVerificationCodeTime = $"(60s)";

            mResendVertifyCodeTimer = new DispatcherTimer();
            mResendVertifyCodeTimer.Interval = new TimeSpan(10000000);
            mResendVertifyCodeTimer.Tick += new EventHandler(ReGetVerificationCodeTimerEvent);
            mResendVertifyCodeTimer.Start();
        }

        void ReGetVerificationCodeTimerEvent(object sender, EventArgs e)
        {
            // Shows the value and then decrements it: the first tick shows "(60s)" and leaves 59,
            // and the sixtieth shows "(1s)" and leaves 0. At 0 the timer is dropped, the text is
            // cleared and the button is enabled, about sixty seconds after the start.
            ResendVerificationCodeTime = $"(" + (mCountdown--).ToString() + "s)";
            if (mCountdown <= 0)
            {
                mResendVertifyCodeTimer.Stop();
                mResendVertifyCodeTimer = null;
                ResendVerificationCodeTime = "";
                ResendVerificationCodeBtnEnable = true;
            }
        }

        /// <summary>
        /// Accepts only a non-empty cellphone made of ASCII digits, joins it to the selected
        /// country code with a hyphen to form RegisterAccount, and asks for a verification code.
        /// The boolean is true for registration and false in the password-reset flow.
        /// </summary>
        private void RegisterExecute()
        {
            log.Info("===register===: mRegisterCellphone: " + this.mRegisterCellphone);
            bool isNum = Regex.IsMatch(mRegisterCellphone, "^[0-9]\\d*$");
            if (!isNum || this.mRegisterCellphone.Length <= 0)
            {
                return;
            }
            this.RegisterAccount = mSelectedCountryCode.Code + "-" + this.mRegisterCellphone;
            if (IsForgotStat)
            {
                NemoServiceFactory.getNemoService().restVerficationCode(this.RegisterAccount, false);
            }
            else
            {
                NemoServiceFactory.getNemoService().restVerficationCode(this.RegisterAccount, true);
            }
        }

        private bool CanRegister()
        {
            return true;
        }
        public ICommand Register
        {
            get
            {
                return new RelayCommand(this.RegisterExecute, this.CanRegister);
            }
        }

        /// <summary>
        /// In the reset flow it needs a code and a new password of 6 to 16 characters, then sends
        /// the password change with an empty first argument. Otherwise it needs only a code and
        /// asks the service to verify it for RegisterAccount. Invalid input returns without any
        /// message.
        /// </summary>
        private void VerityCodeExecute()
        {
            log.Info("===VerityCodeExecute===: verficationCode:" + this.mRegisterVerificationCode);

            if (IsForgotStat)
            {
                if (this.mRegisterVerificationCode.Length <= 0 || mForgotPassword.Length < 6 || mForgotPassword.Length > 16)
                {
                    return;
                }
            }
            else
            {
                if (this.mRegisterVerificationCode.Length <= 0)
                {
                    return;
                }
            }
            if (IsForgotStat)
            {
                NemoServiceFactory.getNemoService().restModifyPassword("", this.mForgotPassword, this.mRegisterAccount, this.mRegisterVerificationCode);
            }
            else
            {
                NemoServiceFactory.getNemoService().restVerifyVerficationCode(this.mRegisterAccount, this.mRegisterVerificationCode);
            }
        }

        private bool CanVerityCode()
        {
            return true;
        }
        public ICommand VerityCode
        {
            get
            {
                return new RelayCommand(this.VerityCodeExecute, this.CanVerityCode);
            }
        }

        /// <summary>
        /// Sends the account, name, password, e-mail and verification code in one registration
        /// request; none of them are checked here.
        /// </summary>
        public void RegisterAccountFuc()
        {
            NemoServiceFactory.getNemoService().restRegisterAccountCode(mRegisterAccount, mRegisterName, mRegisterPassword, mRegisterEmail, mRegisterVerificationCode);
        }

        /// <summary>
        /// Stops if the name, password or e-mail is empty, or the name contains any of these
        /// characters: ; : , = - ( ) @ # * \ [ ] { } or a carriage return, line feed or tab.
        /// Otherwise the e-mail is encoded with the system default code page, converted to Base64
        /// and sent for a format check.
        /// </summary>
        private void RegisterUserInfoExecute()
        {
            log.Info("===RegisterUserInfoExecute===: mRegisterName: " + this.mRegisterName + ", Email:" + mRegisterEmail);

            bool bInValid = System.Text.RegularExpressions.Regex.IsMatch(mRegisterName, @"[\;\:\,\=\-\(\)\@\#*\\\r\n\t\]\[\}\{]+");

            if (this.mRegisterName.Length <= 0 || mRegisterPassword.Length <= 0 || mRegisterEmail.Length <= 0 || bInValid == true)
            {
                return;
            }

            byte[] bytes = Encoding.Default.GetBytes(mRegisterEmail);
            string emailResult = Convert.ToBase64String(bytes);

            NemoServiceFactory.getNemoService().restCheckRegisterFormat(0, emailResult);
        }

        private bool CanRegisterUserInfo()
        {
            return true;
        }
        public ICommand RegisterUserInfo
        {
            get
            {
                return new RelayCommand(this.RegisterUserInfoExecute, this.CanRegisterUserInfo);
            }
        }

        /// <summary>
        /// Account is cleared before the hint because the account setter rebuilds the hint, and
        /// clearing the hint afterwards leaves it empty.
        /// </summary>
        public void RegisterInfoClear()
        {
            this.RegisterAccount = string.Empty;
            this.RegisterCellphone = string.Empty;
            this.RegisterName = string.Empty;
            this.RegisterPassword = string.Empty;
            this.RegisterEmailInfo = string.Empty;
            this.RegisterVerificationCode = string.Empty;
            this.RegisterVerificationCodeHint = string.Empty;
            this.ForgotPassword = string.Empty;
        }
    }
}
