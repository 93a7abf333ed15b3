/*
 * Three dial types with explicit values 0 to 2, which stay the same if the members are reordered.
 */
namespace FenmeVex.ViewModel
{
    /**
     *呼叫类型
     */
    public enum UIDialType
    {
        ContentOnly = 0,
        AudioVideo = 1,
        MeetingMgr = 2,
    };

    
}
