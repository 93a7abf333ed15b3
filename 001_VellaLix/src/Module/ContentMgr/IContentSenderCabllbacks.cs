/*
 * Receives the milliseconds an image upload took, when above LARGE_DELAY_MS.
 */
namespace VellaLix.Module.ContentMgr
{
    public interface IContentSenderCabllbacks
    {
        void onContentSendLargeDelayDetected(long sendDelay);
    }
}
