/*
 * Five user call states, numbered 0 to 4 in order; CallStateInit is the default zero value.
 */
using System.Windows;
using System.Runtime.CompilerServices;

namespace FenmeVex.ViewModel
{
    public enum UserCallState
    {
        CallStateInit,
        CallStateOutCalling,
        CallStateSucceed,
        CAllStateFailToGetUrl,
        CallStatrFailure
    }
}
