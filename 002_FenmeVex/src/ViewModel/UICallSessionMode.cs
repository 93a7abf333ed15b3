/*
 * Two modes with explicit values 0 and 1, which reordering the members will not change.
 */
namespace FenmeVex.ViewModel
{
    /**
     *创建会话时的参数
     */
    public enum UICallSessionMode
    {
        CallOnly = 0,
        GalvelioLive = 1,
    };

    
}
