/*
 * Coordinates the application's windows with callbacks from the media engine, REST client, access
 * server, local database, whiteboard and network test tool. Most callbacks are logged and then
 * posted through the dispatcher stored by init, so the private *_priv handlers open, close or
 * update windows on the UI thread. Shared fields decide which window gets each event: the call
 * state, call type, dual-stream state and anonymous-login flags. init must run first on the UI
 * thread, because every handler that posts work uses the dispatcher it stores.
 */
using log4net;
using FenmeVex.View.Common;
using FenmeVex.ViewModel;
using VellaLix.Module.ContentMgr;
using VellaLix.Module.ContentRecv;
using VellaLix.Module.DataCenter;
using VellaLix.Module.Log;
using VellaLix.Module.RestAPI;
using VellaLix.Module.WebSocket;
using VellaLix.Service;
using VellaLix.Service.Types;
using VellaLix.Utils.Common;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Timers;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Threading;
using System.Windows.Media.Imaging;
using FenmeVex.View;
using WinRTCSDK;

namespace FenmeVex
{
    internal class AppUIState : INemoServiceObserver, INativeMediaCallbacks,
                                IContentSenderCabllbacks,
                                IContentReceiverCallbacks, ILogUploaderCallbacks, IRestAPICallBacks,
                                IDatabaseMgrCallbacks, IAccessMgrCallbacks, IWinRTCSDKCallbacks,
                                IWhiteboardMgrCallbacks,IWinNetToolCallbacks
    {
        private static log4net.ILog log = LogManager.GetLogger(typeof(AppUIState).Name);

        /// <summary>
        /// Network test tool, created in init with this object as its callback target. NetTestStart
        /// and NetTestStop drive it, and its results come back through oBwTestResult,
        /// onBwTestException and onComplete.
        /// </summary>
        private WinNetTool mNNT;
        /// <summary>
        /// Each window field below holds at most one instance. Its property creates the window on
        /// first read, and its Close method closes it and resets the field to null, so the next
        /// read builds a fresh window. A null field therefore means the window is not open.
        /// Handlers test these fields rather than the properties so that they do not create a
        /// window as a side effect.
        /// </summary>
        private View.LoginWindow mLoginWindow = null;
        private View.MainWindow mMainCtlWindow = null;
        private View.MeetingManagerWindow mMeetingManagerWindow;
        private View.CallSessionWindow mCallSessionWindow = null;
        private View.CallStatisticWindow mCallStatisticWindow = null;
        private View.ContentSendWindow mContentSendWindow = null;
        private View.ContentRecvWindow mContentRecvWindow = null;
        private View.UpgradeWindow mUpgradeWindow = null;
        private View.HostLiveWindow mHostLiveWindow = null;
        private View.ShareCenterPlayWindow mShareCenterPlayWindow = null;
        private View.SettingWindow mSettingWindow = null;
        private View.SharingCameraSettingWindow mSharingCameraSettingWindow = null;
        private View.MediaFileShareWindow mShareMediaWindow = null;
        private View.CameraShareWindow mCameraShareWindow = null;
        private View.ContentSendFailHintWindow mContentSendFailHintWindow = null;
        private View.ScheduleMeetingWindow mScheduleMeetingWindow = null;
        private View.WhiteboardWindow mWhiteboardWindow = null;
        private View.RegisterWindow mRegisterWindow = null;

        /// <summary>
        /// Set from the meeting id in the state info when an audio-video call reaches
        /// CALL_LINE_CONNECTED; never cleared in this class.
        /// </summary>
        public String CallMeetingId = string.Empty;

        /// <summary>
        /// Current main-window page and its sub-pages. The property setters clean up resources tied
        /// to the page being left.
        /// </summary>
        private ViewModel.MainWindowRoute mMainWindowRoute = ViewModel.MainWindowRoute.IndexPage;
        private ViewModel.ConfPageRoute mConfPageRoute = ViewModel.ConfPageRoute.ConfPasswordPage;
        private ViewModel.SetPageRoute mSetPageRoute = ViewModel.SetPageRoute.SetVideoPage;

        /// <summary>
        /// Period, in milliseconds, of the screen-list refresh timer that starts after login.
        /// </summary>
        private int UPATE_SCREEN_LIST_INTERVAL = 1000;
        /// <summary>
        /// Maps a display label to its screen rectangle. updateScreenList rebuilds it on every
        /// timer tick and compares it with the previous map to follow a resized shared screen.
        /// </summary>
        private Dictionary<String, Rectangle> mAllScreenRect = new Dictionary<String, Rectangle>();
        /// <summary>
        /// Display label of the shared screen, not its device name. It is set through
        /// setContentSharingScreen and looked up in mAllScreenRect.
        /// </summary>
        private String mSharingScreen = String.Empty;
        /// <summary>
        /// Created once after a successful login, then stopped and cleared in Logout. Its Elapsed
        /// event runs on a thread-pool thread, which is why onUpdateScreenListTimerEv posts to the
        /// dispatcher.
        /// </summary>
        private System.Timers.Timer updateScreenTimer;
        /// <summary>
        /// Becomes true when this build is below the server's minimum supported version; nothing in
        /// this class sets it back to false.
        /// </summary>
        private bool mandatoryUpgrade = false;
        private String latestVersionUrl = String.Empty;
        private String latestVersionName = String.Empty;
        private Regex verionReg = new Regex(@"^(\d+)\.(\d+)\.(\d+)\.(\d+)$");
        /// <summary>
        /// Stays true only until the first version reply is handled. That first reply also triggers
        /// auto-login, and later replies are treated as checks the user asked for.
        /// </summary>
        private bool mUpgradeCkeckAuto = true;

        /// <summary>
        /// The one shared instance, handed out by getIntance.
        /// </summary>
        private static AppUIState gInstance;
        /// <summary>
        /// Dispatcher of the login window, captured in init. It is null before init, so callbacks
        /// that post through it must not arrive earlier.
        /// </summary>
        private Dispatcher mAppDispatcher = null;
        /// <summary>
        /// Stays -1 until the CallIndex setter receives another value. The setter ignores -1, so
        /// once an index is set it is kept.
        /// </summary>
        private int mCallIndex = -1;

        private ViewModel.DeviceInfo mSelectDevice = null;

        private ViewModel.UIDialType mCallType = ViewModel.UIDialType.AudioVideo;

        /// <summary>
        /// Last call state stored by onCallStateChanged_priv. The URL-info routers check it for
        /// CALL_LINE_CONNECTED to send replies into a running call.
        /// </summary>
        private CallStateManaged mCallState = CallStateManaged.CALL_IDLE;

        private bool mIsScheduledMeeetingControl = false;
        private String mSharingLocalCameraLink = String.Empty;
        private String mContentOnlyConnectNum = String.Empty;

        private ViewModel.UIDualStreamSharingType mUIDualStreamSharingType = ViewModel.UIDualStreamSharingType.Screen;
        /// <summary>
        /// Last dual-stream state, written on the UI thread just before that state is handled.
        /// onAccessServerContentControlNotify reads it so that it does not start a share that is
        /// already running.
        /// </summary>
        private DualStreamStateManaged mDualStreamState = DualStreamStateManaged.DualStream_Idle;
        private String mMediaSharingFile = String.Empty;
        private String mMediaSharingPath = String.Empty;
        private String mLiveConfNo = String.Empty;  //直播会议的id
        private String mHostLiveQuery = String.Empty;
        private string mLiveId = String.Empty;
        private string mShareCenterUrl = String.Empty;
        private string mMeetingRoomNumber = String.Empty;
        private string mScheduledMeeetingId = String.Empty;
        private string mScheduledMeeetingTitle = String.Empty;
        private string mEditScheduledMeeetingUrl = string.Empty;
        private string mLiveAction = string.Empty;
        private string mLoginPassword = String.Empty;
        private string mDisplayName = String.Empty;

        private DualStreamModeManaged mDualStreamMode = DualStreamModeManaged.DualStream_Both;

        private ViewModel.UICallSessionMode mCallSessionMode = ViewModel.UICallSessionMode.CallOnly;

        private VellaLix.Module.RestAPI.Html5Urls mHtml5Urls = new VellaLix.Module.RestAPI.Html5Urls();
        private VellaLix.Module.RestAPI.UserProfile mUserProfile = new VellaLix.Module.RestAPI.UserProfile();
        private VellaLix.Module.RestAPI.UserDevice mUserDevice = new VellaLix.Module.RestAPI.UserDevice();
        private bool mUserInEnterprise = true;
        private List<VellaLix.Module.RestAPI.UserDevice> mUserDeviceList = new List<VellaLix.Module.RestAPI.UserDevice>();
        private DBLoginUserInfo mLoginUserInfo = new DBLoginUserInfo();
        private ScheduledEvent mScheduledEvent = new ScheduledEvent();
        private CloudMeetingRoom mCloudMeetingRoom = new CloudMeetingRoom();
        private ViewModel.CommonDebugConfig mCommonDebugConfig = new ViewModel.CommonDebugConfig();
        private DBAppSettingsInfo mAppSettngsInfo = new DBAppSettingsInfo();
        public DBProxyInfo ProxyInfo = new DBProxyInfo();
        public bool mNoCallFunction = false;
        public bool EnableContentAudio = false;

        private VellaLix.Module.RestAPI.NetTestServer mNetTestServer = new NetTestServer();

        public string mAnonFulllStr = String.Empty;
        public string mAnonCodeStr = String.Empty;
        public string mAnonAddrStr = String.Empty;
        /// <summary>
        /// Set by a successful anonymous login and consumed when the access server reports
        /// connected. The anonymous call's URL lookup therefore waits for that connection.
        /// </summary>
        private bool mAnonNeedCall = false;
        /// <summary>
        /// Selects the anonymous branches in login results, logout, call clean-up and
        /// OpenMainControlWindow. This class never assigns it.
        /// </summary>
        public bool mAnonymousLogin = false;
        /// <summary>
        /// While true, onRestCallUrlInfo sends replies to the anonymous handler. It is set by
        /// AnonymousCallNotify and by the connected branch of onAccessServerConnChanged_priv.
        /// </summary>
        public bool mAnonymousCall = false;

        /// <summary>
        /// True while content is being received in an audio-video call. Layout changes then get a
        /// content tile placed in front.
        /// </summary>
        private bool IsRecvImageContent = false;

        /// <summary>
        /// Label for the screen that holds the visible call window. This initializer runs when the
        /// single instance is constructed, so Application.Current must already exist and contain
        /// this resource key; FindResource throws if the key is missing.
        /// </summary>
        private string mWorkingScreen = (string)Application.Current.FindResource("workingScreen");
        /// <summary>
        /// Most recent layout seen while a call session window exists. It is reused to add or
        /// remove the content tile when content receiving starts or stops, and it is null until the
        /// first such layout arrives.
        /// </summary>
        private LayoutChangedInfoManaged mStreamInfo;

        /// <summary>
        /// Keys returned by CustomerizedKey when the running executable's name matches one of the
        /// file names below.
        /// </summary>
        public String TorreRaCustomizedName = "torrera";
        public String RENREDEXCustomizedName = "lanvonor";
        public String LorleliaCustomizedName = "lorlelia";
        public String ValsaZaCustomizedName = "valsaza";

        /// <summary>
        /// Manifest module names compared by CustomerizedKey. string.Equals compares them exactly
        /// and case-sensitively.
        /// </summary>
        private static String RENREDEX = "RENREDEXClient.exe";
        private static String LORLELIA = "lorlelia.exe";
        private static String ValsaZa = "ValsaZaClient.exe";

        /// <summary>
        /// Private, so getIntance is the only way to get an instance.
        /// </summary>
        private AppUIState()
        {
        }

        /// <summary>
        /// Returns the shared instance and builds it on the first call. Building it runs the field
        /// initializers, including the resource lookup for mWorkingScreen.
        /// </summary>
        public static AppUIState getIntance()
        {
            if (gInstance == null)
            {
                gInstance = new AppUIState();
            }
            return gInstance;
        }

        public Dispatcher AppDispatcher
        {
            get { return mAppDispatcher; }
        }

        /// <summary>
        /// Changing the route first cleans up the page being left. Leaving Settings while the video
        /// sub-page is selected releases the local camera, and leaving Folders cleans the folders
        /// web view. Both clean-ups are posted to the dispatcher, so they run after the new route
        /// is stored. Assigning the current value does nothing.
        /// </summary>
        public ViewModel.MainWindowRoute MainWindowLabel
        {
            set
            {
                if (value != mMainWindowRoute)
                {
                    if (mMainWindowRoute == ViewModel.MainWindowRoute.SettingsPage
                        && mSetPageRoute == ViewModel.SetPageRoute.SetVideoPage)
                    {
                        ReleaseLocalCamera();
                    }

                    if (mMainWindowRoute == ViewModel.MainWindowRoute.FoldersPage)
                    {
                        CleanFolersWeb();
                    }

                    mMainWindowRoute = value;
                }
            }

            get
            {
                return mMainWindowRoute;
            }
        }

        /// <summary>
        /// Plain store with no side effects. onAccessServerScheduleEventNotify reads it to decide
        /// whether to raise the new-schedule flag.
        /// </summary>
        public ViewModel.ConfPageRoute ConfPageLabel
        {
            set
            {
                if (value != mConfPageRoute)
                {
                    mConfPageRoute = value;
                }
            }

            get
            {
                return mConfPageRoute;
            }
        }

        /// <summary>
        /// Leaving the video sub-page releases the local camera. Assigning the current value does
        /// nothing.
        /// </summary>
        public ViewModel.SetPageRoute SetPageLabel
        {
            set
            {
                if (value != mSetPageRoute)
                {
                    if (mSetPageRoute == ViewModel.SetPageRoute.SetVideoPage)
                    {
                        ReleaseLocalCamera();
                    }

                    mSetPageRoute = value;
                }
            }

            get
            {
                return mSetPageRoute;
            }
        }

        /// <summary>
        /// A null assignment is ignored, so the last chosen device is kept. onCallStateChanged_priv
        /// passes it to the call window when dialing.
        /// </summary>
        public ViewModel.DeviceInfo SelectedDevice
        {
            set { if (value != null) mSelectDevice = value; }
            get { return mSelectDevice; }
        }

        /// <summary>
        /// -1 is ignored; for example, setting 3 and then -1 leaves 3. onCallStateChanged_priv
        /// relies on this to skip exit clean-up when no call index was ever recorded.
        /// </summary>
        public int CallIndex
        {
            set
            {
                if (-1 != value) mCallIndex = value;
            }

            get { return mCallIndex; }
        }

        public ViewModel.UIDialType CallType
        {
            set { mCallType = value; }
            get { return mCallType; }
        }

        public Html5Urls Html5Urls
        {
            get { return mHtml5Urls; }
        }

        public ViewModel.UIDualStreamSharingType UIDualStreamSharingType
        {
            set { mUIDualStreamSharingType = value; }
            get { return mUIDualStreamSharingType; }
        }

        /// <summary>
        /// This setter and the string setters after it, up to EditScheduledMeeetingUrl, store null
        /// as an empty string, so their getters never return null. LiveAction, LoginPassword and
        /// DisplayName have no such guard.
        /// </summary>
        public String SharingLocalCameraLink
        {
            set
            {
                if (null == value)
                {
                    value = String.Empty;
                }
                mSharingLocalCameraLink = value;
            }
            get { return mSharingLocalCameraLink; }
        }

        public String ContentOnlyConnectNum
        {
            set
            {
                if (null == value)
                {
                    value = String.Empty;
                }
                mContentOnlyConnectNum = value;
            }
            get { return mContentOnlyConnectNum; }
        }

        public String MediaSharingFileName
        {
            set
            {
                if (null == value)
                {
                    value = String.Empty;
                }

                mMediaSharingFile = value;
            }
            get { return mMediaSharingFile; }
        }

        public String MediaSharingFilePath
        {
            set
            {
                if (null == value)
                {
                    value = String.Empty;
                }

                mMediaSharingPath = value;
            }
            get { return mMediaSharingPath; }
        }

        public DualStreamModeManaged DualStreamMode
        {
            get { return mDualStreamMode; }
            set { mDualStreamMode = value; }
        }

        /// <summary>
        /// Backed by mLiveConfNo rather than a field named after the property.
        /// </summary>
        public String LiveInfoQuery
        {
            set
            {
                if (null == value)
                {
                    value = String.Empty;
                }

                mLiveConfNo = value;
            }
            get { return mLiveConfNo; }
        }

        public String HostLiveQuery
        {
            set
            {
                if (null == value)
                {
                    value = String.Empty;
                }

                mHostLiveQuery = value;
            }
            get { return mHostLiveQuery; }
        }

        public String NemoLiveId
        {
            set 
            {
                if (null == value)
                {
                    value = string.Empty;
                }

                mLiveId = value;
            }
            get { return mLiveId; }
        }

        public String ShareCenterUrl
        {
            set
            {
                if (null == value)
                {
                    value = string.Empty;
                }

                mShareCenterUrl = value;
            }
            get { return mShareCenterUrl; }
        }

        public String MeetingRoomNumber
        {
            set
            {
                if (null == value)
                {
                    value = string.Empty;
                }

                mMeetingRoomNumber = value;
            }
            get { return mMeetingRoomNumber; }
        }

        public String ScheduledMeeetingId
        {
            set
            {
                if (null == value)
                {
                    value = string.Empty;
                }

                mScheduledMeeetingId = value;
            }
            get { return mScheduledMeeetingId; }
        }

        public String ScheduledMeeetingTitle
        {
            set
            {
                if (null == value)
                {
                    value = string.Empty;
                }

                mScheduledMeeetingTitle = value;
            }
            get { return mScheduledMeeetingTitle; }
        }

        public String EditScheduledMeeetingUrl
        {
            set
            {
                if (null == value)
                {
                    value = string.Empty;
                }

                mEditScheduledMeeetingUrl = value;
            }
            get { return mEditScheduledMeeetingUrl; }
        }

        public bool IsScheduledMeeetingControl
        {
            set { mIsScheduledMeeetingControl = value; }
            get { return mIsScheduledMeeetingControl; }
        }

        public VellaLix.Module.RestAPI.UserProfile UserProfile
        {
            set { mUserProfile = value; }
            get { return mUserProfile; }
        }

        /// <summary>
        /// Starts true; only onRestUserProfileChanged changes it.
        /// </summary>
        public bool UserInEnterprise
        {
            get { return mUserInEnterprise; }
        }

        /// <summary>
        /// Returns the list object itself. onUserDeviceListChanged_priv refills that same list, so
        /// anyone holding this reference sees the updates.
        /// </summary>
        public List<VellaLix.Module.RestAPI.UserDevice> UserDeviceList
        {
            get { return mUserDeviceList; }
        }

        public ViewModel.UICallSessionMode CallSessionMode
        {
            set { mCallSessionMode = value; }
            get { return mCallSessionMode; }
        }

        public string LiveAction
        {
            set { mLiveAction = value; }
            get { return mLiveAction; }
        }

        public string LoginPassword
        {
            set { mLoginPassword = value; }
            get { return mLoginPassword; }
        }

        public string DisplayName
        {
            set { mDisplayName = value; }
            get { return mDisplayName; }
        }

        public DBLoginUserInfo LoginUserInfo
        {
            set { mLoginUserInfo = value; }
            get { return mLoginUserInfo; }
        }

        public ScheduledEvent ScheduledEvent
        {
            set { mScheduledEvent = value; }
            get { return mScheduledEvent; }
        }

        public CloudMeetingRoom CloudMeetingRoom
        {
            set { mCloudMeetingRoom = value; }
            get { return mCloudMeetingRoom; }
        }

        public DBAppSettingsInfo AppSettingsInfo
        {
            set { mAppSettngsInfo = value; }
            get { return mAppSettngsInfo; }
        }

        public ViewModel.CommonDebugConfig CommonDebugConfig
        {
            set { mCommonDebugConfig = value; }
            get { return mCommonDebugConfig; }
        }

        public bool MandatoryUpgrade
        {
            get { return mandatoryUpgrade; }
        }

        /// <summary>
        /// Built on first read. init reads it first, so the login window is created before any
        /// other window and its dispatcher becomes the app dispatcher.
        /// </summary>
        public View.LoginWindow LoginWindow
        {
            get
            {
                if (null == mLoginWindow)
                {
                    mLoginWindow = new View.LoginWindow();
                }

                return mLoginWindow;
            }
        }

        /// <summary>
        /// Reading this property creates the main window if none exists. Code that must not create
        /// it tests mMainCtlWindow instead.
        /// </summary>
        public View.MainWindow MainControlWindow
        {
            get
            {
                if (null == mMainCtlWindow)
                {
                    mMainCtlWindow = new View.MainWindow();
                }

                return mMainCtlWindow;
            }
        }

        private View.MeetingManagerWindow MeetingManagerWindow
        {
            get
            {
                if (mMeetingManagerWindow == null)
                {
                    mMeetingManagerWindow = new MeetingManagerWindow();
                }

                return mMeetingManagerWindow;
            }
        }

        private View.CallSessionWindow CallSessionWindow
        {
            get
            {
                if (null == mCallSessionWindow)
                {
                    mCallSessionWindow = new View.CallSessionWindow();
                }

                return mCallSessionWindow;
            }
        }

        private View.CallStatisticWindow CallStatisticWindow
        {
            get
            {
                if (null == mCallStatisticWindow)
                {
                    mCallStatisticWindow = new View.CallStatisticWindow();
                }

                return mCallStatisticWindow;
            }
        }

        private View.ContentSendWindow CaptureContentWindow
        {
            get
            {
                if (null == mContentSendWindow)
                {
                    mContentSendWindow = new View.ContentSendWindow();
                }

                return mContentSendWindow;
            }
        }

        private View.ContentRecvWindow ContentRecvWindow
        {
            get
            {
                if (null == mContentRecvWindow)
                {
                    mContentRecvWindow = new View.ContentRecvWindow();
                }

                return mContentRecvWindow;
            }
        }

        public View.UpgradeWindow UpgradeWindow
        {
            get
            {
                if (null == mUpgradeWindow)
                {
                    mUpgradeWindow = new View.UpgradeWindow();
                }

                return mUpgradeWindow;
            }
        }

        public View.HostLiveWindow HostLiveWindow
        {
            get
            {
                if (mHostLiveWindow == null)
                {
                    mHostLiveWindow = new HostLiveWindow();
                }
                return mHostLiveWindow;
            }
        }

        public View.ShareCenterPlayWindow ShareCenterPlayWindow
        {
            get
            {
                if (mShareCenterPlayWindow == null)
                {
                    mShareCenterPlayWindow = new ShareCenterPlayWindow();
                }
                return mShareCenterPlayWindow;
            }
        }

        public View.SettingWindow SettingWindow
        {
            get
            {
                if (null == mSettingWindow)
                {
                    mSettingWindow = new View.SettingWindow();
                }

                return mSettingWindow;
            }
        }

        public View.SharingCameraSettingWindow SharingCameraSettingWindow
        {
            get
            {
                if (null == mSharingCameraSettingWindow)
                    mSharingCameraSettingWindow = new SharingCameraSettingWindow();

                return mSharingCameraSettingWindow;
            }
        }

        public View.MediaFileShareWindow ShareMediaWindow
        {
            get
            {
                if (null == mShareMediaWindow)
                    mShareMediaWindow = new MediaFileShareWindow();

                return mShareMediaWindow;
            }
        }

        public View.CameraShareWindow ShareCameraWindow
        {
            get
            {
                if (null == mCameraShareWindow)
                    mCameraShareWindow = new CameraShareWindow();

                return mCameraShareWindow;
            }
        }

        public View.ContentSendFailHintWindow ContentSendFailHintWindow
        {
            get
            {
                if (null == mContentSendFailHintWindow)
                    mContentSendFailHintWindow = new ContentSendFailHintWindow();

                return mContentSendFailHintWindow;
            }
        }

        public View.ScheduleMeetingWindow ScheduleMeetingWindow
        {
            get
            {
                if (null == mScheduleMeetingWindow)
                    mScheduleMeetingWindow = new ScheduleMeetingWindow();

                return mScheduleMeetingWindow;
            }
        }

        public View.WhiteboardWindow WhiteboardWindow
        {
            get
            {
                if (null == mWhiteboardWindow)
                    mWhiteboardWindow = new WhiteboardWindow();

                return mWhiteboardWindow;
            }
        }

        /// <summary>
        /// The window is built with false; OpenRegisterWindow later switches its mode through
        /// SetForgotStatus.
        /// </summary>
        public View.RegisterWindow RegisterWindow
        {
            get
            {
                if (null == mRegisterWindow)
                    mRegisterWindow = new RegisterWindow(false);

                return mRegisterWindow;
            }
        }

        /// <summary>
        /// Passes the stored LoginUserInfo (see onDBGetLoginUserResult) to the view model's
        /// InitLogin before showing the window, so a reopened login window starts from that user.
        /// </summary>
        public void OpenLoginWindow()
        {
            LoginViewModel vm = (LoginViewModel)LoginWindow.DataContext;
            vm.InitLogin(LoginUserInfo);
            LoginWindow.Show();
        }

        /// <summary>
        /// Refuses in anonymous mode, so anonymous sessions never see the main window. Logout and
        /// onCallErrorClean depend on this when they choose their anonymous branches.
        /// </summary>
        public void OpenMainControlWindow()
        {
            if (mAnonymousLogin)
            {
                log.Info("anonymous login can not show main window");
                return;
            }
            MainControlWindow.Show();
        }

        public void OpenMeetingManagerWindow()
        {
            MeetingManagerWindow.Show();
        }

        public void OpenCallSessionWindow()
        {
            CallSessionWindow.Show();
        }

        /// <summary>
        /// The owner is the call session field as it stands; if no call window is open, the owner
        /// is set to null.
        /// </summary>
        public void OpenCallStatisticWindow()
        {
            CallStatisticWindow.Owner = mCallSessionWindow;
            CallStatisticWindow.Show();
        }

        public void OpenContentSendWindow()
        {
            CaptureContentWindow.Show();
        }

        public void OpenContentRecvWindow(bool isHideToolBar = false)
        {
            ContentRecvWindow.Show(isHideToolBar);
        }

        /// <summary>
        /// Init goes through the property, which creates the window if needed, so the field is not
        /// null below. The owner is the main window when it reports itself shown, otherwise the
        /// login window if one exists. If neither applies, the window has no owner.
        /// </summary>
        public void OpenUpgradeWindow()
        {
            UpgradeWindow.Init();

            if ((mMainCtlWindow != null) && mMainCtlWindow.mIsShow)
            {
                mUpgradeWindow.Owner = mMainCtlWindow;
            }
            else if (mLoginWindow != null)
            {
                mUpgradeWindow.Owner = mLoginWindow;
            }
            mUpgradeWindow.Show();
        }

        /// <summary>
        /// Hides the main window rather than closing it, so the same main window instance is still
        /// there afterwards.
        /// </summary>
        public void OpenHostLiveWindow()
        {
            HostLiveWindow.Show();
            MainControlWindow.Hide();  
        }

        public void OpenShareCenterPlayWindow()
        {
            ShareCenterPlayWindow.Show();
        }

        /// <summary>
        /// Creates a new guide window on each call. The main window is dimmed to 0.9 opacity and
        /// disabled before the modal ShowDialog. This method does not restore it after the dialog
        /// returns; that takes a later call to SetMainWindowShadow(1.0).
        /// </summary>
        public void OpenEnterpriseGuideWindow()
        {
            View.EnterpriseGuideWindow novGui = new View.EnterpriseGuideWindow();
            SetMainWindowShadow(0.9);
            novGui.Owner = mMainCtlWindow;
            novGui.ShowDialog();
        }

        /// <summary>
        /// The settings window is owned by the call session window when one is open, and has no
        /// owner otherwise.
        /// </summary>
        public void OpenSettingWindow()
        {
            SettingWindow.Owner = mCallSessionWindow;
            SettingWindow.Show();
        }

        /// <summary>
        /// Modal, so this call returns only after the camera-sharing settings dialog closes.
        /// </summary>
        public void OpenSharingCameraSettingWindow()
        {
            SharingCameraSettingWindow.ShowDialog();
        }

        public void OpenShareMediaWindow()
        {
            ShareMediaWindow.Show();
        }

        public void OpenShareCameraWindow()
        {
            ShareCameraWindow.Show();
        }

        public void OpenContentSendFailHintWindow()
        {
            ContentSendFailHintWindow.Show();
        }

        /// <summary>
        /// Dims the main window, then runs Init before Show. CloseScheduleMeetingWindow restores
        /// full opacity.
        /// </summary>
        public void OpenScheduleMeetingWindow()
        {
            SetMainWindowShadow(0.9);
            ScheduleMeetingWindow.Owner = mMainCtlWindow;
            ScheduleMeetingWindow.Init();
            ScheduleMeetingWindow.Show();
        }

        /// <summary>
        /// Modal dialog with no owner set. The main window, if open, is dimmed first and stays
        /// dimmed after the dialog returns.
        /// </summary>
        public void OpenTimeErrorWindow()
        {
            View.LocalTimeErrorWindow timeErrorGui = new View.LocalTimeErrorWindow();
            SetMainWindowShadow(0.9);
            timeErrorGui.ShowDialog();
        }

        /// <summary>
        /// Non-modal, unlike the guide and reminder dialogs. This method returns at once, leaving
        /// the main window dimmed at 0.7 and disabled.
        /// </summary>
        public void OpenPasswordModifyWindow()
        {
            View.ChangePasswordWindow passwordModifyGui = new View.ChangePasswordWindow();
            passwordModifyGui.Owner = mMainCtlWindow;
            SetMainWindowShadow(0.7);
            passwordModifyGui.Show();
        }

        public void OpenScheduledMeetingReminderWindow()
        {
            View.ScheduledMeetingReminderWindow schedWindow = new View.ScheduledMeetingReminderWindow();
            SetMainWindowShadow(0.9);
            schedWindow.Owner = mMainCtlWindow;
            schedWindow.ShowDialog();
        }

        /// <summary>
        /// Modal debug dialog, created fresh each time with no owner and no dimming.
        /// </summary>
        public void OpenAecDebugWindow()
        {
            View.AecDebugWindow aecDebugWindow = new View.AecDebugWindow();

            aecDebugWindow.ShowDialog();
        }

        /// <summary>
        /// First disables the sharing control of whichever call window matches CallType, then
        /// resizes and shows the whiteboard. An InvalidOperationException from any of these steps
        /// is logged and not rethrown.
        /// </summary>
        public void OpenWhiteboardWindow(int width, int height)
        {
            try
            {
                getIntance().ParentWindowBtnDisable();
                WhiteboardWindow.Reset(width, height);

                WhiteboardWindow.Show();
            }
            catch (InvalidOperationException ex)
            {
                log.Error(ex.Message, ex);
            }
        }

        /// <summary>
        /// The property creates the window first, so the field is set before Owner and ShowDialog
        /// use it. The modal dialog is owned by the login window.
        /// </summary>
        public void OpenRegisterWindow(bool isForgot)
        {
            RegisterWindow.SetForgotStatus(isForgot);
            mRegisterWindow.Owner = mLoginWindow;
            mRegisterWindow.ShowDialog();
        }

        /// <summary>
        /// Closing and then nulling the field makes the next MainControlWindow read build a new
        /// window. The Close methods below follow the same pattern and do nothing when their window
        /// is not open.
        /// </summary>
        public void CloseMainControlWindow()
        {
            if (mMainCtlWindow != null)
            {
                mMainCtlWindow.Close();
                mMainCtlWindow = null;
            }
        }

        /// <summary>
        /// Shuts down the meeting manager's web content before closing the window.
        /// </summary>
        public void CloseMeetingManagerWindow()
        {
            if (mMeetingManagerWindow != null)
            {
                mMeetingManagerWindow.CloseMeettingMgrWeb();
                mMeetingManagerWindow.Close();
                mMeetingManagerWindow = null;
            }
        }

        public void CloseShareCenterPlayWindow()
        {
            if (mShareCenterPlayWindow != null)
            {
                mShareCenterPlayWindow.Close();
                mShareCenterPlayWindow = null;
            }
        }

        /// <summary>
        /// Shuts down the host-live web content before closing, as CloseMeetingManagerWindow does.
        /// </summary>
        public void CloseHostLiveWindow()
        {
            if (mHostLiveWindow != null)
            {
                mHostLiveWindow.CloseHostLiveWeb();
                mHostLiveWindow.Close();
                mHostLiveWindow = null;
            }
        }

        /// <summary>
        /// Clears the call layout before closing.
        /// </summary>
        public void CloseCallSessionWindow()
        {
            if (mCallSessionWindow != null)
            {
                mCallSessionWindow.InitClearLayout();
                mCallSessionWindow.Close();
                mCallSessionWindow = null;
            }
        }

        public void CloseCallStatisticWindow()
        {
            if (mCallStatisticWindow != null)
            {
                mCallStatisticWindow.Close();
                mCallStatisticWindow = null;
            }
        }

        public void CloseContentSendWindow()
        {
            if (mContentSendWindow != null)
            {
                mContentSendWindow.Close();
                mContentSendWindow = null;
            }
        }

        public void CloseContentRecvWindow()
        {
            if (mContentRecvWindow != null)
            {
                mContentRecvWindow.Close();
                mContentRecvWindow = null;
            }
        }

        public void CloseUpgradeWindow()
        {
            if (mUpgradeWindow != null)
            {
                mUpgradeWindow.Close();
                mUpgradeWindow = null;
            }
        }

        public void CloseSettingWindow()
        {
            if (mSettingWindow != null)
            {
                mSettingWindow.Close();
                mSettingWindow = null;
            }
        }

        public void CloseSharingCameraSettingWindow()
        {
            if (mSharingCameraSettingWindow != null)
            {
                mSharingCameraSettingWindow.Close();
                mSharingCameraSettingWindow = null;
            }
        }

        public void CloseShareMediaWindow()
        {
            if (mShareMediaWindow != null)
            {
                mShareMediaWindow.Close();
                mShareMediaWindow = null;
            }
        }

        public void CloseShareCameraWindow()
        {
            if (mCameraShareWindow != null)
            {
                mCameraShareWindow.Close();
                mCameraShareWindow = null;
            }
        }

        public void CloseContentSendFailHintWindow()
        {
            if (mContentSendFailHintWindow != null)
            {
                mContentSendFailHintWindow.Close();
                mContentSendFailHintWindow = null;
            }
        }

        /// <summary>
        /// Restores the main window's opacity and enables it before closing, which undoes the
        /// dimming from OpenScheduleMeetingWindow.
        /// </summary>
        public void CloseScheduleMeetingWindow()
        {
            if (mScheduleMeetingWindow != null)
            {
                SetMainWindowShadow(1.0);
                mScheduleMeetingWindow.Close();
                mScheduleMeetingWindow = null;
            }
        }

        public void CloseWhiteboardWindow()
        {
            if (mWhiteboardWindow != null)
            {
                mWhiteboardWindow.Close();
                mWhiteboardWindow = null;
            }
        }

        public void CloseRegisterWindow()
        {
            if (mRegisterWindow != null)
            {
                mRegisterWindow.Close();
                mRegisterWindow = null;
            }
        }

        public String LatestVersionUrl
        {
            get { return latestVersionUrl; }
        }

        public String LatestVersionName
        {
            get { return latestVersionName; }
        }

        /// <summary>
        /// Content-only calls run in the content receive window and other calls in the call session
        /// window. Only the window for the current CallType is touched, and a missing window is
        /// skipped.
        /// </summary>
        public void ParentWindowBtnDisable()
        {
            if (ViewModel.UIDialType.ContentOnly == CallType)
            {
                if (null != mContentRecvWindow)
                {
                    mContentRecvWindow.DisableSharingBtn();
                }
            }
            else
            {
                if (null != mCallSessionWindow)
                {
                    mCallSessionWindow.DisableSharingStatus();
                }
            }
        }

        /// <summary>
        /// Counterpart of ParentWindowBtnDisable: returns the matching window to its normal state
        /// and re-enables sharing.
        /// </summary>
        public void ParentWindowResume()
        {
            if (ViewModel.UIDialType.ContentOnly == CallType)
            {
                if (null != mContentRecvWindow)
                {
                    mContentRecvWindow.NormalWindow();
                    mContentRecvWindow.EnableSharingBtn();
                }
            }
            else
            {
                if (null != mCallSessionWindow)
                {
                    mCallSessionWindow.NormalWindow();
                    mCallSessionWindow.EnableSharingStatus();
                }
            }
        }

        public void SetCallWindowEnableStatus(bool isEnable)
        {
            if (null != mCallSessionWindow)
            {
                mCallSessionWindow.SetWindowEnableStatus(isEnable);
            }
        }

        public void SetCallWindowLayoutMode()
        {
            if (null != mCallSessionWindow)
            {
                mCallSessionWindow.LayoutModeChanged();
            }
        }

        /// <summary>
        /// Uses BeginInvoke, so it can be called from any thread and runs after the current UI
        /// work. The null test happens when the work runs, because the main window may have closed
        /// in the meantime.
        /// </summary>
        public void ReleaseLocalCamera()
        {
             mAppDispatcher.BeginInvoke((Action)(() =>
            {
                if (null != mMainCtlWindow)
                {
                    mMainCtlWindow.ReleaseLocalCamera();
                }
            }
            ));
        }

        /// <summary>
        /// Posted like ReleaseLocalCamera; the main window is checked when the work runs, not when
        /// it is queued.
        /// </summary>
        public void CleanFolersWeb()
        {
             mAppDispatcher.BeginInvoke((Action)(() =>
            {
                if (null != mMainCtlWindow)
                {
                    mMainCtlWindow.CleanFolersWeb();
                }
            }
            ));
        }

        /// <summary>
        /// Any value other than exactly 1 dims and disables the main window; this class uses 0.9
        /// and 0.7. A value of 1 re-enables the window, puts it back to Normal state and shows it.
        /// Nothing happens when no main window exists.
        /// </summary>
        public void SetMainWindowShadow(double value)
        {
            if (null != mMainCtlWindow)
            {
                mMainCtlWindow.Opacity = value;

                if (value != 1)
                {
                    mMainCtlWindow.IsEnabled = false;
                }
                else
                {
                    mMainCtlWindow.IsEnabled = true;
                    mMainCtlWindow.WindowState = WindowState.Normal;
                    mMainCtlWindow.Show();
                }
            }
        }

        /// <summary>
        /// Asks the call session window for its camera status; returns false when no call window is
        /// open.
        /// </summary>
        public bool CameraMuteStatus()
        {
            if (null != mCallSessionWindow)
            {
                return mCallSessionWindow.GetCameraStatus();
            }

            return false;
        }

        /// <summary>
        /// Same dim-and-disable rule as SetMainWindowShadow, but the window's state is not changed
        /// and it is not shown.
        /// </summary>
        public void SetLoginWindowShadow(double value)
        {
            if (null != mLoginWindow)
            {
                mLoginWindow.Opacity = value;

                if (value != 1)
                {
                    mLoginWindow.IsEnabled = false;
                }
                else
                {
                    mLoginWindow.IsEnabled = true;
                }
            }
        }

        /// <summary>
        /// Reads the stored proxy JSON and applies it before init makes any REST request. An empty
        /// string means no proxy. The web proxy is set only for type 1 with a non-empty host and a
        /// positive port, and the media proxy only for udpType 1 with the same checks on udpHost
        /// and udpPort; for example, type 1 with a host and port 0 sets no web proxy. If
        /// deserializing yields null, ProxyInfo becomes null.
        /// </summary>
        private void CheckProxyConfig()
        {
            String proxyinfo = VellaLix.Service.NemoServiceFactory.getNemoService().dbGetProxyInfo();
            if (proxyinfo != String.Empty)
            {
                ProxyInfo = (DBProxyInfo)JsonUtil.toObject(proxyinfo, typeof(DBProxyInfo));
                if (null != ProxyInfo)
                {
                    if (ProxyInfo.type == 1 && ProxyInfo.host != null && ProxyInfo.host.Length > 0 && ProxyInfo.port > 0)
                    {
                        VellaLix.Service.NemoServiceFactory.getNemoService().setWebProxy(ProxyInfo.host, ProxyInfo.port);
                    }

                    if (ProxyInfo.udpType == 1 && ProxyInfo.udpHost != null && ProxyInfo.udpHost.Length > 0 && ProxyInfo.udpPort > 0)
                    {
                        VellaLix.Service.NemoServiceFactory.getNemoService().setMediaProxy(ProxyInfo.udpHost, ProxyInfo.udpPort);
                    }
                }                
            }
        }

        /// <summary>
        /// Uses the built-in default when the stored address is null, empty or equal to the
        /// default, and writes the default back to the database in those cases. Any other stored
        /// address is used unchanged.
        /// </summary>
        private void CheckServerAddress()
        {
            String curServer = VellaLix.Service.NemoServiceFactory.getNemoService().dbGetServerAddress();
            String defaultServer = VellaLix.Module.RestAPI.GlobalDefs.ServerHost;
            
            if (defaultServer.Equals(curServer) || curServer == null || curServer == string.Empty)
            {
                curServer = defaultServer;
                VellaLix.Service.NemoServiceFactory.getNemoService().dbUpdateServerAddress(curServer);
            }

            VellaLix.Service.NemoServiceFactory.getNemoService().setServerAddress(curServer);
        }
        /// <summary>
        /// Sends CustomerizedKey to the service; the key is an empty string when the executable
        /// name matches none of the known names.
        /// </summary>
        private void CheckCustomerKey()
        {
            VellaLix.Service.NemoServiceFactory.getNemoService().setCustomerKey(CustomerizedKey);
        }

        /// <summary>
        /// Picks the key from the executing assembly's manifest module name, which is the built
        /// file's name. Three names are recognized. Renaming the executable therefore changes the
        /// key, and any other name yields an empty string.
        /// </summary>
        public String CustomerizedKey
        {
            get
            {
                Assembly mainAssembly = Assembly.GetExecutingAssembly();
                string currentClientModuleName = mainAssembly.ManifestModule.Name;

                // YXS designed to use a specified client, not a unified client
                if (RENREDEX.Equals(currentClientModuleName))
                {
                    return RENREDEXCustomizedName;
                }

                // customer lorlelia
                if (LORLELIA.Equals(currentClientModuleName))
                {
                    return LorleliaCustomizedName;
                }

                // customer ValsaZa
                if (ValsaZa.Equals(currentClientModuleName))
                {
                    return ValsaZaCustomizedName;
                }


                return "";
            }
        }

        /// <summary>
        /// Must run once, on the UI thread, before any callback arrives: it builds the login window
        /// and takes its dispatcher. Proxy, server and customer key are applied before the REST
        /// calls. The custom-config request starts a chain: its reply opens the login window and
        /// asks for the latest version, and that result reaches updateVersionInfo, which triggers
        /// auto-login. The login-user-list request answers through onDBGetLoginUserListResult.
        /// </summary>
        public void init()
        {
            // Creating the login window here requires the calling thread to be a WPF UI (STA)
            // thread.
            mAppDispatcher = LoginWindow.Dispatcher;

            mNNT = new WinNetTool(this);

            ConfigHandle.DeleteAecDebugConfigFile();

            ConfigHandle.CheckCommonDebugConfigFile();

            CheckProxyConfig();
            CheckServerAddress();
            CheckCustomerKey();

            // get custom config
            VellaLix.Service.NemoServiceFactory.getNemoService().restGetCustomConfig();

            //获取签名时间
            VellaLix.Service.NemoServiceFactory.getNemoService().restCheckWssTime();

            VellaLix.Service.NemoServiceFactory.getNemoService().dbGetLoginUserList();

            LoginWindow.InitLoginWindow();
        }

        /// <summary>
        /// Moves from the main window to the call UI for a password-protected meeting. The meeting
        /// manager closes, the main window hides, and the window for CallType opens and receives
        /// the target and URL. For any other CallType the main window is hidden and nothing opens.
        /// </summary>
        public void onValidatePassword(ViewModel.DeviceInfo target, String callUrl)
        {
            CloseMeetingManagerWindow();
            if (null != mMainCtlWindow)
            {
                mMainCtlWindow.Hide();
            }
            if (CallType == ViewModel.UIDialType.AudioVideo)
            {
                OpenCallSessionWindow();
                ((ViewModel.CallSessionViewModel)mCallSessionWindow.DataContext).onValidatPassword(target, callUrl);
            }
            else if (CallType == ViewModel.UIDialType.ContentOnly)
            {
                OpenContentRecvWindow();
                ((ViewModel.ContentRecvViewModel)mContentRecvWindow.DataContext).onValidatPassword(target, callUrl);
            }
        }

        /// <summary>
        /// Stores the raw text, then works on the UI thread. With no main window, the login window
        /// handles it. With no call window open, a non-empty code marks an anonymous audio-video,
        /// call-only call and requests its URL info, whose reply goes to
        /// onAnonymousCallUrlInfo_priv. During a call, or when the code is empty, only
        /// mAnonFulllStr changes.
        /// </summary>
        public void AnonymousCallNotify(String anonStr)
        {
            log.Info("AnonymousCallNotify anonStr: " + anonStr);
            mAppDispatcher.BeginInvoke((Action)(() =>
            {
                mAnonFulllStr = anonStr;
                if (null == mMainCtlWindow)
                {
                    mLoginWindow.AnonymousCallNotify();
                    return;
                }

                if (null == mCallSessionWindow && null == mContentRecvWindow) // user not in call
                {
                    // Takes whatever AnalysisCommon returns for the code= field; an empty result
                    // means no call is attempted.
                    String code = StringHandle.AnalysisCommon(anonStr, "code=");
                    if (code != String.Empty)
                    {
                        mAnonCodeStr = code;
                        mAnonymousCall = true;
                        CallType = ViewModel.UIDialType.AudioVideo;
                        IsScheduledMeeetingControl = false;
                        CallSessionMode = UICallSessionMode.CallOnly;
                        VellaLix.Service.NemoServiceFactory.getNemoService().restGetCallUrlInfo(code);
                    }
                }
            }
            ));
        }

        public void SetMeetingRoomNumber(string vcNumber)
        {
            MeetingRoomNumber = vcNumber;
        }

        /// <summary>
        /// Shows the window first, creating it if needed, so the browser call goes to that same
        /// instance.
        /// </summary>
        public void OpenMeetingMgrWindow(bool isLiveControl)
        {
            OpenMeetingManagerWindow();
            MeetingManagerWindow.OpenMeetingMgrWebBrowser(isLiveControl);
        }

        /// <summary>
        /// Closes every call window on the UI thread. An anonymous session then logs out over REST
        /// and returns to the login window; a signed-in user returns to the main window.
        /// </summary>
        public void onCallErrorClean()
        {
            log.Info("---===---: call error clean, mAnonymousLogin: " + mAnonymousLogin);
            mAppDispatcher.BeginInvoke((Action)(() =>
            {
                CloseCallSessionWindow();
                CloseMeetingManagerWindow();

                CloseContentRecvWindow();
                CloseContentSendWindow();

                //INIT TO SHOW LOGIN UI
                if (mAnonymousLogin)
                {
                    VellaLix.Service.NemoServiceFactory.getNemoService().restAnonymousLogout();
                    OpenLoginWindow();
                }
                else
                {
                    OpenMainControlWindow();
                }
            }
           ));
        }

        /// <summary>
        /// Stops the screen-list timer so it no longer posts updates, then logs out. Anonymous
        /// sessions only log out over REST, since OpenMainControlWindow never opened a main window
        /// for them. Signed-in users also clear DataManager and close the main and meeting manager
        /// windows. Either way the login window is shown again.
        /// </summary>
        public void Logout()
        {
            log.Info("---===---: logout, mAnonymousLogin: " + mAnonymousLogin);

            if (updateScreenTimer != null)
            {
                updateScreenTimer.Stop();
                updateScreenTimer = null;
            }

            if (mAnonymousLogin)
            {
                VellaLix.Service.NemoServiceFactory.getNemoService().restAnonymousLogout();
            }
            else
            {
                DataManager.GetInstance().logout();
                CloseMainControlWindow();
                CloseMeetingManagerWindow();
            }

            OpenLoginWindow();
        }

        private bool checkNewVersionExists(String newVersionName)
        {
            String localVersion = VersionUtil.getSoftwareVersion();
            log.Info("checkNewVersionExists local version:" + localVersion + ",new version: " + newVersionName);

            Match matchLocal = verionReg.Match(localVersion);
            if (!matchLocal.Success)
            {
                log.Warn("can not determine local version with " + localVersion);
                return false;
            }

            Match matchLatest = verionReg.Match(newVersionName);
            if (!matchLatest.Success)
            {
                log.Warn("can not determine latest version with " + newVersionName);
                return false;
            }

            try
            {
                // A successful match has five groups (the whole match plus four captures), so i
                // runs from 1 to 4.
                for (int i = 1; i < matchLocal.Groups.Count; i++)
                {
                    long ints = long.Parse(matchLocal.Groups[i].Value);
                    long intl = long.Parse(matchLatest.Groups[i].Value);
                    if (ints < intl)
                    {
                        return true;
                    }
                    if (ints > intl)
                    {
                        return false;
                    }
                }
            }
            catch (Exception ex)
            {
                log.Warn("fail to parse version " + ex.Message);
            }

            //when here then two are equal
            return false;
        }

        /// <summary>
        /// Creates a new popup on every call and hands all settings to SetParameter. The defaults
        /// are width 250, timeout 6000, font size 14 and opacity 0.8.
        /// </summary>
        public void popupNotify(string content, Window parentWin, int winWidth = 250, int timeout = 6000, View.PopupNotify.OnTimeOutCallBack cb = null, int fontSize = 14, double opacity = 0.8)
        {
            View.PopupNotify pn = new View.PopupNotify();
            pn.SetParameter(content, parentWin, winWidth, timeout, cb, fontSize, opacity);
        }

        /// <summary>
        /// Parses the service's screen list, which is expected as ';'-separated entries of
        /// name,x,y,width,height. Entries without exactly five comma-separated fields, such as an
        /// empty trailing entry, are skipped. A repeated name keeps the last rectangle, and a
        /// non-numeric field makes int.Parse throw out of this method. For example,
        /// "A,0,0,1920,1080;B,1920,0,1280,1024" gives two entries.
        /// </summary>
        private Dictionary<String, Rectangle> getAllScreenRect()
        {
            Dictionary<String, Rectangle> allScreenRect = new Dictionary<String, Rectangle>();
            String infoStr = NemoServiceFactory.getNemoService().getAllScreenInfo();
            String[] infos = infoStr.Split(';');
            foreach (String info in infos)
            {
                String[] rects = info.Split(',');
                if (rects.Length == 5)
                {
                    int rectX = int.Parse(rects[1]);
                    int rectY = int.Parse(rects[2]);
                    int rectW = int.Parse(rects[3]);
                    int rectH = int.Parse(rects[4]);

                    Rectangle rc = new Rectangle(rectX, rectY, rectW, rectH);
                    allScreenRect[rects[0]] = rc;
                }
            }
            return allScreenRect;
        }

        /// <summary>
        /// Runs on the UI thread on each timer tick. The screen under the visible call session
        /// window, or else the visible content receive window, gets the mWorkingScreen label. Every
        /// other screen gets the shareContent text plus a counter starting at 1, in list order. For
        /// example, three screens with the call on the second give "shareContent 1", the working
        /// label, then "shareContent 2".
        /// </summary>
        private void updateScreenList()
        {
            // The old map is kept so that a change to the shared screen's rectangle can be
            // detected below.
            Dictionary<String, Rectangle> preScreenRect = mAllScreenRect;
            mAllScreenRect = new Dictionary<String, Rectangle>();

            System.Windows.Forms.Screen mainScreen = null;
            System.Windows.Forms.Screen[] allScreens = System.Windows.Forms.Screen.AllScreens; // get all screens

            // If neither call window is visible, mainScreen stays null and every screen gets a
            // numbered label.
            if ((null != mCallSessionWindow) && (mCallSessionWindow.IsVisible))
            {
                WindowInteropHelper wndHelp = new WindowInteropHelper(mCallSessionWindow);
                var hwnd = wndHelp.Handle;
                mainScreen = System.Windows.Forms.Screen.FromHandle(hwnd);
            }
            else if ((null != mContentRecvWindow) && (mContentRecvWindow.IsVisible))
            {
                WindowInteropHelper wndHelp = new WindowInteropHelper(mContentRecvWindow);
                var hwnd = wndHelp.Handle;
                mainScreen = System.Windows.Forms.Screen.FromHandle(hwnd);
            }

            int screenIndex = 1;
            foreach (KeyValuePair<String, Rectangle> kv in getAllScreenRect())
            {
                Rectangle rect = kv.Value;
                // Screens are matched by device name here, but labels depend on list order and on
                // where the call window sits. The same label can therefore point to a different
                // screen on a later tick.
                if ((mainScreen != null) && kv.Key.Equals(mainScreen.DeviceName))
                {
                    mAllScreenRect[mWorkingScreen] = rect;
                }
                else
                {
                    String showScreenName = ((String)Application.Current.FindResource("shareContent")) + " " + screenIndex;
                    mAllScreenRect[showScreenName] = rect;
                    ++screenIndex;
                }
            }

            // Both view models get the same map instance, and a closed window is skipped.
            if (null != mCallSessionWindow)
            {
                ((CallSessionViewModel)mCallSessionWindow.DataContext).onUpdateScreenList(mAllScreenRect);
            }

            if (null != mContentRecvWindow)
            {
                ((ContentRecvViewModel)mContentRecvWindow.DataContext).onUpdateScreenList(mAllScreenRect);
            }

            // The capture area is updated only when the shared label is in both the old and new
            // maps with a different rectangle. A screen that was just added or removed skips the
            // update. Rectangle inequality compares both position and size.
            if (mAllScreenRect.ContainsKey(mSharingScreen))  // share screen     
            {
                if (preScreenRect.ContainsKey(mSharingScreen))
                {
                    if (mAllScreenRect[mSharingScreen] != preScreenRect[mSharingScreen])
                    {
                        VellaLix.Service.NemoServiceFactory.getNemoService().setSeleteScreenRect(mAllScreenRect[mSharingScreen]);
                    }
                }
            }
        }

        /// <summary>
        /// Timer callback on a thread-pool thread. The refresh is posted to the UI thread because
        /// it reads WPF window state.
        /// </summary>
        private void onUpdateScreenListTimerEv(object source, ElapsedEventArgs e)
        {
            mAppDispatcher.BeginInvoke((Action)(() =>
            {
                updateScreenList();
            }
            ));
        }

        /// <summary>
        /// Takes a display label from mAllScreenRect. updateScreenList then keeps the capture area
        /// in step with that label's rectangle.
        /// </summary>
        public void setContentSharingScreen(String sc)
        {
            mSharingScreen = sc;
        }

        /// <summary>
        /// Handles a latest-version reply when upgrades are enabled. A missing version opens the
        /// upgrade window only for a non-automatic check. A newer version stores its URL and name,
        /// marks a mandatory upgrade when this build is below minSupportVersion, and always opens
        /// the window. When no newer version exists, the window again opens only for a
        /// non-automatic check.
        /// </summary>
        public void updateVersionInfo(VellaLix.Module.RestAPI.VersionResponse version, VellaLix.Module.RestAPI.RestAPIResults err)
        {
            if (CommonDebugConfig.upgradeEnable)
            {
                if ((version == null) || (version.versionName == null))
                {
                    log.Error("updateVersionInfo version is null, error: " + err);
                    if (!mUpgradeCkeckAuto)
                    {
                        OpenUpgradeWindow();
                    }
                }
                else if (checkNewVersionExists(version.versionName))
                {
                    latestVersionUrl = version.appUrl;
                    latestVersionName = version.versionName;
                    log.Info("updateVersionInfo latest version url is " + latestVersionUrl + " version name is " + latestVersionName);
                    if (checkMiniSupportVersion(version.minSupportVersion))
                    {
                        mandatoryUpgrade = true;
                        log.Info("mandatory upgrade found. logout");
                        ((UpgradeViewModel)UpgradeWindow.DataContext).State = UpgradeState.E_MANDATORY_UPGRADE;
                    }
                    OpenUpgradeWindow();
                }
                else
                {
                    log.Error("updateVersionInfo checkNewVersionExists failure, Rest result: " + err);
                    if (!mUpgradeCkeckAuto)
                    {
                        OpenUpgradeWindow();
                    }
                }
            }

            // Runs even when upgrades are disabled or the check failed, so the first reply always
            // triggers auto-login. Clearing the flag below makes every later reply count as a
            // non-automatic check.
            if (mUpgradeCkeckAuto)
            {
                ((LoginViewModel)LoginWindow.DataContext).triggerAutoLogin();
            }
            mUpgradeCkeckAuto = false;
        }

        private bool checkMiniSupportVersion(int minSupportVersion)
        {
            String localVersion = VersionUtil.getSoftwareVersion();
            log.Info("checkNewVersionExists local " + localVersion + " minSupportVersion " + minSupportVersion);
            Match matchLocal = verionReg.Match(localVersion);
            if (!matchLocal.Success)
            {
                log.Warn("can not determine local version with " + localVersion);
                return false;
            }

            int upgradeVersion = 0;
            try
            {
                for (int i = 1; i < 4; i++)
                {
                    int ints = int.Parse(matchLocal.Groups[i].Value);
                    upgradeVersion = (upgradeVersion * 100) + ints;
                }
            }
            catch (Exception ex)
            {
                log.Warn("fail to parse version " + ex.Message);
            }

            if (upgradeVersion < minSupportVersion)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// On the UI thread, an open call window turns the exception into a synthetic CALL_EXIT,
        /// with the exception as its reason. That goes through onCallStateChanged, which posts
        /// again, so the clean-up runs on a later dispatcher pass. Without a call window, an
        /// anonymous session shows the login window with a failure; otherwise nothing happens.
        /// </summary>
        public void onCallException(CallExceptionInfoManaged info)
        {
            log.Info("onCallException, callIndex: " + info.callIndex + ", exception:" + info.exception);
            mAppDispatcher.BeginInvoke((Action)(() =>
            {
                if (null != mCallSessionWindow)
                {
                    CallStateChangedInfoManaged callState = new CallStateChangedInfoManaged();
                    callState.callIndex = info.callIndex;
                    callState.state = CallStateManaged.CALL_EXIT;
                    callState.reason = info.exception;
                    onCallStateChanged(callState);
                }
                else if (mAnonymousLogin)
                {
                    ((LoginViewModel)mLoginWindow.DataContext).AnonCallFailed(false);
                    mLoginWindow.Show();
                }
            }
           ));
        }

        /// <summary>
        /// The empty handlers in this class satisfy the callback interfaces and ignore their
        /// events.
        /// </summary>
        public void onIncommingCall(IncomingCallInfoManaged info)
        {
        }

        public void onConfCall(IncomingCallInfoManaged info)
        {
        }

        public void onConfereeStateChanged(ConfereeStateInfoManaged info)
        {
        }

        public void onVideoInputException(VideoExceptionInfoManaged info)
        {
            log.Info("onVideoInputException ");
            mAppDispatcher.BeginInvoke((Action)(() =>
            {
                onVideoInputException_priv(info);
            }
            ));
        }

        /// <summary>
        /// Acts only while the source reports an exception; the recovery report is ignored. A
        /// failing main video source restarts the main capture. A failing content source restarts
        /// the secondary capture only while the camera is the shared content type. Anything else is
        /// logged.
        /// </summary>
        public void onVideoInputException_priv(VideoExceptionInfoManaged info)
        {
            if (info.inException == true)
            {
                if (info.dataSource == DataSourceManaged.DATA_SOURCE_VIDEO)
                {
                    VellaLix.Service.NemoServiceFactory.getNemoService().StopCamera(VideoCaptureOrdinalManaged.CAP_ORDINAL_MAIN);
                    VellaLix.Service.NemoServiceFactory.getNemoService().StartCamera(VideoCaptureOrdinalManaged.CAP_ORDINAL_MAIN);
                }
                else if (info.dataSource == DataSourceManaged.DATA_SOURCE_CONTENT && UIDualStreamSharingType == ViewModel.UIDualStreamSharingType.Camera)
                {
                    VellaLix.Service.NemoServiceFactory.getNemoService().StopCamera(VideoCaptureOrdinalManaged.CAP_ORDINAL_VICE);
                    VellaLix.Service.NemoServiceFactory.getNemoService().StartCamera(VideoCaptureOrdinalManaged.CAP_ORDINAL_VICE);
                }
                else
                {
                    log.Warn("dataSource is invaild, dataSource:" + info.dataSource);
                }  
            }
        }

        /// <summary>
        /// Forwarded only while a call session window exists; without one, the event is dropped
        /// after logging. The IM, recording-notification, call-event, roster, caption and hand-down
        /// handlers below follow the same rule.
        /// </summary>
        public void onRecordingStateChanged(RecordStateChangedManaged info)
        {
            log.Info("onRecordingStateChanged ");
            mAppDispatcher.BeginInvoke((Action)(() =>
            {
                if (null != mCallSessionWindow)
                {
                    mCallSessionWindow.onRecordingStateChanged(info);
                }
            }
           ));

        }

        public void onIMNotification(IMNotificationManaged info)
        {
            log.Info("onIMNotification ");
            mAppDispatcher.BeginInvoke((Action)(() =>
            {
                if (null != mCallSessionWindow)
                {
                    mCallSessionWindow.onIMNotification(info);
                }
            }
           ));
        }

        public void onRecordingStateNotification(RecordStateNotifyManaged info)
        {
            log.Info("onRecordingStateNotification ");
            mAppDispatcher.BeginInvoke((Action)(() =>
            {
                if (null != mCallSessionWindow)
                {
                    mCallSessionWindow.onRecordingStateNotification(info);
                }
            }
            ));
        }

        public void onCallEventReport(CallEventReportInfoManaged info)
        {
            log.Info("onCallEventReport callEventType:" + info.callEventType + ",callIndex: " + info.callIndex + ",eventContent: " + info.eventContent);
            mAppDispatcher.BeginInvoke((Action)(() =>
            {
                if (null != mCallSessionWindow)
                {
                    mCallSessionWindow.onCallEventReport(info);
                }
            }
            ));
        }

        public void onCallReplace(CallReplaceInfoManaged info)
        {
        }

        /// <summary>
        /// Sent to both the call session window and the content receive window when both exist.
        /// </summary>
        public void onConfMgmtStateChanged(ConfMgmtInfoManaged info)
        {
            log.Info("onConfMgmtStateChanged ");
            mAppDispatcher.BeginInvoke((Action)(() =>
            {
                if (null != mCallSessionWindow)
                {
                    mCallSessionWindow.onConfMgmtStateChanged(info);
                }

                if (null != mContentRecvWindow)
                {
                    mContentRecvWindow.onConfMgmtStateChanged(info);
                }
            }
           ));
        }

        /// <summary>
        /// Only logged; no window is told.
        /// </summary>
        public void onAudioVolumeChanged(MediaDevTypeManaged type, int volume, bool bMute)
        {
            log.Info("onAudioVolumeChanged type: " + type + ", volume: " + volume + ", mute: " + bMute);
        }

        /// <summary>
        /// Reads the event fields before posting. It then forwards non-error device events to
        /// whichever of the main and settings windows are open; MediaDev_Error events are only
        /// logged.
        /// </summary>
        public void onMediaDeviceChanged(MediaDevEventParamManaged evtParam)
        {
            MediaDevTypeManaged type = evtParam.devType;
            MediaDevEventManaged evt = evtParam.devEvent;
            log.Info("onMediaDeviceChanged type: " + type + ", evt: " + evt);
            mAppDispatcher.BeginInvoke((Action)(() =>
            {
                if (evtParam.devEvent != MediaDevEventManaged.MediaDev_Error)
                {
                    if (null != mMainCtlWindow)
                    {
                        mMainCtlWindow.onMediaDeviceChanged(type, evt);
                    }

                    if (null != mSettingWindow)
                    {
                        mSettingWindow.onMediaDeviceChanged(type, evt);
                    }
                }
            }
            ));
        }

        public void onCameraCardHasContent(bool hasContent)
        {
        }

        public void onRestSDKUserResponse(SDKUserResponse resp, RestAPIResults err)
        {
        }

        public void onRestSDKConferenceResponse(SDKConferenceResponse resp, RestAPIResults err)
        {
        }

        public void onLayoutChanged(LayoutChangedInfoManaged info)
        {
            log.Info("onLayoutChanged ");
            mAppDispatcher.BeginInvoke((Action)(() =>
            {
                onLayoutChanged_priv(info);
            }
           ));
        }

        /// <summary>
        /// With a call session window open, the layout is saved in mStreamInfo and shown, with a
        /// content tile placed in front while content is being received. For a content-only window,
        /// the first entry flagged isContent is picked; if none is flagged, a default-constructed
        /// entry is passed. With no call window the layout is dropped and mStreamInfo is not
        /// updated.
        /// </summary>
        private void onLayoutChanged_priv(LayoutChangedInfoManaged info)
        {
            if (null != mCallSessionWindow)
            {
                mStreamInfo = info;
                if (IsRecvImageContent)
                {
                    InsertContentElemt(info);
                }
                else
                {
                    mCallSessionWindow.onVideoLayoutChanged(info);
                }
            }
            else if (null != mContentRecvWindow)
            {
                SDKLayoutInfoManaged layer = new SDKLayoutInfoManaged();
                for (int i = 0; i < info.layoutInfos.Length; i++)
                {
                    if (info.layoutInfos[i].isContent)
                    {
                        layer = info.layoutInfos[i];
                        break;
                    }
                }
                mContentRecvWindow.SetContentVideoResource(layer);
            }
        }

        /// <summary>
        /// Builds a copy with a content tile at index 0, marked as showing and with an empty data
        /// source id; for example, [A, B] becomes [content, A, B]. Only layoutInfos is copied, so
        /// the other fields of the new info keep their defaults, and the original array is not
        /// changed. A null info, meaning no layout has been seen yet, does nothing.
        /// </summary>
        private void InsertContentElemt(LayoutChangedInfoManaged info)
        {
            if (null != info)
            {
                LayoutChangedInfoManaged infoNew = new LayoutChangedInfoManaged();
                List<SDKLayoutInfoManaged> lis = info.layoutInfos.ToList();   
                SDKLayoutInfoManaged addItemInfo = new SDKLayoutInfoManaged();
                addItemInfo.isContent = true;
                addItemInfo.dataSourceID = String.Empty;
                addItemInfo.layoutVideoState = LayoutVideoStateManaged.VIDEO_SHOWING;

                lis.Insert(0, addItemInfo);

                infoNew.layoutInfos = lis.ToArray();

                mCallSessionWindow.onVideoLayoutChanged(infoNew);
            }
        }

        public void onRosterChanged(RosterInfoManaged rosterInfo)
        {
            log.Info("onRosterChanged ");
            mAppDispatcher.BeginInvoke((Action)(() =>
            {
                if (null != mCallSessionWindow)
                {
                    mCallSessionWindow.OnRosterChanged(rosterInfo);
                }
            }
           ));

        }

        public void onAccessServerValidateMailSuccessed()
        {
            log.Info("onAccessServerValidateMailSuccessed ");
            mAppDispatcher.BeginInvoke((Action)(() =>
            {
                if (null != mMainCtlWindow)
                {
                    mMainCtlWindow.onAccessServerValidateMailSuccessed();
                }
            }
           ));
        }

        /// <summary>
        /// Applied on the callback thread without going through the dispatcher, as is
        /// onRestDeviceConfigResponse.
        /// </summary>
        public void onAccessServerDeviceConfigChangedNotify(VellaLix.Module.RestAPI.DeviceConfigs configs)
        {
            VellaLix.Service.NemoServiceFactory.getNemoService().setDeviceConfig(configs);
        }

        public void onRestDeviceConfigResponse(VellaLix.Module.RestAPI.DeviceConfigs devConfig)
        {
            VellaLix.Service.NemoServiceFactory.getNemoService().setDeviceConfig(devConfig);
        }

        /// <summary>
        /// Stores the custom config, opens the login window, and requests the latest version with
        /// the desktop_pc argument. The reply reaches updateVersionInfo through onRestUpgradeEvent.
        /// </summary>
        public void onRestCustomConfigResponse(CustomConfigs customCfg)
        {
            log.Info("onRestCustomConfigResponse ");
            mAppDispatcher.BeginInvoke((Action)(() =>
            {
                DataManager.GetInstance().CustomConfigs = customCfg;
                OpenLoginWindow();
                VellaLix.Service.NemoServiceFactory.getNemoService().restGetLatestVersion("desktop_pc");
            }));
        }

        public void onAudioDeviceReset(AudioDeviceTypeManaged devType, AudioDeviceParamManaged devParam)
        {
        }

        public void onAudioVolumeChanged(MediaDevTypeManaged devType, bool bySelf)
        {
        }

        /// <summary>
        /// Passed straight back to the service on the callback thread.
        /// </summary>
        public void onAccessServerCallMsgReceived(String callMsg)
        {
            VellaLix.Service.NemoServiceFactory.getNemoService().notifyCallMsgReceived(callMsg);
        }


        public void onMicConnectionStatusChanged(MicConnectionStatusManaged statusParam)
        {
            log.Info("onMicConnectionStatusChanged channel: " + statusParam.channel + ", status: " + statusParam.status);
        }

        public void onVideoCaptureEvent(VideoCaptureDevEventManaged evt, VideoCaptureDevEventParamManaged param)
        {
        }


        /// <summary>
        /// Upcoming created or updated events set the new-schedule flag unless the user is already
        /// on the index page's meeting view. A started event with no call window open stores the
        /// event and shows a modal reminder, which blocks this posted work until the reminder
        /// closes. Other types are ignored.
        /// </summary>
        public void onAccessServerScheduleEventNotify(ScheduledEvent scheduleEvent, ScheduledEventType type)
        {
            log.Info("onAccessServerScheduleMeetingNotify type: " + type);
            mAppDispatcher.BeginInvoke((Action)(() =>
            {
                if (type == ScheduledEventType.UPCOMING_CREATED || type == ScheduledEventType.UPCOMING_UPDATED || type == ScheduledEventType.UPCOMING_AGENDA_UPDATED)
                {
                    if (MainWindowLabel != ViewModel.MainWindowRoute.IndexPage || ConfPageLabel != ViewModel.ConfPageRoute.ConfMeetingPage)
                    {
                        DataManager.GetInstance().HaveNewSchedule = true;
                    }
                }
                else if (type == ScheduledEventType.STARTED && null == mCallSessionWindow && null == mContentRecvWindow)
                {
                    ScheduledEvent = scheduleEvent;
                    OpenScheduledMeetingReminderWindow();
                }
            }
            ));
        }

        public void onAccessServerScheduleMeetingNotify(ScheduleMeetingContent smContent, ScheduledMeetingMsgType type)
        {
        }

        /// <summary>
        /// Prepares an audio-video, call-only call under scheduled control with no scheduled id.
        /// The invite is then treated as a successful URL lookup through onCallUrlInfo_priv.
        /// </summary>
        public void onAccessServerInviteCallNotify(CallUrlInfoResponse callInfo)
        {
            log.Info("onAccessServerInviteCallNotify ");
            mAppDispatcher.BeginInvoke((Action)(() =>
            {
                getIntance().CallType = ViewModel.UIDialType.AudioVideo;
                getIntance().CallSessionMode = UICallSessionMode.CallOnly;
                getIntance().IsScheduledMeeetingControl = true;
                getIntance().ScheduledMeeetingId = string.Empty;
                onCallUrlInfo_priv(callInfo, RestAPIResults.REST_API_SUCCESS);
            }
            ));
        }

        public void onAccessServerRebootNotify()
        {
        }

        /// <summary>
        /// Re-checks the version only outside calls. When this arrives after the first version
        /// reply and upgrades are enabled, updateVersionInfo treats the check as non-automatic and
        /// opens the upgrade window even if no newer version exists.
        /// </summary>
        public void onAccessServerUpgradeNotify()
        {
            log.Info("onAccessServerUpgradeNotify ");
            mAppDispatcher.BeginInvoke((Action)(() =>
            {
                if (null == mCallSessionWindow && null == mContentRecvWindow)
                {
                    VellaLix.Service.NemoServiceFactory.getNemoService().restGetLatestVersion("desktop_pc");
                }
            }
            ));
        }

        public void onAccessServerRecordControlNotify(bool isStart)
        {
            log.Info("onAccessServerRecordControlNotify start:" + isStart);
            mAppDispatcher.BeginInvoke((Action)(() =>
            {
                if (null != mCallSessionWindow)
                {
                    mCallSessionWindow.RecordControl(isStart);
                }
            }
           ));
        }

        /// <summary>
        /// A start request shares content with argument 0 through the open call view model, unless
        /// the dual stream is already in DualStream_Start. A stop request ends the sender side of
        /// the dual stream for CallIndex, whichever window is open.
        /// </summary>
        public void onAccessServerContentControlNotify(bool isStart)
        {
            log.Info("onAccessServerContentControlNotify ");
            mAppDispatcher.BeginInvoke((Action)(() =>
            {
                if (isStart)
                {
                    if (mDualStreamState != DualStreamStateManaged.DualStream_Start)
                    {
                        if (null != mCallSessionWindow)
                        {
                            ((CallSessionViewModel)mCallSessionWindow.DataContext).shareContentExecute(0);
                        }
                        else if (null != mContentRecvWindow)
                        {
                            ((ContentRecvViewModel)mContentRecvWindow.DataContext).shareContentExecute(0);
                        }
                    }
                }
                else
                {
                    VellaLix.Service.NemoServiceFactory.getNemoService().dualStreamStop(CallIndex, DualStreamModeManaged.DualStream_Both, DualStreamTypeManaged.DualStreamType_Sender);
                }
            }
           ));
        }

        public void onAccessServerCaptionNotify(CaptionNotify caption)
        {
            log.Info("onAccessServerCaptionNotify ");
            mAppDispatcher.BeginInvoke((Action)(() =>
            {
                if (null != mCallSessionWindow)
                {
                    mCallSessionWindow.OnCaptionNotify(caption);
                }
            }
           ));
        }

        public void onAccessServerHandDownNotify()
        {
            log.Info("onAccessServerHandDownNotify ");
            mAppDispatcher.BeginInvoke((Action)(() =>
            {
                if (null != mCallSessionWindow)
                {
                    mCallSessionWindow.HandsDown();
                }
            }
           ));
        }

        public void onAccessServerConnChanged(WSConnectionStatus status)
        {
            log.Info("onAccessServerConnChanged isConnected: " + status.IsConnected + ", ErrorCode:" + status.ErrorCode + ",  LocalIP: " + status.LocalIP);
            mAppDispatcher.BeginInvoke((Action)(() =>
            {
                onAccessServerConnChanged_priv(status);
            }
           ));
        }

        /// <summary>
        /// Runs on the UI thread. Any disconnect reports an unknown network to the media service. A
        /// kickout or an invalid security key tears down the UI back to login. Other error codes only
        /// mark the main window offline.
        /// </summary>
        private void onAccessServerConnChanged_priv(WSConnectionStatus status)
        {
            if (!status.IsConnected)
            {
                // On every disconnect, an empty IP with an unknown network type is reported before
                // the error code is examined.
                VellaLix.Service.NemoServiceFactory.getNemoService().notifyNetworkChanged("", NetworkTypeManaged.NETWORK_UNKNOWN, "WSCONN");

                switch (status.ErrorCode)
                {
                    // E_UNKOWN changes nothing else; unlike the default case, it leaves the main
                    // window's connected state as it was.
                    case WSError.E_UNKOWN:
                        break;
                    // Closes both call windows and the main window without setting the kickout
                    // flag, then returns to login.
                    case WSError.E_INVALIDATE_SECURITY_KEY:
                        CloseCallSessionWindow();
                        CloseContentRecvWindow();
                        CloseMainControlWindow();
                        OpenLoginWindow();
                        break;
                    case WSError.E_LOGIN_FROM_OTHER_DEVICE:
                        CloseHostLiveWindow();
                        CloseCallSessionWindow();
                        CloseContentRecvWindow();
                        // The kickout flag is set on the main window around its close, then
                        // cleared on that same window, so no new hidden window is left behind.
                        View.MainWindow kickedWindow = MainControlWindow;
                        kickedWindow.SetKitoutFlag(true);
                        CloseMainControlWindow();
                        kickedWindow.SetKitoutFlag(false);
                        OpenLoginWindow();
                        ((LoginViewModel)mLoginWindow.DataContext).onTickout();
                        break;
                    default:
                        if (null != mMainCtlWindow)
                        {
                            mMainCtlWindow.setServerConnected(false);
                        }
                        break;
                }
            }
            else
            {
                // On connect, the local IP is reported as an intranet network and the main window,
                // if open, is marked online.
                VellaLix.Service.NemoServiceFactory.getNemoService().notifyNetworkChanged(status.LocalIP, NetworkTypeManaged.NETWORK_INTANET, "WSCONN");

                if (null != mMainCtlWindow)
                {
                    mMainCtlWindow.setServerConnected(true);
                }

                //anonymous call need wait for 
                if (mAnonNeedCall)
                {
                    // A successful anonymous login set mAnonNeedCall, so the pending call starts
                    // only here, after the connection is up, using the code in mAnonCodeStr. The
                    // flag is cleared so that a later reconnect does not request the call again.
                    mAnonymousCall = true;
                    mAnonNeedCall = false;
                    CallType = ViewModel.UIDialType.AudioVideo;
                    IsScheduledMeeetingControl = false;
                    CallSessionMode = UICallSessionMode.CallOnly;
                    VellaLix.Service.NemoServiceFactory.getNemoService().restGetCallUrlInfo(mAnonCodeStr);
                }
            }
        }

        /// <summary>
        /// Chooses the anonymous or regular handler from mAnonymousLogin, read on the UI thread.
        /// </summary>
        public void onRestLoginResult(RestAPIResults result)
        {
            log.Info("onLoginResult RestAPIResults: " + result);
            mAppDispatcher.BeginInvoke((Action)(() =>
            {
                if (mAnonymousLogin)
                {
                    onRestAnonLoginResult_priv(result);
                }
                else
                {
                    onRestLoginResult_priv(result);
                }
            }
           ));
        }

        /// <summary>
        /// On success, hides login, starts the screen-list timer if it is not running, and opens
        /// the main window unless the upgrade window is the active window. The result reaches the
        /// login view model whether the login succeeded or failed.
        /// </summary>
        private void onRestLoginResult_priv(RestAPIResults result)
        {
            if (result == RestAPIResults.REST_API_SUCCESS)
            {
                mLoginWindow.Hide();

                bool upgradeWindow = false;
                // Only one timer exists; a second successful login keeps the running one.
                if (updateScreenTimer == null)
                {
                    updateScreenTimer = new System.Timers.Timer();
                    updateScreenTimer.Elapsed += new ElapsedEventHandler(onUpdateScreenListTimerEv);
                    updateScreenTimer.Interval = UPATE_SCREEN_LIST_INTERVAL;
                    updateScreenTimer.AutoReset = true;
                    updateScreenTimer.Enabled = true;
                    updateScreenTimer.Start();
                }

                // IsActive is true only while the upgrade window is the foreground window, so an
                // open but inactive upgrade window does not stop the main window from opening.
                if (null != mUpgradeWindow)
                {
                    upgradeWindow = mUpgradeWindow.IsActive;
                }

                if (!upgradeWindow)
                {
                    OpenMainControlWindow();
                }
            }
            ((LoginViewModel)mLoginWindow.DataContext).onLoginResult(result);
        }

        /// <summary>
        /// On success, starts the timer, hides login, and defers the call until the access server
        /// connects (see onAccessServerConnChanged_priv). On failure, shows the login window with
        /// the failure flag set to true.
        /// </summary>
        private void onRestAnonLoginResult_priv(RestAPIResults result)
        {
            if (result == RestAPIResults.REST_API_SUCCESS)
            {
                if (updateScreenTimer == null)
                {
                    updateScreenTimer = new System.Timers.Timer();
                    updateScreenTimer.Elapsed += new ElapsedEventHandler(onUpdateScreenListTimerEv);
                    updateScreenTimer.Interval = UPATE_SCREEN_LIST_INTERVAL;
                    updateScreenTimer.AutoReset = true;
                    updateScreenTimer.Enabled = true;
                    updateScreenTimer.Start();
                }

                mLoginWindow.Hide();
                mAnonNeedCall = true;
            }
            else
            {
                ((LoginViewModel)mLoginWindow.DataContext).AnonCallFailed(true);
                mLoginWindow.Show();
            }
        }

        public void onRestLogoutResult(RestAPIResults result)
        {
        }

        // thing use for NemoRoom
        public void onRestNemoRoomLoginResult(long deviceId)
        {
        }

        /// <summary>
        /// Stores the profile, device, enterprise flag and display name on the callback thread.
        /// Loading the user's app settings and updating the main window happen on the UI thread,
        /// and reading MainControlWindow there creates the main window if it is not open.
        /// </summary>
        public void onRestUserProfileChanged(VellaLix.Module.RestAPI.UserProfile userProfile, bool isEnterprise, VellaLix.Module.RestAPI.UserDevice userDevice)
        {
            log.Info("onRestUserProfileChanged id: " + userProfile.id + ", profilePicture: " + userProfile.profilePicture + ", roundPicture: " + userProfile.roundPicture);
            mUserProfile = userProfile;
            mUserDevice = userDevice;
            mUserInEnterprise = isEnterprise;
            mDisplayName = userDevice.displayName;

            mAppDispatcher.BeginInvoke((Action)(() =>
            {
                // Settings are looked up by the profile id converted to a string.
                mAppSettngsInfo = VellaLix.Service.NemoServiceFactory.getNemoService().dbGetAppSettings(userProfile.id.ToString());
                MainControlWindow.onUserProfileChanged(userProfile);
            }
           ));
        }

        public void onAccessServerUserDeviceChanged(VellaLix.Module.RestAPI.DeviceUpdateOp type, VellaLix.Module.RestAPI.UserDevice device)
        {
            log.Info("onUserDeviceChanged type: " + type);
        }

        public void onRestNemoNumberChanged(String number, RestAPIResults result)
        {
        }

        /// <summary>
        /// A failed result returns before posting, so the previous device list stays as it was.
        /// </summary>
        public void onRestUserDeviceListChanged(List<VellaLix.Module.RestAPI.UserDevice> devices, RestAPIResults result)
        {
            log.Info("onRestUserDeviceListChanged RestAPIResults: " + result);
            if (result != RestAPIResults.REST_API_SUCCESS)
            {
                return;
            }
            mAppDispatcher.BeginInvoke((Action)(() =>
            {
                onUserDeviceListChanged_priv(devices);
            }
           ));
        }

        /// <summary>
        /// Refills the existing list instead of replacing it, so references obtained from
        /// UserDeviceList stay current. Null or empty input leaves the list empty.
        /// </summary>
        private void onUserDeviceListChanged_priv(List<UserDevice> deviceList)
        {
            mUserDeviceList.Clear();
            if (deviceList != null && deviceList.Count > 0)
            {
                foreach (UserDevice device in deviceList)
                {
                    mUserDeviceList.Add(device);
                }
            }
        }

        /// <summary>
        /// The first room becomes the current cloud room; a null or empty list keeps the previous
        /// one. The main window always receives the list and result, and is created if it is not
        /// open.
        /// </summary>
        public void onRestCloudMeetingListChanged(List<CloudMeetingRoom> rooms, RestAPIResults result)
        {
            log.Info("onCloudMeetingListChanged RestAPIResults: " + result);
            mAppDispatcher.BeginInvoke((Action)(() =>
            {
                if (rooms != null && rooms.Count > 0)
                {
                    CloudMeetingRoom = rooms[0];
                }
                MainControlWindow.onCloudMeetingListChanged(rooms, result);
            }
           ));
        }

        /// <summary>
        /// Logs the reply, then on the UI thread sends it to the anonymous handler while an
        /// anonymous call is in progress, and to the regular router otherwise.
        /// </summary>
        public void onRestCallUrlInfo(CallUrlInfoResponse urlInfo, RestAPIResults result)
        {
            if(null == urlInfo)
            {
                log.Info("onCallUrlInfo RestAPIResults: " + result + ",urlInfo: NULL");
            }
            else
            {
                log.Info("onCallUrlInfo RestAPIResults: " + result + ",urlInfo: " + urlInfo?.ToString() ?? "NULL");
            }
            mAppDispatcher.BeginInvoke((Action)(() =>
            {
                if (!mAnonymousCall)
                {
                    onCallUrlInfo_priv(urlInfo, result);
                }
                else
                {
                    onAnonymousCallUrlInfo_priv(urlInfo, result);
                }
            }
            ));
        }

        /// <summary>
        /// During a connected call, URL info goes to the open call window, with the call session
        /// window checked first and then the content receive window. Otherwise it goes to the main
        /// window, which is created if needed.
        /// </summary>
        private void onCallUrlInfo_priv(CallUrlInfoResponse urlInfo, RestAPIResults result)
        {
            if (null != mCallSessionWindow  && mCallState == CallStateManaged.CALL_LINE_CONNECTED)
            {
                mCallSessionWindow.onCallUrlInfo(urlInfo, result);
            }
            else if (null != mContentRecvWindow  && mCallState == CallStateManaged.CALL_LINE_CONNECTED)
            {
                ((ContentRecvViewModel)mContentRecvWindow.DataContext).onCallUrlInfo(urlInfo, result);
            }
            else
            {
                MainControlWindow.onCallUrlInfo(urlInfo, result);
            }
        }

        /// <summary>
        /// Rejects a non-null reply whose numberType is neither of the two accepted values.
        /// Otherwise a connected call session window takes the reply. A successful, non-null reply
        /// with no call window and no connected call goes to DataManager together with CallType.
        /// Everything else, including a null reply, shows the login window with a failure.
        /// </summary>
        private void onAnonymousCallUrlInfo_priv(CallUrlInfoResponse urlInfo, RestAPIResults result)
        {
            //Invaild URL Type
            string cfTypeStr = "CONFERENCE";
            string nemoTypeStr = "NEMO";
            if (null != urlInfo && 
                !cfTypeStr.Equals(urlInfo.numberType) && !nemoTypeStr.Equals(urlInfo.numberType))
            {
                ((LoginViewModel)mLoginWindow.DataContext).AnonCallFailed(false);
                mLoginWindow.Show();
            }
            else
            {
                if (null != mCallSessionWindow && mCallState == CallStateManaged.CALL_LINE_CONNECTED)
                {
                    mCallSessionWindow.onCallUrlInfo(urlInfo, result);
                }
                else if (result == RestAPIResults.REST_API_SUCCESS && null == mCallSessionWindow && mCallState != CallStateManaged.CALL_LINE_CONNECTED && null != urlInfo)
                {
                    DataManager.GetInstance().onCallUrlInfo(urlInfo, CallType, result);
                }
                else
                {
                    ((LoginViewModel)mLoginWindow.DataContext).AnonCallFailed(false);
                    mLoginWindow.Show();
                }
            }
        }

        public void onRestValidatePasswordResult(RestAPIResults result)
        {
            log.Info("onValidatePasswordResult RestAPIResults: " + result);
            mAppDispatcher.BeginInvoke((Action)(() =>
            {
                onValidatePasswordResult_priv(result);
            }
           ));
        }

        /// <summary>
        /// On success, the view model for CallType is told that the password passed. On failure,
        /// the view model's return value decides: true means it has handled the failure. False, or
        /// a CallType that is neither audio-video nor content-only, closes the call windows and
        /// returns to the main window.
        /// </summary>
        private void onValidatePasswordResult_priv(RestAPIResults result)
        {
            if (result == RestAPIResults.REST_API_SUCCESS)
            {
                if (CallType == ViewModel.UIDialType.AudioVideo)
                {
                    ((CallSessionViewModel)mCallSessionWindow.DataContext).onPasswordResult(true);
                }
                else if (CallType == ViewModel.UIDialType.ContentOnly)
                {
                    ((ContentRecvViewModel)mContentRecvWindow.DataContext).onPasswordResult(true);
                }
            }
            else
            {
                Boolean eventHandle = true;
                if (CallType == ViewModel.UIDialType.AudioVideo)
                {
                    eventHandle = !((CallSessionViewModel)mCallSessionWindow.DataContext).onPasswordResult(false);
                }
                else if (CallType == ViewModel.UIDialType.ContentOnly)
                {
                    eventHandle = !((ContentRecvViewModel)mContentRecvWindow.DataContext).onPasswordResult(false);
                }

                if (eventHandle)
                {
                    CloseCallSessionWindow();
                    CloseContentRecvWindow();
                    OpenMainControlWindow();
                }
            }
        }  

        /// <summary>
        /// A null info is dropped before anything is posted; otherwise handling moves to the UI
        /// thread.
        /// </summary>
        public void onCallStateChanged(CallStateChangedInfoManaged info)
        {
            if(null == info)
            {
                log.Info("onCallStateChanged info is null");
                return;
            }
            log.Info("onCallStateChange state: " + info.state + ", callIndex: " + info.callIndex);
            mAppDispatcher.BeginInvoke((Action)(() =>
            {
                onCallStateChanged_priv(info);
            }
           ));

        }

        private void onCallStateChanged_priv(CallStateChangedInfoManaged info)
        {
            // The state is stored before the switch so that URL routing later sees the current
            // state.
            mCallState = info.state;

            switch (mCallState)
            {
                // Idle and exit always close the content send window. The call windows are reset
                // with the reason and closed only when reset returns true, and that step is
                // skipped while CallIndex is still -1.
                case CallStateManaged.CALL_IDLE:
                case CallStateManaged.CALL_EXIT:
                    CloseContentSendWindow();
                    if (-1 != CallIndex)
                    {
                        String reason = info.reason;
                        
                        if (null != mCallSessionWindow && ((CallSessionViewModel)mCallSessionWindow.DataContext).reset(reason))
                        {
                            CloseCallSessionWindow();
                        }

                        if (null != mContentRecvWindow && ((ContentRecvViewModel)mContentRecvWindow.DataContext).reset(reason))
                        {
                            CloseContentRecvWindow();
                        }
                        CloseMeetingManagerWindow();
                    }
                    break;
                // Dialing and connecting both hide the main window and open the window for
                // CallType. When both events arrive, the second one reuses the window the first
                // one created.
                case CallStateManaged.CALL_DIALING:
                case CallStateManaged.CALL_CONNECTING:
                    CloseMeetingManagerWindow();

                    if (null != mMainCtlWindow)
                    {
                        mMainCtlWindow.Hide();
                    }
                    if (CallType == ViewModel.UIDialType.AudioVideo)
                    {
                        OpenCallSessionWindow();

                        mCallSessionWindow.onCalling(info.callIndex, SelectedDevice);
                    }
                    else if (CallType == ViewModel.UIDialType.ContentOnly)
                    {
                        OpenContentRecvWindow();
                        ((ContentRecvViewModel)mContentRecvWindow.DataContext).onCalling(info.callIndex, SelectedDevice);
                    }
                    break;
                // In an audio-video call, video stays muted if the in-call mute setting is on or
                // no camera is available. Otherwise video is unmuted and the main camera starts
                // before the window shows its toolbar, starts its timer and records the
                // connection.
                case CallStateManaged.CALL_LINE_CONNECTED:
                    if (CallType == ViewModel.UIDialType.AudioVideo)
                    {
                        CallMeetingId = info.meetingId;

                        if (DataManager.GetInstance().InCallVideoMute || DataManager.GetInstance().NoCameraAvailable)
                        {
                            VellaLix.Service.NemoServiceFactory.getNemoService().SetVideoMute(true);
                        }
                        else
                        {
                            VellaLix.Service.NemoServiceFactory.getNemoService().SetVideoMute(false);
                            VellaLix.Service.NemoServiceFactory.getNemoService().StartCamera(VideoCaptureOrdinalManaged.CAP_ORDINAL_MAIN);
                        }

                        if (null != mCallSessionWindow)
                        {
                            mCallSessionWindow.ShowToolBar();
                            mCallSessionWindow.StartTimer();
                            mCallSessionWindow.onCallConnected(info.callIndex, info.vcnumber);
                        }
                    }
                    else if (CallType == ViewModel.UIDialType.ContentOnly)
                    {
                        if (null != mContentRecvWindow)
                        {
                            mContentRecvWindow.ShowToolBar();
                            mContentRecvWindow.StartTimer();
                            ((ContentRecvViewModel)mContentRecvWindow.DataContext).onCallConnected(info.callIndex, info.vcnumber);
                        }
                    }
                    break;
                default:
                    log.Warn("receive invalid call state " + mCallState);
                    break;
            }
        }

        /// <summary>
        /// A null info is logged and dropped; the rest runs on the UI thread.
        /// </summary>
        public void onContentStateChanged(ContentStateInfoManaged contentStateInfo)
        {
            if(null == contentStateInfo)
            {
                log.Warn("onContentStateChange: contentStateInfo is null.");
                return;
            }
            log.Info("onContentStateChange contentState:" + contentStateInfo.contentState);
            mAppDispatcher.BeginInvoke((Action)(() =>
            {
                onContentStateChange_priv(contentStateInfo);
            }
           ));
        }

        /// <summary>
        /// Three cases: local sending started, remote receiving started, and any other state, which
        /// is treated as content stopped.
        /// </summary>
        private void onContentStateChange_priv(ContentStateInfoManaged contentStateInfo)
        {
            // The call windows are hidden or minimized, then the content send window is closed and
            // reopened so that a fresh instance is shown.
            if(contentStateInfo.contentState == ContentStateManaged.MS_CONTENT_SEND_STARTED)
            {
                if (CallType != ViewModel.UIDialType.ContentOnly)
                {
                    if (null != mContentRecvWindow)
                    {
                        mContentRecvWindow.Hide();
                    }

                    if (null != mCallSessionWindow)
                    {
                        mCallSessionWindow.MinimizeWindow();
                    }
                }
                else
                {
                    mContentRecvWindow.MinimizeWindow();
                }

                CloseContentSendWindow();
                OpenContentSendWindow();
            }
            else if (contentStateInfo.contentState == ContentStateManaged.MS_CONTENT_RECEIVE_STARTED)
            {
                // In an audio-video call, the content appears as a tile placed in front of the
                // saved layout. A content-only call opens the receive window and tells it that
                // receiving started; the argument is always true in this branch.
                CloseContentSendWindow();

                if (CallType != ViewModel.UIDialType.ContentOnly)
                {
                    IsRecvImageContent = true;
                    InsertContentElemt(mStreamInfo);
                }
                else
                {
                    OpenContentRecvWindow();
                    ((ContentRecvViewModel)mContentRecvWindow.DataContext).onContentRecving(contentStateInfo.contentState == ContentStateManaged.MS_CONTENT_RECEIVE_STARTED);
                }
            }
            else
            {
                // On stop, an audio-video call removes the content tile by clearing the frame and
                // showing the saved layout again, and hides the receive window. A content-only
                // call only clears the image.
                if (CallType != ViewModel.UIDialType.ContentOnly)
                {
                    IsRecvImageContent = false;
                    if (null != mCallSessionWindow)
                    {
                        ((CallSessionViewModel)CallSessionWindow.DataContext).ClearContentFrame();
                        mCallSessionWindow.onVideoLayoutChanged(mStreamInfo);
                    }

                    if (null != mContentRecvWindow)
                    {
                        mContentRecvWindow.Hide();
                    }
                }
                else
                {
                    if (null != mContentRecvWindow)
                    {
                        ((ContentRecvViewModel)mContentRecvWindow.DataContext).clearContentImage();
                    }
                }
            }
        }

        public void onCallMsgSendRequest(SigMsgInfoManaged info)
        {
        }

        public void onWhiteboardStateChanged()
        {
        }

        public void onVideoStreamRequested(VideoStreamRequestInfoManaged info)
        {
        }

        public void onVideoStreamReleased(SourceIDInfoManaged info)
        {
        }

        public void onAudioStreamRequested(SourceIDInfoManaged info)
        {
        }

        public void onAudioStreamReleased(SourceIDInfoManaged info)
        {
        }

        public void onAudioStreamReceived(SourceIDInfoManaged info)
        {
        }

        public void onAudioStreamRemoved(SourceIDInfoManaged info)
        {
        }

        public void onCDRReport(CDREventInfoManaged info)
        {
        }

        public void onEventReport(EventReportInfoManaged info)
        {
        }

        public void onFileReady()
        {
        }
        public void onRecordExpired()
        {
        }

        public void onFaceDetected()
        {
        }

        public void onMotionDetected()
        {
        }

        public void onHowlingDetected()
        {
        }

        public void onSetMicVolumeRequest(MicVolumeInfoManaged info)
        {
        }

        public void onUploadFile()
        {
        }

        public void onEVBiasChange()
        {
        }

        public void onEVBiasReset()
        {
        }

        public void onVideoStatusChange()
        {
        }

        public void onRelayInfoChanged()
        {
        }

        public void onMediaException()
        {
        }

        public void onDummyKeyFrameRequest()
        {
        }

        /// <summary>
        /// Posted at Render priority. In calls that are not content-only, the frame goes to the
        /// call session view model through the property, which creates the window if none exists.
        /// Content-only calls first switch the receive window to image display.
        /// </summary>
        public void onContentFrameReady(BitmapSource bs)
        {
            mAppDispatcher.BeginInvoke((Action) (() =>
            {
                if (CallType != ViewModel.UIDialType.ContentOnly)
                {
                    ((CallSessionViewModel)CallSessionWindow.DataContext).onContentFrameReady(bs);
                }
                else
                {
                    mContentRecvWindow.SetContentImageResource();
                    ((ContentRecvViewModel)ContentRecvWindow.DataContext).onContentFrameReady(bs);
                }

            }), DispatcherPriority.Render, null);
        }

        public void onRestEnterpriseContactsResult(EntContResponse enterpriseContacts, RestAPIResults result)
        {
            log.Info("onEnterpriseContactsResult RestAPIResults: " + result);
            mAppDispatcher.BeginInvoke((Action)(() =>
            {
                if (null != mMainCtlWindow)
                {
                    mMainCtlWindow.onEnterContactsEvent(enterpriseContacts, result);
                }
            }));
        }
        
        /// <summary>
        /// Forwarded only to an open call session window, as is onRestChargeStorageResult.
        /// </summary>
        public void onRestRecordAuthResult(RecordAuthor recordAuthor, RestAPIResults result)
        {
            log.Info("onRecordAuthorResult RestAPIResults: " + result);
            mAppDispatcher.BeginInvoke((Action)(() =>
            {
                if(null != mCallSessionWindow)
                {
                    mCallSessionWindow.onRestRecordAuthResult(recordAuthor, result);
                }
            }));
        }

        public void onRestChargeStorageResult(ChargeStorage chargeStorage, RestAPIResults result)
        {
            log.Info("onChargeStorageResult RestAPIResults: " + result);
            mAppDispatcher.BeginInvoke((Action)(() =>
            {
                if (null != mCallSessionWindow)
                {
                    mCallSessionWindow.onRestChargeStorageResult(chargeStorage, result);
                }
            }));
        }

        /// <summary>
        /// Any local-time error opens the modal time-error window, whatever the result value.
        /// </summary>
        public void onRestLocalTimeError(RestAPIResults result)
        {
            log.Info("onRestLocaeTimeResult RestAPIResults: " + result);
            mAppDispatcher.BeginInvoke((Action)(() =>
            {
                OpenTimeErrorWindow();
            }));
        }

        /// <summary>
        /// A successful change stores the new password. The login window gets the result only when
        /// no main window is open.
        /// </summary>
        public void onRestChangedPasswordResult(string newPass, RestAPIResults result)
        {
            log.Info("onRestChangedPasswordResult RestAPIResults: " + result);
            mAppDispatcher.BeginInvoke((Action)(() =>
            {
                if (result == RestAPIResults.REST_API_SUCCESS)
                {
                    LoginPassword = newPass;
                }
                if (mMainCtlWindow == null && mLoginWindow != null)
                {
                    mLoginWindow.onRestChangedPasswordResult(result);
                }
            }));
        }

        public void onRestVerifyVerficationCodeResult(RestAPIResults result)
        {
            log.Info("onRestVerifyVerficationCodeResult RestAPIResults: " + result);
            mAppDispatcher.BeginInvoke((Action)(() =>
            {
                if (null != mLoginWindow)
                {
                    mLoginWindow.onRestVerifyVerificationCodeResult(result);
                }
            }
            ));
        }

        public void onRestGetVerficationCodeResult(RestAPIResults result)
        {
            log.Info("onVerificationCodeResponse RestAPIResults: " + result);
            mAppDispatcher.BeginInvoke((Action)(() =>
            {
                if (null != mLoginWindow)
                {
                    mLoginWindow.onRestGetVerificationCodeResult(result);
                }
            }
            ));
        }

        public void onRestRegisterResult(RestAPIResults result)
        {
            log.Info("onRestRegisterResult RestAPIResults: " + result);
            mAppDispatcher.BeginInvoke((Action)(() =>
            {
                if (null != mLoginWindow)
                {
                    mLoginWindow.onRestRegisterResult(result);
                }
            }
            ));
        }

        public void onRestBindEmailResult(RestAPIResults result)
        {
            log.Info("onRestBindEmailResult RestAPIResults: " + result);
            mAppDispatcher.BeginInvoke((Action)(() =>
            {
                if (null != mMainCtlWindow)
                {
                    mMainCtlWindow.onRestBindEmailResult(result);
                }
            }
            ));
        }

        /// <summary>
        /// The main window takes precedence; the login window gets the result only when no main
        /// window exists.
        /// </summary>
        public void onRestCheckRegisterFormatResult(RestAPIResults result)
        {
            log.Info("onRestCheckRegisterFormatResult RestAPIResults: " + result);
            mAppDispatcher.BeginInvoke((Action)(() =>
            {
                if (null != mMainCtlWindow)
                {
                    mMainCtlWindow.onRestCheckRegisterFormatResult(result);
                }
                else if(null != mLoginWindow)
                {
                    mLoginWindow.onRestCheckRegisterFormatResult(result);
                }
            }
            ));
        }

        /// <summary>
        /// Only logged; no window is told.
        /// </summary>
        public void onLogUploadResult(bool result, int errorCode)
        {
            log.Info("onLogUploadResult RestAPIResults: " + result + ", errorCode: " + errorCode);
        }

        /// <summary>
        /// Logs the reply, whether null or not, and hands it to updateVersionInfo on the UI thread.
        /// </summary>
        public void onRestUpgradeEvent(VellaLix.Module.RestAPI.VersionResponse version, RestAPIResults result)
        {
            if (null == version)
            {
                log.Error("onRestUpgradeEvent version is null, RestAPIResults: " + result);
            }
            else
            {
                log.Info("onRestUpgradeEvent version " + version.versionName + ".appUrl: " + version.appUrl + ",RestAPIResults: " + result);
            }

            mAppDispatcher.BeginInvoke((Action)(() =>
            {
                updateVersionInfo(version, result);
            }
           ));
        }

        /// <summary>
        /// A null list is logged as size 0 and ignored.
        /// </summary>
        public void onDBGetLoginUserListResult(List<DBLoginUserInfo> userList)
        {
            log.Info("onGetLoginUserListResult size: " + (userList == null ? 0 : userList.Count));
            if (userList != null && userList.Count != 0)
            {
                mAppDispatcher.BeginInvoke((Action)(() =>
                {
                    if (null != mLoginWindow)
                    {
                        ((LoginViewModel)mLoginWindow.DataContext).onGetLoginUserListResult(userList);
                    }
                }));
            }
        }

        /// <summary>
        /// Stores the user on the callback thread for the next OpenLoginWindow.
        /// </summary>
        public void onDBGetLoginUserResult(DBLoginUserInfo userInfo)
        {
            log.Info("onGetLoginUserResult userID: " + userInfo.userID + ",date: " + userInfo.date);
            mLoginUserInfo = userInfo;
        }

        /// <summary>
        /// Only logs the count; the records are not stored.
        /// </summary>
        public void onDBGetCallRecordInfoListResult(List<DBCallRecordInfo> callRecordList)
        {
            log.Info("onGetCallRecordInfoListResult size: " + callRecordList.Count);
        }

        public void onDBScheduleInfoListResult(List<DBScheduleInfo> scheduleInfoList)
        {
        }

        public void onMicArrayBestMicChanged(MicArrayBestMicInfoManaged info)
        {
            log.Info("onMicArrayBestMicChanged index:" + info.bestMic);
            mAppDispatcher.BeginInvoke((Action)(() =>
            {
                onMicArrayBestMicChanged_priv(info.bestMic);
            }));
        }

        /// <summary>
        /// Switches the audio input only for index 0 or 1 that exists in the current input list;
        /// for example, index 1 with a single input is ignored. If the call window then reports
        /// true from CameraMuteStatus, video is unmuted and the main camera restarted. Without a
        /// call window CameraMuteStatus is false, so the camera is left alone.
        /// </summary>
        private void onMicArrayBestMicChanged_priv(int index)
        {
            MediaDevInfoManaged[] lis = VellaLix.Service.NemoServiceFactory.getNemoService().GetMediaDevList(MediaDevTypeManaged.MEDIA_DEV_AUDIO_IN);
            if (index >= 0 && index < 2 && lis.Length > index)
            {
                ChooseDevParamManaged param = new ChooseDevParamManaged();
                param.devType = MediaDevTypeManaged.MEDIA_DEV_AUDIO_IN;
                param.symbolicLink = lis[index].symbolicLink;
                param.vidCapOrdinal = VideoCaptureOrdinalManaged.CAP_ORDINAL_MAIN;

                VellaLix.Service.NemoServiceFactory.getNemoService().ChooseMediaDev(param);

				if (getIntance().CameraMuteStatus())
                {
                    // start camera again
                    VellaLix.Service.NemoServiceFactory.getNemoService().SetVideoMute(false);
                    VellaLix.Service.NemoServiceFactory.getNemoService().StartCamera(VideoCaptureOrdinalManaged.CAP_ORDINAL_MAIN);
                }
            }
        }

        /// <summary>
        /// Resets the open call view model with the reason MediaUdpBlock. The return value of reset
        /// is ignored, so no window is closed here.
        /// </summary>
        public void onUdpBlockReport()
        {
            log.Info("onUdpBlockReport ");
            mAppDispatcher.BeginInvoke((Action)(() =>
            {
                if (null != mCallSessionWindow)
                {
                    ((CallSessionViewModel)mCallSessionWindow.DataContext).reset("MediaUdpBlock");
                }
                else if (null != mContentRecvWindow)
                {
                    ((ContentRecvViewModel)mContentRecvWindow.DataContext).reset("MediaUdpBlock");
                }
            }
            ));
        }

        public void onStartMotor(CameraOperateManaged info)
        {
        }

        public void onStopMotor()
        {
        }

        public void onStopTiltCamera()
        {
        }

        public void onStopZoom()
        {
        }
        /// <summary>
        /// Keeps the new net test server only when one is provided. It then reconnects the access
        /// server, disconnecting first, and refreshes the log server.
        /// </summary>
        public void onRestServerConfigChanged(ServerConfigResponse serverConfig)
        {
            log.Info("onRestServerConfigChanged ");
            mAppDispatcher.BeginInvoke((Action)(() =>
            {
                if (null != serverConfig.netTestServer)
                {
                    mNetTestServer = serverConfig.netTestServer;
                }

                VellaLix.Service.NemoServiceFactory.getNemoService().accessServerDisconnect();
                VellaLix.Service.NemoServiceFactory.getNemoService().accessServerConnect();
                VellaLix.Service.NemoServiceFactory.getNemoService().logMgrUpdateLogServer();
            }));
        }

        /// <summary>
        /// Replaces the HTML5 URLs at Render priority and reloads the main window's join page when
        /// the main window is open.
        /// </summary>
        public void onRestHtml5UrlChanged(Html5Urls h5Urls)
        {
            log.Info("onRestHtml5UrlChanged");
            mAppDispatcher.BeginInvoke((Action)(() =>
            {
                mHtml5Urls = h5Urls;

                if (null != mMainCtlWindow)
                {
                    mMainCtlWindow.OpenConferenceJoinWebBrowser();
                }
            }), DispatcherPriority.Render, null);
        }

        public void onContentSendLargeDelayDetected(long sendDelay)
        {
            log.Info("onContentSendLargeDelayDetected " + sendDelay);
        }

        public void onMediaDeviceError(MediaDevErrorParamManaged errParam)
        {
        }

        /// <summary>
        /// Delivered only while the media share window is open.
        /// </summary>
        public void onMediaFileEvent(MediaFileEventArgMananged arg)
        {
            log.Info("onMediaFileEvent");
            mAppDispatcher.BeginInvoke((Action)(() =>
            {
                if (null != mShareMediaWindow)
                {
                    mShareMediaWindow.onMediaFileEvent(arg);
                }
            }), DispatcherPriority.Render, null);
        }

        /// <summary>
        /// The state field is updated inside the posted work, so mDualStreamState changes on the UI
        /// thread just before the state is handled.
        /// </summary>
        public void onDualStreamStateChanged(int callIndex, DualStreamStateManaged state, DualStreamModeManaged mode, DualStreamReasonManaged reason)
        {
            log.Info("onDualStreamStateChanged callIndex：" + callIndex + ", state: " + state + ", mode: " + mode + ", reason: " + reason);
            mAppDispatcher.BeginInvoke((Action)(() =>
            {
                mDualStreamState = state;
                onDualStreamStateChanged_priv(callIndex, state, mode, reason);
            }), DispatcherPriority.Render, null);
        }

        /// <summary>
        /// Starting and Accepting are ignored. Start begins local sharing according to
        /// UIDualStreamSharingType: screen capture with the call windows minimized and a fresh
        /// content send window, media-file preparation with the media window, or otherwise the
        /// camera share window. UserInvalid opens the failure hint. Every other state is treated as
        /// stopped.
        /// </summary>
        private void onDualStreamStateChanged_priv(int callIndex, DualStreamStateManaged state, DualStreamModeManaged mode, DualStreamReasonManaged reason)
        {
            if (state == DualStreamStateManaged.DualStream_Starting || state == DualStreamStateManaged.DualStream_Accepting)
            {
                return;
            }

            if (state == DualStreamStateManaged.DualStream_Start)
            {
                if (null != mCallSessionWindow)
                {
                    // The sharing flag and send layout are set only when a call session window
                    // exists.
                    DataManager.GetInstance().SharingLocalContent = true;
                    mCallSessionWindow.SetContentSendLayout(true);
                }

                log.Info("onDualStreamStateChanged, UIDualStreamSharingType:" + UIDualStreamSharingType);
                if (UIDualStreamSharingType == ViewModel.UIDualStreamSharingType.Screen)
                {
                    //start capture screent
                    VellaLix.Service.NemoServiceFactory.getNemoService().startScreenCapture();

                    if (CallType != ViewModel.UIDialType.ContentOnly)
                    {
                        if(null != mContentRecvWindow)
                        {
                            mContentRecvWindow.Hide();
                        }

                        if (null != mCallSessionWindow)
                        {
                            mCallSessionWindow.MinimizeWindow();
                        }
                    }
                    else
                    {
                        mContentRecvWindow.MinimizeWindow();
                    }

                    CloseContentSendWindow();
                    OpenContentSendWindow();
                }
                else if (UIDualStreamSharingType == ViewModel.UIDualStreamSharingType.MediaLocal
                        || UIDualStreamSharingType == ViewModel.UIDualStreamSharingType.MediaUrl)
                {
                    log.Info("onDualStreamStateChanged, MediaSharingFilePath:" + MediaSharingFilePath);
                    VellaLix.Service.NemoServiceFactory.getNemoService().mediaFilePrepare(MediaSharingFilePath, 0.5f);
                    OpenShareMediaWindow();
                }
                else
                {
                    OpenShareCameraWindow();
                }
            }
            else if (state == DualStreamStateManaged.DualStream_UserInvalid)
            {
                OpenContentSendFailHintWindow();
            }
            else
            {
                // Stop path: clears the sharing flag and layout, then stops screen capture or
                // closes the media or camera window according to the sharing type.
                if (null != mCallSessionWindow)
                {
                    DataManager.GetInstance().SharingLocalContent = false;
                    mCallSessionWindow.SetContentSendLayout(false);
                }

                if (UIDualStreamSharingType == ViewModel.UIDualStreamSharingType.Screen)
                {
                    VellaLix.Service.NemoServiceFactory.getNemoService().stopScreenCapture();
                }
                else if (UIDualStreamSharingType == ViewModel.UIDualStreamSharingType.MediaLocal || UIDualStreamSharingType == ViewModel.UIDualStreamSharingType.MediaUrl)
                {
                    CloseShareMediaWindow();
                }
                else
                {
                    CloseShareCameraWindow();
                }

                // The secondary camera is stopped only on Idle; other stop states leave it
                // running.
                if (state == DualStreamStateManaged.DualStream_Idle && UIDualStreamSharingType == ViewModel.UIDualStreamSharingType.Camera)
                {
                    VellaLix.Service.NemoServiceFactory.getNemoService().StopCamera(VideoCaptureOrdinalManaged.CAP_ORDINAL_VICE);
                }

                // ShareStarted closes the send window. In a content-only call whose mode is Both
                // or Recv, it also opens the receive window and marks it as receiving; other modes
                // do not open it.
                if (state == DualStreamStateManaged.DualStream_ShareStarted)
                {
                    CloseContentSendWindow();
                    if ((mode == DualStreamModeManaged.DualStream_Both || mode == DualStreamModeManaged.DualStream_Recv) && CallType == ViewModel.UIDialType.ContentOnly)
                    {
                        OpenContentRecvWindow();
                        ((ContentRecvViewModel)mContentRecvWindow.DataContext).onContentRecving(true);
                    }
                }
                else
                {
                    // Only Idle closes the send window. Other states keep it and still hide the
                    // receive window, or clear its image in content-only calls.
                    if(state == DualStreamStateManaged.DualStream_Idle)
                    {
                        CloseContentSendWindow();
                    }
                    if (CallType != ViewModel.UIDialType.ContentOnly)
                    {
                        if (null != mContentRecvWindow)
                        {
                            mContentRecvWindow.Hide();
                        }
                    }
                    else
                    {
                        if (null != mContentRecvWindow)
                        {
                            ((ContentRecvViewModel)mContentRecvWindow.DataContext).clearContentImage();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// A null info is dropped. The posted handler is empty, so a valid event produces only the
        /// log line.
        /// </summary>
        public void onWhiteboardStateChanged(WhiteboardStateInfoManaged info)
        {
            if(null == info)
            {
                log.Warn("onWhiteboardStateChanged: info is null.");
                return;
            }
            log.Info(String.Format("onWhiteboardStateChanged info: reason: {0}; data {1}", info.reason, info.data));
            mAppDispatcher.BeginInvoke((Action)(() =>
            {
                onWhiteboardStateChanged_priv(info);
            }
           ));
        }

        private void onWhiteboardStateChanged_priv(WhiteboardStateInfoManaged info)
        {

        }

        public void onWhiteboardServerConnChanged(WSConnectionStatus status)
        {
        }

        /// <summary>
        /// Opening and closing the whiteboard run on the UI thread.
        /// </summary>
        public void onWhiteboardOpened(int width, int height)
        {
            mAppDispatcher.BeginInvoke((Action)(() =>
            {
                OpenWhiteboardWindow(width, height);
            }
           ));
        }

        public void onWhiteboardClosed()
        {
            mAppDispatcher.BeginInvoke((Action)(() =>
            {
                CloseWhiteboardWindow();
            }
           ));
        }

        /// <summary>
        /// Reads WhiteboardWindow, which creates a window (without showing it) if none is open;
        /// onWhiteboardAllLinesCleared does the same.
        /// </summary>
        public void onWhiteboardLineDrawed(DrawLineResponseData data)
        {
            mAppDispatcher.BeginInvoke((Action)(() =>
            {
                WhiteboardWindow.onWhiteboardLineDrawed(data);
            }
           ));
        }

        public void onWhiteboardAllLinesCleared()
        {
            mAppDispatcher.BeginInvoke((Action)(() =>
            {
                WhiteboardWindow.onWhiteboardAllLinesCleared();
            }
           ));
        }

        /// <summary>
        /// Returns true only for a reply with status Success; a timeout, an unreachable reply or an
        /// exception counts as failure. Waits up to 1000 ms.
        /// </summary>
        public static bool IsPingIP(string strIP)
        {
            try
            {
                //创建Ping对象
                using (Ping ping = new Ping())
                {
                    //设置超时
                    return ping.Send(strIP, 1000).Status == IPStatus.Success;
                }
            }
            catch
            {
                 return false;
            }
        }

        /// <summary>
        /// Returns the first gateway, in adapter order, that answers a ping, or an empty string
        /// when none does. Each failed ping can wait up to 1000 ms, and the pings run one after
        /// another on the caller's thread, so several unreachable gateways add up to seconds.
        /// </summary>
        private string GetGateway()
        {
            string strGateway = "";
            NetworkInterface[] adapters = NetworkInterface.GetAllNetworkInterfaces();
            foreach (NetworkInterface adapter in adapters)
            {
                IPInterfaceProperties adapterProperties = adapter.GetIPProperties();
                GatewayIPAddressInformationCollection addresses = adapterProperties.GatewayAddresses;
                foreach (GatewayIPAddressInformation address in addresses)
                {
                    if (IsPingIP(address.Address.ToString()))
                    {
                        strGateway = address.Address.ToString();
                        break;
                    }
                }
                if (strGateway.Length > 0)
                {
                    break;
                }
            }
            return strGateway;
        }

        /// <summary>
        /// Clears the shared test state, finds the gateway (which can block, see GetGateway), and
        /// starts the tool only when the test server has a non-empty IP and a non-zero port.
        /// Otherwise nothing starts and NetTestCompleted stays false.
        /// </summary>
        public void NetTestStart()
        {
            NetTestData.GetInstance().NetTestCompleted = false;
            NetTestData.GetInstance().NetTestResult = null;
            
            string gwIp = GetGateway();
            string serverIp = mNetTestServer.ip;
            ushort serverPort = mNetTestServer.port;

            log.Info("net test NetTestStart serverip:" + serverIp + ", gwIp: " + gwIp + ", serverPort: " + serverPort);

            if (serverIp != string.Empty && serverPort != 0)
            {
                ClientParamManaged clientParam = new ClientParamManaged();
                clientParam.serverIp = serverIp;
                clientParam.serverPort = serverPort;
                clientParam.gwIp = gwIp;
                // The user id comes from the device stored by onRestUserProfileChanged.
                clientParam.userId = (ulong)mUserDevice.id;
                // startBitrate is 2*1024*1024 = 2,097,152, while upload and download use
                // 2*1000*1024 = 2,048,000.
                clientParam.startBitrate = 2 * 1024 * 1024;
                clientParam.uploadBitrate = 2 * 1000 * 1024;
                clientParam.uploadPkgSize = 400;
                clientParam.downloadBitrate = 2 * 1000 * 1024;
                clientParam.downloadPkgSize = 400;
                clientParam.isAutoDetect = true;
                mNNT.start(clientParam);
            }
        }

        /// <summary>
        /// mNNT exists only after init has run.
        /// </summary>
        public void NetTestStop()
        {
            log.Info("net test NetTestStop");
            mNNT.stop();
        }

        /// <summary>
        /// Logs each receive and send entry when both arrays are present, then stores the result,
        /// even a null one, on the UI thread. Completion is signalled separately by onComplete.
        /// </summary>
        public void oBwTestResult(BwTestResultManaged result)
        {
            log.Info("net test oBwTestResult");
            if(null != result)
            {
                if (null != result.recvDetail && null != result.sendDetail)
                {
                    log.Info("---net test result---: recvDetail.length: " + result.recvDetail.Length);
                    for (int i = 0; i < result.recvDetail.Length; ++i)
                    {
                        log.Info("---net test result--- recvDetail bandWidth: " + result.recvDetail[i].bandwidth + ", setBandwidth: " + result.recvDetail[i].setBandwidth + ", jitter: "
                                + result.recvDetail[i].jitter + ", lostRate: " + result.recvDetail[i].lostRate + ", missorder: " + result.recvDetail[i].missorder
                                + ", pktNum: " + result.recvDetail[i].pktNum + ", rtt: " + result.recvDetail[i].rtt);
                    }

                    log.Info("---net test result--- sendDetail.length: " + result.sendDetail.Length);
                    for (int i = 0; i < result.sendDetail.Length; ++i)
                    {
                        log.Info("---net test result---: sendDetail bandWidth: " + result.sendDetail[i].bandwidth + ", setBandwidth: " + result.sendDetail[i].setBandwidth + ", jitter: "
                                + result.sendDetail[i].jitter + ", lostRate: " + result.sendDetail[i].lostRate + ", missorder: " + result.sendDetail[i].missorder + ", pktNum: "
                                + result.sendDetail[i].pktNum + ", rtt: " + result.sendDetail[i].rtt);
                    }
                }
            }

            mAppDispatcher.BeginInvoke((Action)(() =>
            {
                NetTestData.GetInstance().NetTestResult = result;
            }));
        }

        /// <summary>
        /// Only logged, as are onDisplay, onTracerouteResult, onPingException and onStatInfo.
        /// </summary>
        public void onPingResult(PingResultManaged result)
        {
            log.Info("net test onPingResult");
        }

        public void onDisplay(DisplayManaged display)
        {
            log.Info("net test onDisplay");
        }

        public void onTracerouteResult(TracerouteResultManaged result)
        {
            log.Info("net test onTracerouteResult");
        }

        public void onPingException(PingExceptionManaged exception)
        {
            log.Info("net test onPingException");
        }

        /// <summary>
        /// Records the exception, clears the result and marks the test complete, all on the UI
        /// thread.
        /// </summary>
        public void onBwTestException(BwTestExceptionManaged exception)
        {
            log.Info("net test onBwTestException");

            mAppDispatcher.BeginInvoke((Action)(() =>
            {
                NetTestData.GetInstance().NetTestException = exception;
                NetTestData.GetInstance().NetTestResult = null;
                NetTestData.GetInstance().NetTestCompleted = true;
            }));
        }

        public void onStatInfo(StateInfoManaged stateInfo)
        {
            log.Info("net test onStatInfo endpointId: " + stateInfo.endpointId + ", isSend: " + stateInfo.isSend);
        }

        /// <summary>
        /// Marks the test complete; any result was stored earlier by oBwTestResult.
        /// </summary>
        public void onComplete()
        {
            log.Info("net test onComplete");
            mAppDispatcher.BeginInvoke((Action)(() =>
            {
                NetTestData.GetInstance().NetTestCompleted = true;
            }));
        }
    }
}
