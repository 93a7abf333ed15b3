/*
 * Six upgrade states, implicitly numbered 0 to 5; E_INIT is the default zero value.
 */
using System.Runtime.CompilerServices;

namespace FenmeVex.ViewModel
{
    public enum UpgradeState
    {
        E_INIT,
        E_HAS_NEW_VERSOIN,
        E_MANDATORY_UPGRADE,
        E_DOWNLOADING,
        E_FAILURE,
        E_COMPLETED,
    }
}
