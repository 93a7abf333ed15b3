using WinRTCSDK;

namespace FenmeVex.ViewModel
{
    /// <summary>
    /// State of ContentRecvWindow: the received content and, for a content-only join, the call
    /// itself (password, timer, hang up, share), which it takes from CallSessionViewModel.
    /// </summary>
    public class ContentRecvViewModel : CallSessionViewModel
    {
        private bool mContentRecving = false;

        /// <summary>
        /// A content-only join places a video-only call.
        /// </summary>
        protected override CallModeManaged CallMode
        {
            get { return CallModeManaged.CallModeVideoOnly; }
        }

        public bool ContentRecving
        {
            get { return mContentRecving; }
            set { mContentRecving = value; RaisePropertyChanged("ContentRecving"); }
        }

        public void onContentRecving(bool isRecving)
        {
            ContentRecving = isRecving;
        }

        public void clearContentImage()
        {
            ContentRecving = false;
            ClearContentFrame();
        }
    }
}
