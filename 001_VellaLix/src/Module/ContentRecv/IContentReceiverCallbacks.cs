/*
 * Receives each decoded, frozen image that ContentReceiver fetched from the content source.
 */
using System.Windows.Media.Imaging;

namespace VellaLix.Module.ContentRecv
{
    public interface IContentReceiverCallbacks
    {
        void onContentFrameReady(BitmapSource bs);
    }
}
