/*
 * Shows a call. Engine callbacks arrive through the public methods and go to CallSessionViewModel,
 * which is also the DataContext, to CustomLayoutMgr or to the tiles. Each layout change is kept in
 * mLayoutInfo, and ArrangeTiles rebuilds all tiles from it; the video elements come from the
 * service and are moved in with Detach. Text labels over tiles are added after layout, in a second
 * dispatcher pass. InitClearLayout must run before the window can close; until then, closing hangs
 * up instead.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Threading;
using log4net;
using FenmeVex.View.Utils;
using FenmeVex.ViewModel;
using VellaLix.Module.RestAPI;
using VellaLix.Module.WebSocket;
using VellaLix.Service;
using WinRTCSDK;

namespace FenmeVex.View
{
    /// <summary>
    /// The in-call window: the tiles the engine lays out (remote video through the service's video
    /// elements, received content frames), the local camera, the roster, and the in-call actions of
    /// CallSessionViewModel. The roster goes to CustomLayoutMgr, which requests the streams.
    /// </summary>
    public partial class CallSessionWindow : Window
    {
        private static ILog log = LogManager.GetLogger(typeof(CallSessionWindow).Name);

        /// <summary>
        /// This also serves as the DataContext, so bindings such as ContentFrame in the content
        /// tile resolve against it.
        /// </summary>
        private CallSessionViewModel mVM = new CallSessionViewModel();
        private CustomLayoutMgr mLayoutMgr = new CustomLayoutMgr();
        /// <summary>
        /// The last layout from the engine is kept so LayoutModeChanged can rebuild the tiles
        /// without a new callback; null means nothing is shown.
        /// </summary>
        private LayoutChangedInfoManaged mLayoutInfo;
        /// <summary>
        /// These are the tiles of the current arrangement. ClearTiles empties them, and the
        /// deferred label pass checks them to skip tiles from an older arrangement.
        /// </summary>
        private List<Border> mTiles = new List<Border>();
        /// <summary>
        /// These are the labels currently shown over tiles; each one is closed in ClearTiles.
        /// </summary>
        private List<VideoLabel> mLabels = new List<VideoLabel>();

        public CallSessionWindow()
        {
            InitializeComponent();
            // Received content is laid out content first until the user chooses a receive mode.
            if (DataManager.GetInstance().ContentRecvLayoutMode == UILayoutContentRecvMode.ModeUnknow)
            {
                DataManager.GetInstance().ContentRecvLayoutMode = UILayoutContentRecvMode.MULTI_PIC_CONTENT_HIGH_PRIORITY;
            }
            DataContext = mVM;
            // The view model gets a back-reference to the window it lives in.
            mVM.CallWindow = this;
        }

        public void onCalling(int callIndex, DeviceInfo device)
        {
            mVM.onCalling(callIndex, device);
        }

        public void onCallConnected(int callIndex, string vcnumber)
        {
            mVM.onCallConnected(callIndex, vcnumber);
            NemoServiceFactory.getNemoService().toggleCustomLayout(true, true);
            // The main camera's element may still sit in another container, so Detach frees it
            // before it becomes the local preview.
            LocalVideo.Child = Detach(NemoServiceFactory.getNemoService().getVideoElement4Camera(VideoCaptureOrdinalManaged.CAP_ORDINAL_MAIN));
        }

        public void onCallUrlInfo(CallUrlInfoResponse urlInfo, RestAPIResults result)
        {
            mVM.onCallUrlInfo(urlInfo, result);
        }

        public void ShowToolBar()
        {
            Toolbar.Visibility = Visibility.Visible;
        }

        public void StartTimer()
        {
            mVM.startTimer();
        }

        /// <summary>
        /// One tile per layout entry: the content image for the synthetic content entry (no
        /// source id), otherwise the service's video element for the source.
        /// </summary>
        public void onVideoLayoutChanged(LayoutChangedInfoManaged info)
        {
            // The info is stored before arranging, so later calls to ArrangeTiles or
            // LayoutModeChanged use this layout.
            mLayoutInfo = info;
            ArrangeTiles();
        }

        public void OnRosterChanged(RosterInfoManaged rosterInfo)
        {
            mLayoutMgr.OnRosterChanged(rosterInfo);
            mVM.onRosterChanged(rosterInfo);
        }

        public void LayoutModeChanged()
        {
            // The required streams are updated first, then the current layout is redrawn in the
            // new mode.
            mLayoutMgr.UpdateRequiredStream();
            ArrangeTiles();
        }

        public void SetContentSendLayout(bool isSending)
        {
            // Sharing is turned off in the view model while content is being sent and turned on
            // again when it stops.
            mVM.SharingEnabled = !isSending;
            mLayoutMgr.UpdateRequiredStream();
        }

        /// <summary>
        /// Called by AppUIState before it closes the window.
        /// </summary>
        public void InitClearLayout()
        {
            // CanClose is set first, so the Closing handler lets the close go through without
            // hanging up again.
            mVM.CanClose = true;
            // Clearing the stored layout means any later ArrangeTiles leaves the window empty.
            mLayoutInfo = null;
            ClearTiles();
            // This frees the camera element so it can be placed in another container later.
            LocalVideo.Child = null;
        }

        public void DisableSharingStatus()
        {
            mVM.SharingEnabled = false;
        }

        public void EnableSharingStatus()
        {
            mVM.SharingEnabled = true;
        }

        public void NormalWindow()
        {
            WindowState = WindowState.Normal;
            Activate();
        }

        public void MinimizeWindow()
        {
            WindowState = WindowState.Minimized;
        }

        public void SetWindowEnableStatus(bool isEnable)
        {
            IsEnabled = isEnable;
        }

        /// <summary>
        /// True while the camera is on.
        /// </summary>
        public bool GetCameraStatus()
        {
            // The view model tracks muting, so the result is its inverse.
            return !mVM.CameraMuted;
        }

        public void onConfMgmtStateChanged(ConfMgmtInfoManaged info)
        {
            mVM.onConfMgmtStateChanged(info);
        }

        public void onRecordingStateChanged(RecordStateChangedManaged info)
        {
            mVM.onRecordingStateChanged(info);
        }

        public void onRecordingStateNotification(RecordStateNotifyManaged info)
        {
            mVM.onRecordingStateNotification(info);
        }

        public void onIMNotification(IMNotificationManaged info)
        {
            log.Info("onIMNotification");
        }

        public void onCallEventReport(CallEventReportInfoManaged info)
        {
            log.Info("onCallEventReport " + info.callEventType);
        }

        public void RecordControl(bool isStart)
        {
            mVM.RecordControl(isStart);
        }

        public void OnCaptionNotify(CaptionNotify caption)
        {
            mVM.onCaptionNotify(caption);
        }

        public void HandsDown()
        {
            mVM.HandsDown();
        }

        public void onRestRecordAuthResult(RecordAuthor recordAuthor, RestAPIResults result)
        {
            mVM.onRestRecordAuthResult(recordAuthor, result);
        }

        public void onRestChargeStorageResult(ChargeStorage chargeStorage, RestAPIResults result)
        {
            mVM.onRestChargeStorageResult(chargeStorage, result);
        }

        /// <summary>
        /// Gallery mode puts every tile in the grid; otherwise the first tile is large and the rest
        /// are thumbnails. Labels (content, muted) float over their tile once it is laid out.
        /// </summary>
        private void ArrangeTiles()
        {
            // The arrangement is rebuilt from scratch each time; with no stored layout, the window
            // is simply left empty.
            ClearTiles();
            if (mLayoutInfo == null)
            {
                return;
            }

            // Gallery mode is read on every arrange, so LayoutModeChanged picks up a change of
            // mode.
            bool gallery = DataManager.GetInstance().IsLayoutIsGalleryMode;
            Dictionary<Border, string> labels = new Dictionary<Border, string>();
            foreach (SDKLayoutInfoManaged layout in mLayoutInfo.layoutInfos)
            {
                FrameworkElement video;
                // A content entry without a source id shows the received content frame, through an
                // Image bound to ContentFrame. A content entry with a source id takes the
                // video-element branch but still gets the content label.
                if (layout.isContent && String.IsNullOrEmpty(layout.dataSourceID))
                {
                    Image image = new Image();
                    image.SetBinding(Image.SourceProperty, new Binding("ContentFrame"));
                    video = image;
                }
                else
                {
                    video = Detach(NemoServiceFactory.getNemoService().getVideoElement(layout.dataSourceID));
                }

                Border tile = new Border();
                tile.Child = video;
                mTiles.Add(tile);
                if (gallery)
                {
                    GalleryGrid.Children.Add(tile);
                }
                else if (MainTile.Child == null)
                {
                    MainTile.Child = tile;
                }
                else
                {
                    ThumbGrid.Children.Add(tile);
                }

                // The content label wins over the muted label, so a muted content entry shows only
                // the content label.
                if (layout.isContent)
                {
                    labels[tile] = (string)FindResource("callContent");
                }
                else if (layout.isAudioMute)
                {
                    labels[tile] = (string)FindResource("callMuted");
                }
            }

            // The labels are deferred to Loaded priority, so the tiles have been laid out before
            // the labels are positioned against them.
            Dispatcher.BeginInvoke((Action)(() =>
            {
                foreach (KeyValuePair<Border, string> pair in labels)
                {
                    // Another ArrangeTiles or ClearTiles may have run before this pass; tiles from
                    // that older arrangement are skipped.
                    if (!mTiles.Contains(pair.Key))
                    {
                        continue;
                    }
                    VideoLabel label = new VideoLabel(this);
                    label.AddChild(new TextBlock() { Text = pair.Value, Foreground = Brushes.White, Background = Brushes.Black });
                    // The label is placed against its tile with a size of 120 by 24 and left and
                    // bottom alignment.
                    label.SetPosition(0, 0, 120, 24, HorizontalAlignment.Left, VerticalAlignment.Bottom, pair.Key);
                    mLabels.Add(label);
                }
            }), DispatcherPriority.Loaded);
        }

        private void ClearTiles()
        {
            foreach (VideoLabel label in mLabels)
            {
                label.Close();
            }
            mLabels.Clear();
            foreach (Border tile in mTiles)
            {
                // Each video element is taken out of its tile, so it has no parent left when the
                // next arrangement places it again.
                tile.Child = null;
            }
            mTiles.Clear();
            MainTile.Child = null;
            ThumbGrid.Children.Clear();
            GalleryGrid.Children.Clear();
        }

        /// <summary>
        /// The service hands out the same element for a source each time; it leaves the container
        /// it was in (a previous tile or another page) before it is placed again.
        /// </summary>
        internal static FrameworkElement Detach(FrameworkElement element)
        {
            // A WPF element can have only one logical parent, and adding it to a second one
            // throws. This method covers Decorator parents such as Border, Panel parents and
            // ContentControl parents; any other kind of parent is left as it is.
            Decorator decorator = element.Parent as Decorator;
            if (decorator != null)
            {
                decorator.Child = null;
            }
            Panel panel = element.Parent as Panel;
            if (panel != null)
            {
                panel.Children.Remove(element);
            }
            ContentControl content = element.Parent as ContentControl;
            if (content != null)
            {
                content.Content = null;
            }
            return element;
        }

        private void PasswordOK_Click(object sender, RoutedEventArgs e)
        {
            // The view model checks the password typed into PasswordInput.
            mVM.validatePassword(PasswordInput.Password);
        }

        /// <summary>
        /// Closing the window by hand hangs up; the window closes when the call has ended.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // Until InitClearLayout has set CanClose, a user's close is cancelled and turned into
            // a hang-up; the close after the call has ended goes through.
            if (!mVM.CanClose)
            {
                e.Cancel = true;
                mVM.HangUpExecute();
            }
        }
    }
}
