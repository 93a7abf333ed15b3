namespace FenmeVex.ViewModel
{
    /// <summary>
    /// One remembered login shown in the login window's user history (the password in clear).
    /// </summary>
    public class UserLoginInfo
    {
        public string Name { get; set; }
        public string Password { get; set; }
        public bool StorePassword { get; set; }
        public bool AutoLogin { get; set; }
        public long LoginDate { get; set; }

        public UserLoginInfo()
        {
            Name = string.Empty;
            Password = string.Empty;
        }

        public UserLoginInfo(string name, string password, bool storePassword, bool autoLogin, string unused, long date)
        {
            Name = name;
            Password = password;
            StorePassword = storePassword;
            AutoLogin = autoLogin;
            LoginDate = date;
        }

        /// <summary>
        /// The history combo box shows each entry by its name.
        /// </summary>
        public override string ToString()
        {
            return Name;
        }
    }
}
