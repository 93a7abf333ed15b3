/*
 * Enumerates device kinds with implicit values running 0 through 4, UNKNOWN last.
 */
namespace VellaLix.Service.Types
{
    public enum WinDeviceType
    {
        BRUCE,MATRIX,PC_CLIENT,APPSDK,UNKNOWN
    }
}
