/*
 * Callbacks WhiteboardMgr makes on the whiteboard channel's thread: connection state, opening with
 * the engine's size, closing, and others' lines and clears.
 */
using VellaLix.Service.Types;

namespace VellaLix.Module.WebSocket
{
    public interface IWhiteboardMgrCallbacks
    {
        void onWhiteboardServerConnChanged(WSConnectionStatus status);
        void onWhiteboardOpened(int width, int height);
        void onWhiteboardClosed();
        void onWhiteboardLineDrawed(DrawLineResponseData data);
        void onWhiteboardAllLinesCleared();
    }
}
