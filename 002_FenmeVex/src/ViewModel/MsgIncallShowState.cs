/*
 * Three in-call message display states, implicitly numbered 0 to 2 in declaration order.
 */
namespace FenmeVex.ViewModel
{
    public enum MsgIncallShowState
    {
        MsgIncallHide,
        MsgIncallShow,
        MsgIncallLongInfoShow,
    }
    
}
