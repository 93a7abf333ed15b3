/*
 * Error codes where 0 means none, negatives and positives form separate ranges, and 99 is last.
 */
using WinRTCSDK;

namespace VellaLix.Service.Types
{
    public enum WSError
    {
        E_NOERROR = 0,
        E_INIT = -1,
        E_KEEPALIVE_TIMEOUT = -2,
        E_NO_NEWTWORK = -3,
        E_INVALIDATE_SECURITY_KEY = 1,
        E_LOGIN_FROM_OTHER_DEVICE = 2,
        E_UNKOWN = 99
    }
}
