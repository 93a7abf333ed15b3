/*
 * Holds the bindable state of the in-call window and turns its commands into Nemo service calls,
 * while the on-prefixed methods take in engine and REST results and update that state. A call
 * starts either through the password path (onValidatPassword, validatePassword, then
 * onPasswordResult dialing with CallMode) or straight through onCalling and onCallConnected, and
 * reset ends it. Recording is a three-step chain: RecordExecute asks for authorization,
 * onRestRecordAuthResult keeps the recording URL and checks storage, and onRestChargeStorageResult
 * starts recording. The call index lives in AppUIState, and mute choices are written to
 * DataManager as well as to the engine.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.IO;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using log4net;
using Microsoft.Win32;
using Newtonsoft.Json;
using VellaLix.Module.RestAPI;
using VellaLix.Module.WebSocket;
using VellaLix.Service;
using WinRTCSDK;

namespace FenmeVex.ViewModel
{
    /// <summary>
    /// State and actions of the in-call window (CallSessionWindow): the meeting password, the call
    /// timer, mute, share, whiteboard, layout, statistics, settings, recording and hands up.
    /// ContentRecvViewModel reuses it for the content-only call window.
    /// </summary>
    public class CallSessionViewModel : ObservableObject
    {
        private static ILog log = LogManager.GetLogger(typeof(CallSessionViewModel).Name);

        /// <summary>
        /// Set by onValidatPassword and onCalling; its Number is the target of the password check
        /// and the fallback conference number in onCallConnected.
        /// </summary>
        private DeviceInfo mDevice;
        /// <summary>
        /// Kept while the password prompt is up and dialed only after onPasswordResult gets true.
        /// </summary>
        private string mCallUrl = string.Empty;
        /// <summary>
        /// Empty until onCallConnected; recording authorization and hands up or down send it.
        /// </summary>
        private string mConfNumber = string.Empty;
        /// <summary>
        /// Comes from the record authorization reply and is reused for the storage check, the start
        /// request and the later stop request.
        /// </summary>
        private string mRecordingUrl = string.Empty;
        /// <summary>
        /// True from onCalling or onCallConnected until reset; HangUpExecute uses it to choose
        /// between asking the engine to hang up and just closing.
        /// </summary>
        private bool mInCall = false;
        private bool mCanClose = false;
        private Window mCallWindow;
        /// <summary>
        /// Null whenever no timer runs; stopTimer stops it and drops it.
        /// </summary>
        private DispatcherTimer mCallTimer;
        /// <summary>
        /// Grows by one second per tick, so only whole seconds are counted.
        /// </summary>
        private TimeSpan mCallDuration = TimeSpan.Zero;
        /// <summary>
        /// Maps a screen name to its bounds and is replaced whole by each onUpdateScreenList;
        /// shareContentExecute reads the selected screen's rectangle from here.
        /// </summary>
        private Dictionary<String, Rectangle> mScreenRect = new Dictionary<String, Rectangle>();

        private string mDisplayName = string.Empty;
        private string mCallTime = string.Empty;
        private bool mPasswordVisible = false;
        private string mPasswordError = string.Empty;
        private bool mMicMuted = false;
        private bool mCameraMuted = false;
        private bool mSharingEnabled = true;
        private bool mIsRecording = false;
        private bool mHandUp = false;
        private string mCaption = string.Empty;
        private BitmapSource mContentFrame;
        /// <summary>
        /// Holds the same names as mScreenRect's keys and is edited in place, because ScreenList
        /// raises no change notice, so a new collection would never reach the view.
        /// </summary>
        private ObservableCollection<string> mScreenList = new ObservableCollection<string>();
        private string mSelectedScreen;
        private ObservableCollection<string> mRoster = new ObservableCollection<string>();

        /// <summary>
        /// The mode a call placed after the password check is made with.
        /// </summary>
        protected virtual CallModeManaged CallMode
        {
            // Only onPasswordResult reads it; a subclass can override it to dial another mode.
            get { return CallModeManaged.CallModeAudioVideo; }
        }

        /// <summary>
        /// False while a call (or the password prompt) is up: closing the window then hangs up
        /// instead. reset() and InitClearLayout allow the close.
        /// </summary>
        public bool CanClose
        {
            get { return mCanClose; }
            set { mCanClose = value; }
        }

        /// <summary>
        /// The window this is the DataContext of: notices show as toasts over it.
        /// </summary>
        public Window CallWindow
        {
            get { return mCallWindow; }
            set { mCallWindow = value; }
        }

        public string DisplayName
        {
            get { return mDisplayName; }
            set { mDisplayName = value; RaisePropertyChanged("DisplayName"); }
        }

        public string CallTime
        {
            get { return mCallTime; }
            set { mCallTime = value; RaisePropertyChanged("CallTime"); }
        }

        public bool PasswordVisible
        {
            get { return mPasswordVisible; }
            set { mPasswordVisible = value; RaisePropertyChanged("PasswordVisible"); }
        }

        public string PasswordError
        {
            get { return mPasswordError; }
            set { mPasswordError = value; RaisePropertyChanged("PasswordError"); }
        }

        public bool MicMuted
        {
            get { return mMicMuted; }
            set { mMicMuted = value; RaisePropertyChanged("MicMuted"); }
        }

        public bool CameraMuted
        {
            get { return mCameraMuted; }
            set { mCameraMuted = value; RaisePropertyChanged("CameraMuted"); }
        }

        public bool SharingEnabled
        {
            get { return mSharingEnabled; }
            // InvalidateRequerySuggested makes commands tied to CommandManager re-run CanExecute,
            // which for the share and whiteboard commands reads this flag.
            set { mSharingEnabled = value; RaisePropertyChanged("SharingEnabled"); CommandManager.InvalidateRequerySuggested(); }
        }

        public bool IsRecording
        {
            get { return mIsRecording; }
            set { mIsRecording = value; RaisePropertyChanged("IsRecording"); }
        }

        public bool HandUp
        {
            get { return mHandUp; }
            set { mHandUp = value; RaisePropertyChanged("HandUp"); }
        }

        public string Caption
        {
            get { return mCaption; }
            set { mCaption = value; RaisePropertyChanged("Caption"); }
        }

        public BitmapSource ContentFrame
        {
            get { return mContentFrame; }
            set { mContentFrame = value; RaisePropertyChanged("ContentFrame"); }
        }

        public ObservableCollection<string> ScreenList
        {
            get { return mScreenList; }
        }

        public string SelectedScreen
        {
            get { return mSelectedScreen; }
            set { mSelectedScreen = value; RaisePropertyChanged("SelectedScreen"); }
        }

        public ObservableCollection<string> Roster
        {
            get { return mRoster; }
        }

        /// <summary>
        /// FindResource throws when the key is missing, and the cast throws if the resource is not
        /// a string.
        /// </summary>
        protected static string Text(string key)
        {
            return (string)Application.Current.FindResource(key);
        }

        // ---- calls from AppUIState and the window ----

        /// <summary>
        /// The callee needs a password: the window shows the prompt; OK checks it with the server.
        /// </summary>
        public void onValidatPassword(DeviceInfo target, String callUrl)
        {
            mDevice = target;
            mCallUrl = callUrl;
            DisplayName = target.DisplayName;
            // Cleared so that a wrong-password message from an earlier attempt does not show on
            // the new prompt.
            PasswordError = string.Empty;
            PasswordVisible = true;
        }

        public void validatePassword(string password)
        {
            // The error is cleared before each new check so that only the latest result can show
            // it.
            PasswordError = string.Empty;
            NemoServiceFactory.getNemoService().restValidateCalleePassword(mDevice.Number, password);
        }

        /// <summary>
        /// True: the prompt stays up for another try (AppUIState then leaves the windows open).
        /// </summary>
        public bool onPasswordResult(bool ok)
        {
            if (ok)
            {
                PasswordVisible = false;
                // The call is placed only now; the four trailing arguments are passed empty.
                NemoServiceFactory.getNemoService().makeCall(mCallUrl, CallMode, "", "", "", "");
            }
            else
            {
                PasswordError = Text("callPasswordWrong");
            }
            // Both branches return true, so callers are always told to keep the windows open.
            return true;
        }

        public void onCalling(int callIndex, DeviceInfo device)
        {
            // Stored in AppUIState, where this class's hangup, recording, whiteboard and
            // content-sharing calls read it.
            AppUIState.getIntance().CallIndex = callIndex;
            mInCall = true;
            mDevice = device;
            DisplayName = device.DisplayName;
            PasswordVisible = false;
            // The calling text stays until startTimer replaces it with 00:00:00.
            CallTime = Text("callCalling");
        }

        public void onCallConnected(int callIndex, string vcnumber)
        {
            AppUIState.getIntance().CallIndex = callIndex;
            mInCall = true;
            // A null or empty vcnumber falls back to the callee's number, e.g. vcnumber "" with
            // device number "9001" gives "9001".
            mConfNumber = String.IsNullOrEmpty(vcnumber) ? mDevice.Number : vcnumber;
            MicMuted = DataManager.GetInstance().InCallMicMute;
            // The camera button shows muted when no camera exists, even if the user never muted
            // it.
            CameraMuted = DataManager.GetInstance().InCallVideoMute || DataManager.GetInstance().NoCameraAvailable;
            // Only the microphone state is pushed to the engine here; the camera flag just sets
            // the button state.
            NemoServiceFactory.getNemoService().SetMicMute(MicMuted);
        }

        public void onCallUrlInfo(CallUrlInfoResponse urlInfo, RestAPIResults result)
        {
            log.Info("onCallUrlInfo during the call, result: " + result);
        }

        public void startTimer()
        {
            mCallDuration = TimeSpan.Zero;
            CallTime = mCallDuration.ToString(@"hh\:mm\:ss");
            mCallTimer = new DispatcherTimer();
            mCallTimer.Interval = TimeSpan.FromSeconds(1);
            // Ticks run on the dispatcher thread, so CallTime can be set directly; after 3725
            // ticks it reads "01:02:05".
            mCallTimer.Tick += (s, e) =>
            {
                mCallDuration = mCallDuration.Add(TimeSpan.FromSeconds(1));
                CallTime = mCallDuration.ToString(@"hh\:mm\:ss");
            };
            mCallTimer.Start();
        }

        private void stopTimer()
        {
            // Does nothing when no timer runs, so reset can call it more than once.
            if (mCallTimer != null)
            {
                mCallTimer.Stop();
                mCallTimer = null;
            }
        }

        /// <summary>
        /// The call ended (engine reason) or media is blocked ("MediaUdpBlock"). True: close the
        /// window; the main window (or login for a guest) comes back through onCallErrorClean.
        /// On a UDP block the notice is shown and the call is hung up; its end closes the window.
        /// </summary>
        public bool reset(string reason)
        {
            log.Info("reset reason: " + reason);
            // Calling Equals on the literal means a null reason simply fails the test instead of
            // throwing.
            if ("MediaUdpBlock".Equals(reason))
            {
                AppUIState.getIntance().popupNotify(Text("callUdpBlock"), mCallWindow);
                NemoServiceFactory.getNemoService().hangup(AppUIState.getIntance().CallIndex, reason);
                return false;
            }

            stopTimer();
            mInCall = false;
            // Set before onCallErrorClean so that any window close it brings about is allowed
            // instead of being turned into a hangup.
            mCanClose = true;
            AppUIState.getIntance().onCallErrorClean();
            return true;
        }

        public void onUpdateScreenList(Dictionary<String, Rectangle> allScreenRect)
        {
            // The dictionary is kept by reference, so later lookups see whatever the caller's
            // instance holds.
            mScreenRect = allScreenRect;
            // Adds new names, then removes vanished ones, then fixes the selection: with [A, B]
            // listed and keys {B, C}, the list becomes [B, C] and a selected A moves to B.
            foreach (String name in allScreenRect.Keys)
            {
                if (!mScreenList.Contains(name))
                {
                    mScreenList.Add(name);
                }
            }
            // Walks backwards so that RemoveAt does not shift entries not yet checked.
            for (int i = mScreenList.Count - 1; i >= 0; i--)
            {
                if (!allScreenRect.ContainsKey(mScreenList[i]))
                {
                    mScreenList.RemoveAt(i);
                }
            }
            if (mSelectedScreen == null || !allScreenRect.ContainsKey(mSelectedScreen))
            {
                // An empty screen list leaves no selection, which makes a screen share skip
                // choosing a screen.
                SelectedScreen = mScreenList.Count > 0 ? mScreenList[0] : null;
            }
        }

        /// <summary>
        /// Starts sending content of the given UIDualStreamSharingType (0, the server's request, is
        /// the screen). AppUIState starts the source when the engine reports DualStream_Start.
        /// </summary>
        public void shareContentExecute(object type)
        {
            // Convert.ToInt32 takes the enum itself or a boxed number or numeric string from a
            // command parameter, e.g. "0" gives the screen type.
            UIDualStreamSharingType sharingType = (UIDualStreamSharingType)Convert.ToInt32(type);
            AppUIState ui = AppUIState.getIntance();

            if (sharingType == UIDualStreamSharingType.Screen)
            {
                // Without a known selection the screen is not set, yet the stream is still started
                // below.
                if (mSelectedScreen != null && mScreenRect.ContainsKey(mSelectedScreen))
                {
                    ui.setContentSharingScreen(mSelectedScreen);
                    NemoServiceFactory.getNemoService().setSeleteScreenRect(mScreenRect[mSelectedScreen]);
                }
            }
            else if (sharingType == UIDualStreamSharingType.Camera)
            {
                // Cleared first so that an empty link afterwards means nothing was picked: the
                // camera window's OK sets it, while Cancel or closing leaves it empty.
                ui.SharingLocalCameraLink = String.Empty;
                ui.OpenSharingCameraSettingWindow();
                if (ui.SharingLocalCameraLink.Length == 0)
                {
                    return;
                }
            }
            else if (sharingType == UIDualStreamSharingType.MediaLocal)
            {
                OpenFileDialog dlg = new OpenFileDialog();
                // ShowDialog returns a nullable bool, so both false and null count as cancelled.
                if (dlg.ShowDialog() != true)
                {
                    return;
                }
                ui.MediaSharingFilePath = dlg.FileName;
                ui.MediaSharingFileName = Path.GetFileName(dlg.FileName);
            }

            // Recorded before dualStreamStart so that the type is known once the engine reports
            // the stream started.
            ui.UIDualStreamSharingType = sharingType;
            NemoServiceFactory.getNemoService().dualStreamStart(ui.CallIndex, ui.DualStreamMode, DualStreamTypeManaged.DualStreamType_Sender);
        }

        public void onContentFrameReady(BitmapSource bs)
        {
            ContentFrame = bs;
        }

        public void ClearContentFrame()
        {
            ContentFrame = null;
        }

        // ---- in-call state the window is told ----

        public void onRecordingStateChanged(RecordStateChangedManaged info)
        {
            // Any state other than started counts as not recording.
            IsRecording = (info.state == RecordStateManaged.RECORD_STATE_STARTED);
        }

        public void onRecordingStateNotification(RecordStateNotifyManaged info)
        {
            if (info.isStart)
            {
                AppUIState.getIntance().popupNotify(Text("callRecordingByOther"), mCallWindow);
            }
        }

        public void onConfMgmtStateChanged(ConfMgmtInfoManaged info)
        {
            // Acts only when the host mutes a user who is not muted; an unmute from the host
            // changes nothing here.
            if (info.isMute && !MicMuted)
            {
                MicMuted = true;
                DataManager.GetInstance().InCallMicMute = true;
                NemoServiceFactory.getNemoService().SetMicMute(true);
                AppUIState.getIntance().popupNotify(Text("callMutedByHost"), mCallWindow);
            }
        }

        /// <summary>
        /// The server asks to start or stop recording.
        /// </summary>
        public void RecordControl(bool isStart)
        {
            // Toggles only on a mismatch, e.g. a start request while already recording does
            // nothing; starting goes through the authorization chain.
            if (isStart != IsRecording)
            {
                RecordExecute();
            }
        }

        public void onRestRecordAuthResult(RecordAuthor recordAuthor, RestAPIResults result)
        {
            // All three checks must hold; a success with a null or unauthorized author still shows
            // the callRecordNoAuth notice.
            if (result == RestAPIResults.REST_API_SUCCESS && recordAuthor != null && recordAuthor.authorize)
            {
                mRecordingUrl = recordAuthor.recordingUrl;
                NemoServiceFactory.getNemoService().restCheckChargeStorage(mRecordingUrl);
            }
            else
            {
                AppUIState.getIntance().popupNotify(Text("callRecordNoAuth"), mCallWindow);
            }
        }

        public void onRestChargeStorageResult(ChargeStorage chargeStorage, RestAPIResults result)
        {
            // Recording starts only with available storage; the index and URL come from AppUIState
            // and the earlier authorization.
            if (result == RestAPIResults.REST_API_SUCCESS && chargeStorage != null && chargeStorage.available)
            {
                NemoServiceFactory.getNemoService().requestStartRecording(AppUIState.getIntance().CallIndex, mRecordingUrl, false);
            }
            else
            {
                AppUIState.getIntance().popupNotify(Text("callRecordNoStorage"), mCallWindow);
            }
        }

        public void onCaptionNotify(CaptionNotify caption)
        {
            Caption = caption.content;
        }

        public void onRosterChanged(RosterInfoManaged rosterInfo)
        {
            // Rebuilt from scratch on every change, listing one device name per roster entry in
            // the map's enumeration order.
            mRoster.Clear();
            foreach (var pair in rosterInfo.elementsMap)
            {
                mRoster.Add(pair.Value.deviceName);
            }
        }

        public void HandsDown()
        {
            // Only local state changes; unlike HandsExecute, no request is sent.
            HandUp = false;
        }

        // ---- the user's actions ----

        public ICommand HangUp
        {
            get { return new RelayCommand(HangUpExecute); }
        }

        /// <summary>
        /// Ends the call; with no call yet (password prompt) the window closes and the main window
        /// comes back.
        /// </summary>
        public void HangUpExecute()
        {
            // mInCall is false during the password prompt, when there is no call for the engine to
            // end.
            if (mInCall)
            {
                NemoServiceFactory.getNemoService().hangup(AppUIState.getIntance().CallIndex, "");
            }
            else
            {
                mCanClose = true;
                AppUIState.getIntance().onCallErrorClean();
            }
        }

        public ICommand MuteMic
        {
            get { return new RelayCommand(MuteMicExecute); }
        }

        private void MuteMicExecute()
        {
            MicMuted = !MicMuted;
            // Stored in DataManager so that onCallConnected can restore it on the next connection.
            DataManager.GetInstance().InCallMicMute = MicMuted;
            NemoServiceFactory.getNemoService().SetMicMute(MicMuted);
        }

        public ICommand MuteCamera
        {
            get { return new RelayCommand(MuteCameraExecute); }
        }

        private void MuteCameraExecute()
        {
            CameraMuted = !CameraMuted;
            DataManager.GetInstance().InCallVideoMute = CameraMuted;
            NemoServiceFactory.getNemoService().SetVideoMute(CameraMuted);
            if (CameraMuted)
            {
                // Only the main capture is stopped, so a camera shared through the second capture
                // ordinal keeps running.
                NemoServiceFactory.getNemoService().StopCamera(VideoCaptureOrdinalManaged.CAP_ORDINAL_MAIN);
            }
            else
            {
                NemoServiceFactory.getNemoService().StartCamera(VideoCaptureOrdinalManaged.CAP_ORDINAL_MAIN);
            }
        }

        public ICommand ShareScreen
        {
            // The CanExecute lambdas read the field, so all share and whiteboard commands follow
            // SharingEnabled.
            get { return new RelayCommand(() => shareContentExecute(UIDualStreamSharingType.Screen), () => mSharingEnabled); }
        }

        public ICommand ShareCamera
        {
            get { return new RelayCommand(() => shareContentExecute(UIDualStreamSharingType.Camera), () => mSharingEnabled); }
        }

        public ICommand ShareMediaFile
        {
            get { return new RelayCommand(() => shareContentExecute(UIDualStreamSharingType.MediaLocal), () => mSharingEnabled); }
        }

        public ICommand Whiteboard
        {
            get { return new RelayCommand(WhiteboardExecute, () => mSharingEnabled); }
        }

        /// <summary>
        /// Opens a whiteboard the size of the primary screen; the whiteboard window opens when the
        /// channel reports it (onWhiteboardOpened).
        /// </summary>
        private void WhiteboardExecute()
        {
            // Sends a new id each time, plus the primary screen size in device-independent units,
            // truncated: a 1920-pixel-wide screen at 125% scaling gives width 1536.
            string data = JsonConvert.SerializeObject(new
            {
                id = Guid.NewGuid().ToString(),
                width = (int)SystemParameters.PrimaryScreenWidth,
                height = (int)SystemParameters.PrimaryScreenHeight
            });
            NemoServiceFactory.getNemoService().startWhiteboard(AppUIState.getIntance().CallIndex, data);
        }

        /// <summary>
        /// The receive mode for content (the index of its UILayoutContentRecvMode); a new mode asks
        /// for the streams it lays out at once.
        /// </summary>
        public int ContentRecvMode
        {
            get { return (int)DataManager.GetInstance().ContentRecvLayoutMode; }
            // Bound as an index: index 1 stores the enum member with value 1, and the window
            // layout is reapplied at once.
            set { DataManager.GetInstance().ContentRecvLayoutMode = (UILayoutContentRecvMode)value; AppUIState.getIntance().SetCallWindowLayoutMode(); }
        }

        public ICommand LayoutMode
        {
            get { return new RelayCommand(LayoutModeExecute); }
        }

        private void LayoutModeExecute()
        {
            // Flips gallery mode and applies it straight away.
            DataManager.GetInstance().IsLayoutIsGalleryMode = !DataManager.GetInstance().IsLayoutIsGalleryMode;
            AppUIState.getIntance().SetCallWindowLayoutMode();
        }

        public ICommand Statistics
        {
            get { return new RelayCommand(() => AppUIState.getIntance().OpenCallStatisticWindow()); }
        }

        public ICommand Settings
        {
            get { return new RelayCommand(SettingsExecute); }
        }

        private void SettingsExecute()
        {
            AppUIState.getIntance().SetCallWindowEnableStatus(false);
            AppUIState.getIntance().OpenSettingWindow();
        }

        public ICommand Record
        {
            get { return new RelayCommand(RecordExecute); }
        }

        private void RecordExecute()
        {
            // Stopping reuses the URL kept from the authorization; starting begins the
            // authorization chain instead.
            if (IsRecording)
            {
                NemoServiceFactory.getNemoService().requestStopRecording(AppUIState.getIntance().CallIndex, mRecordingUrl);
            }
            else
            {
                NemoServiceFactory.getNemoService().restCheckRecordAuth(mConfNumber);
            }
        }

        public ICommand Hands
        {
            get { return new RelayCommand(HandsExecute); }
        }

        private void HandsExecute()
        {
            if (HandUp)
            {
                NemoServiceFactory.getNemoService().restHandsdown(mConfNumber);
            }
            else
            {
                NemoServiceFactory.getNemoService().restHandsup(mConfNumber);
            }
            // Flipped as soon as the request is sent, without waiting for a reply.
            HandUp = !HandUp;
        }
    }
}
