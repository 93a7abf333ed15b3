/*
 * Lets the user pick the microphone and speaker and shows a live microphone level. Init reads the
 * settings from AppUIState and fills both device combo boxes while isInitSelectChanged is true, so
 * the selection handlers do not act. It then starts a native capture test and a 100 ms timer that
 * pushes the peak level to AudioInputPB through the UI dispatcher; UnInit stops both. For profile
 * and device-change callbacks, the saved device is chosen again when it is still present;
 * otherwise the first device with the communications role is chosen and saved. A user selection
 * chooses the device through the Nemo service and writes the updated settings back to AppUIState.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Threading;
using System.Timers;

using log4net;

using VellaLix.Service.Types;
using VellaLix.Service;
using VellaLix.Module.RestAPI;

using FenmeVex.ViewModel;

using WinRTCSDK;

namespace FenmeVex.View
{
    /// <summary>
    /// SettingsAudioSetPage.xaml 的交互逻辑
    /// </summary>
    public partial class SettingsAudioSetPage : Page
    {
        private static ILog log = LogManager.GetLogger(typeof(SettingsAudioSetPage).Name);

        /// <summary>
        /// Working copy of the settings; each entry point re-reads it from AppUIState, and
        /// SetAppSettingsInfo writes it back.
        /// </summary>
        private DBAppSettingsInfo mAppSettngsInfo = new DBAppSettingsInfo();

        /// <summary>
        /// Combo items are added in array order, so a combo SelectedIndex indexes these arrays
        /// directly; each list method refreshes them from the service.
        /// </summary>
        private MediaDevInfoManaged[] audioInDeviceList;
        private MediaDevInfoManaged[] audioOutDeviceList;

        /// <summary>
        /// True while code fills the combo boxes, so the SelectionChanged handlers skip choosing
        /// and saving a device. It starts true so selections made before Init are ignored as well.
        /// </summary>
        private bool isInitSelectChanged = true;

        private System.Timers.Timer mAudioInputTimer;

        public SettingsAudioSetPage()
        {
            InitializeComponent();
        }


        public void Init()
        {
            mAppSettngsInfo = AppUIState.getIntance().AppSettingsInfo;

            // Filling the lists sets SelectedIndex, which raises SelectionChanged; the flag keeps
            // those programmatic selections from being saved as user choices.
            isInitSelectChanged = true;
            InitAudioInDeviceList();
            InitAudioOutDeviceList();
            isInitSelectChanged = false;

            // Starts native capture so that GetCapturePeakMeter has a level for the timer to show.
            NativeMedia.GetInstance().StartAudioCaptureTest();


            // System.Timers.Timer raises Elapsed on a thread-pool thread, so the handler posts its
            // UI update to the dispatcher; 100 ms gives about ten level updates per second.
            mAudioInputTimer = new System.Timers.Timer();
            mAudioInputTimer.Elapsed += new ElapsedEventHandler(OnAudioInputTimerEvent);
            mAudioInputTimer.Interval = 100;
            mAudioInputTimer.AutoReset = true;
            mAudioInputTimer.Enabled = true;
            mAudioInputTimer.Start();
        }

        public void UnInit()
        {
            // Nulling the timer lets a later call skip this block; the capture is stopped every
            // time.
            if (mAudioInputTimer != null)
            {
                mAudioInputTimer.Stop();
                mAudioInputTimer.Close();
                mAudioInputTimer = null;
            }
            NativeMedia.GetInstance().StopAudioCapture("",false);
        }

        /// <summary>
        /// After a profile change, reloads the settings and applies the saved microphone and
        /// speaker again, falling back as the Check methods do.
        /// </summary>
        public void onUserProfileChanged(UserProfile profile)
        {
            mAppSettngsInfo = AppUIState.getIntance().AppSettingsInfo;

            CheckAudioInDevice();
            CheckAudioOutDevice();
        }

        public void onMediaDeviceChanged(MediaDevTypeManaged type, MediaDevEventManaged evt)
        {
            log.Info("onMediaDeviceChanged type: " + type.ToString() + ", evt:" + evt.ToString());

            mAppSettngsInfo = AppUIState.getIntance().AppSettingsInfo;

            // Only audio input and output events matter here; other device types return before any
            // settings are read or changed.
            if (type != MediaDevTypeManaged.MEDIA_DEV_AUDIO_IN &&
                type != MediaDevTypeManaged.MEDIA_DEV_AUDIO_OUT)
            {
                return;
            }

            // On removal the check keeps the saved device when it is still present, else falls
            // back to the device with the communications role and saves it.
            if (evt == MediaDevEventManaged.MEDIA_DEV_REMOVED)
            {
                switch (type)
                {
                    case MediaDevTypeManaged.MEDIA_DEV_AUDIO_IN:
                        CheckAudioInDevice();
                        break;
                    case MediaDevTypeManaged.MEDIA_DEV_AUDIO_OUT:
                        CheckAudioOutDevice();
                        break;
                    default:
                        break;
                }
                SetAppSettingsInfo();
            }

            // The rebuild below selects combo items in code, so the handlers must not treat those
            // selections as user choices.
            isInitSelectChanged = true;

            switch (type)
            {
                case MediaDevTypeManaged.MEDIA_DEV_AUDIO_IN:
                    InitAudioInDeviceList();                
                    // A microphone is back after the level bar was hidden for want of one.
                    if (AudioInputPB.Visibility == Visibility.Collapsed && audioInDeviceList.Length > 0)
                    {
                        AudioInputPB.Visibility = Visibility.Visible;
                        // Init rebuilds both lists, restarts the capture test and creates a new
                        // level timer; it also clears isInitSelectChanged itself.
                        Init();
                    }
                    break;
                case MediaDevTypeManaged.MEDIA_DEV_AUDIO_OUT:
                    InitAudioOutDeviceList();
                    break;
                default:
                    break;
            }

            isInitSelectChanged = false;
        }

        /// <summary>
        /// Queries the input devices again and chooses the one whose symbolic link equals the saved
        /// audioInID, without saving. If none matches, it chooses the first device with the
        /// communications role, stores its link and saves. For example, saved "A" with devices [B
        /// (communications), C] chooses and saves B. If no device has the role, nothing is chosen.
        /// An empty list hides the level bar and stops the timer and capture through UnInit.
        /// </summary>
        private void CheckAudioInDevice()
        {
            audioInDeviceList = NemoServiceFactory.getNemoService().GetMediaDevList(MediaDevTypeManaged.MEDIA_DEV_AUDIO_IN);

            int i = 0;
            Boolean isFindAudioIn = false;
            ChooseDevParamManaged mChooseDevParam = new ChooseDevParamManaged();
            if (audioInDeviceList.Length > 0)
            {
                for (i = 0; i < audioInDeviceList.Length; i++)
                {
                    if (audioInDeviceList[i].symbolicLink.Equals(mAppSettngsInfo.audioInID))
                    {
                        isFindAudioIn = true;
                        mChooseDevParam.devType = MediaDevTypeManaged.MEDIA_DEV_AUDIO_IN;
                        mChooseDevParam.symbolicLink = audioInDeviceList[i].symbolicLink;
                        NemoServiceFactory.getNemoService().ChooseMediaDev(mChooseDevParam);
                        break;
                    }
                }
                if (!isFindAudioIn)//没有设置过
                {
                    for (i = 0; i < audioInDeviceList.Length; i++)
                    {
                        if (audioInDeviceList[i].audioDevInfo.bCommunicationsRole == true)
                        {
                            mAppSettngsInfo.audioInID = audioInDeviceList[i].symbolicLink;
                            mChooseDevParam.devType = MediaDevTypeManaged.MEDIA_DEV_AUDIO_IN;
                            mChooseDevParam.symbolicLink = audioInDeviceList[i].symbolicLink;
                            NemoServiceFactory.getNemoService().ChooseMediaDev(mChooseDevParam);
                            SetAppSettingsInfo();
                            break;
                        }
                    }
                }
            }
            else
            {
                AudioInputPB.Visibility = Visibility.Collapsed;
                UnInit();
            }
        }

        /// <summary>
        /// Mirrors CheckAudioInDevice for output devices, using audioOutID. An empty list does
        /// nothing here, because there is no output level bar to hide.
        /// </summary>
        private void CheckAudioOutDevice()
        {
            audioOutDeviceList = NemoServiceFactory.getNemoService().GetMediaDevList(MediaDevTypeManaged.MEDIA_DEV_AUDIO_OUT);

            int i = 0;
            Boolean isFindAudioOut = false;
            ChooseDevParamManaged mChooseDevParam = new ChooseDevParamManaged();

            isFindAudioOut = false;
            if (audioOutDeviceList.Length > 0)
            {
                for (i = 0; i < audioOutDeviceList.Length; i++)
                {
                    if (audioOutDeviceList[i].symbolicLink.Equals(mAppSettngsInfo.audioOutID))
                    {
                        isFindAudioOut = true;
                        mChooseDevParam.devType = MediaDevTypeManaged.MEDIA_DEV_AUDIO_OUT;
                        mChooseDevParam.symbolicLink = audioOutDeviceList[i].symbolicLink;
                        NemoServiceFactory.getNemoService().ChooseMediaDev(mChooseDevParam);
                        break;
                    }
                }
                if (!isFindAudioOut)//没有设置过
                {
                    for (i = 0; i < audioOutDeviceList.Length; i++)
                    {
                        if (audioOutDeviceList[i].audioDevInfo.bCommunicationsRole == true)
                        {
                            mAppSettngsInfo.audioOutID = audioOutDeviceList[i].symbolicLink;
                            mChooseDevParam.devType = MediaDevTypeManaged.MEDIA_DEV_AUDIO_OUT;
                            mChooseDevParam.symbolicLink = audioOutDeviceList[i].symbolicLink;
                            NemoServiceFactory.getNemoService().ChooseMediaDev(mChooseDevParam);
                            SetAppSettingsInfo();
                            break;
                        }
                    }
                }
            }


        }


        /// <summary>
        /// Rebuilds the microphone combo for display only; it neither chooses a device in the
        /// service nor saves anything. Selection starts at 0, moves to the saved audioInID if
        /// present, or else to the first communications-role device. For example, devices [X, Y
        /// (communications)] with saved Z select index 1. An empty list leaves the combo empty.
        /// </summary>
        private void InitAudioInDeviceList()
        {
            audioInDeviceComboBox.Items.Clear();

            audioInDeviceList = NemoServiceFactory.getNemoService().GetMediaDevList(MediaDevTypeManaged.MEDIA_DEV_AUDIO_IN);

            if (audioInDeviceList.Length <= 0)
            {
                log.Info("InitAudioInDeviceList audioInDeviceList is null");
                return;
            }

            int i = 0;
            for (i = 0; i < audioInDeviceList.Length; i++)
            {
                audioInDeviceComboBox.Items.Add(new CameraListItem(audioInDeviceList[i]));
            }

            if (i >= 0)
            {
                Boolean isFindItem = false;
                audioInDeviceComboBox.SelectedIndex = 0;
                for (int j = 0; j < audioInDeviceList.Length; j++)
                {
                    if (audioInDeviceList[j].symbolicLink.Equals(mAppSettngsInfo.audioInID))
                    {
                        isFindItem = true;
                        audioInDeviceComboBox.SelectedIndex = j;
                        break;
                    }
                }
                if (!isFindItem)//没有设置过
                {
                    for (int j = 0; j < audioInDeviceList.Length; j++)
                    {
                        if (audioInDeviceList[j].audioDevInfo.bCommunicationsRole == true)
                        {
                            audioInDeviceComboBox.SelectedIndex = j;
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same display-only rebuild for speakers, matched against audioOutID.
        /// </summary>
        private void InitAudioOutDeviceList()
        {
            audioOutDeviceComboBox.Items.Clear();

            audioOutDeviceList = NemoServiceFactory.getNemoService().GetMediaDevList(MediaDevTypeManaged.MEDIA_DEV_AUDIO_OUT);

            if (audioOutDeviceList.Length <= 0)
            {
                log.Info("InitAudioInDeviceList audioOutDeviceList is null");
                return;
            }

            int i = 0;

            for (i = 0; i < audioOutDeviceList.Length; i++)
            {
                audioOutDeviceComboBox.Items.Add(new CameraListItem(audioOutDeviceList[i]));
            }

            if (i >= 0)
            {
                Boolean isFindItem = false;
                audioOutDeviceComboBox.SelectedIndex = 0;
                for (int j = 0; j < audioOutDeviceList.Length; j++)
                {
                    if (audioOutDeviceList[j].symbolicLink.Equals(mAppSettngsInfo.audioOutID))
                    {
                        isFindItem = true;
                        audioOutDeviceComboBox.SelectedIndex = j;
                        break;
                    }
                }
                if (!isFindItem)//没有设置过
                {
                    for (int j = 0; j < audioOutDeviceList.Length; j++)
                    {
                        if (audioOutDeviceList[j].audioDevInfo.bCommunicationsRole == true)
                        {
                            audioOutDeviceComboBox.SelectedIndex = j;
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Handles a user's microphone pick. Index -1 appears while Items.Clear empties the combo,
        /// and programmatic picks come with the flag set; both are skipped. Otherwise the device is
        /// chosen in the service and its link is saved as audioInID.
        /// </summary>
        private void audioInDeviceComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ChooseDevParamManaged mChooseDevParam = new ChooseDevParamManaged();

            int bInSelectIndex = this.audioInDeviceComboBox.SelectedIndex;
            if (bInSelectIndex < 0 || this.isInitSelectChanged == true)
            {
                return;
            }

            if (bInSelectIndex <= audioInDeviceList.Length)
            {
                mChooseDevParam.devType = MediaDevTypeManaged.MEDIA_DEV_AUDIO_IN;
                mChooseDevParam.symbolicLink = audioInDeviceList[bInSelectIndex].symbolicLink;
                NemoServiceFactory.getNemoService().ChooseMediaDev(mChooseDevParam);
                mAppSettngsInfo.audioInID = audioInDeviceList[bInSelectIndex].symbolicLink;
                SetAppSettingsInfo();
            }
        }

        /// <summary>
        /// Handles a user's speaker pick the same way, and also starts ring playback of a wave file
        /// once the new output has been chosen.
        /// </summary>
        private void audioOutDeviceComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ChooseDevParamManaged mChooseDevParam = new ChooseDevParamManaged();

            int bOutSelectIndex = this.audioOutDeviceComboBox.SelectedIndex;
            if (bOutSelectIndex < 0 || this.isInitSelectChanged == true)
            {
                return;
            }

            if (bOutSelectIndex <= audioOutDeviceList.Length)
            {
                mChooseDevParam.devType = MediaDevTypeManaged.MEDIA_DEV_AUDIO_OUT;
                mChooseDevParam.symbolicLink = audioOutDeviceList[bOutSelectIndex].symbolicLink;
                NemoServiceFactory.getNemoService().ChooseMediaDev(mChooseDevParam);

                mAppSettngsInfo.audioOutID = audioOutDeviceList[bOutSelectIndex].symbolicLink;
                NemoServiceFactory.getNemoService().StartPlayRing("C:\\Windows\\Media\\Speech Sleep.wav", 1);

                SetAppSettingsInfo();
            }
        }

        /// <summary>
        /// Assigns the whole working copy to AppUIState.AppSettingsInfo; what the setter does with
        /// it happens there.
        /// </summary>
        private void SetAppSettingsInfo()
        {
            AppUIState.getIntance().AppSettingsInfo = mAppSettngsInfo;
        }

        /// <summary>
        /// Runs on the timer's thread, so the progress bar update is posted with BeginInvoke,
        /// because WPF controls may only be touched on their dispatcher thread. The peak is scaled
        /// by 100, so 0.42 sets Value to 42.
        /// </summary>
        private void OnAudioInputTimerEvent(Object source, ElapsedEventArgs e)
        {
            AppUIState.getIntance().AppDispatcher.BeginInvoke((Action)delegate
            {
                AudioInputPB.Value = NativeMedia.GetInstance().GetCapturePeakMeter() * 100;
            });
        }
    }
}
