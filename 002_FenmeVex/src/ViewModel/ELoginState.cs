namespace FenmeVex.ViewModel
{
    /// <summary>
    /// State of the login window; E_LOGIN_INIT is zero, the state before any attempt.
    /// </summary>
    public enum ELoginState
    {
        E_LOGIN_INIT = 0,
        E_LOGIN_LOGING,
        E_LOGIN_SUCCUSS,
        E_LOGIN_FAIL_USER_PASSWORD,
        E_LOGIN_FAIL_NOT_ENTERPRISE,
        E_LOGIN_FAIL_UNKNOWN,
    }
}
