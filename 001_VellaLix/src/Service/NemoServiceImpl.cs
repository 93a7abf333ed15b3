/*
 * Sits between the UI and the calling stack: a native RTC engine, a native media layer, a REST
 * client, a local database and managers for push access, logs, content sharing and the whiteboard.
 * The constructor builds these parts in dependency order, tunes the engine for the device type and
 * connects the media layer's render views to the engine's layout. Most UI-facing methods forward
 * to one part; a few drive several at once, such as logout, proxy setup and config changes pushed
 * to the engine. Engine and media events return through the callback interfaces and go to the UI
 * observer, the media layer or the REST client. The current call index and a whiteboard ownership
 * flag are shared by UI calls and callbacks.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows;
using log4net;
using WinRTCSDK;
using VellaLix.Module.Log;
using VellaLix.Module.DataCenter;
using VellaLix.Module.RestAPI;
using VellaLix.Module.WebSocket;
using VellaLix.Utils.Common;
using VellaLix.Service.Types;

using VellaLix.Module.ContentMgr;
using VellaLix.Module.ContentRecv;


namespace VellaLix.Service
{
    /// <summary>
    /// Receives events from the RTC engine (IWinRTCSDKCallbacks) and the media layer
    /// (INativeMediaCallbacks), and serves the UI through IGalvelioService, so the same instance is
    /// both caller and callee of both native layers.
    /// </summary>
    internal class NemoServiceImpl : IGalvelioService, IWinRTCSDKCallbacks, INativeMediaCallbacks
    {
        private RestAPI mRestAPI;
        private ContentMgr mContentMgr;
        /// <summary>
        /// Owns the push-server connection; outgoing call signaling from the engine is sent through
        /// it.
        /// </summary>
        private AccessMgr mAccessMgr;
        private WinRTCSDK.WinRTCSDK mRTCSDK;
        private LogUploader mLogMgr;
        private ContentReceiver mContentReceiver;
        private NativeMedia mNativeMedia;
        /// <summary>
        /// Either a real database under the app data path or FakeDatabase for the APPSDK device
        /// type; every db* method goes through this interface without checking which one it is.
        /// </summary>
        private IDatabaseMgr mDbMgr;
        /// <summary>
        /// Receives almost every engine and media event after this class has done its own routing.
        /// </summary>
        private INemoServiceObserver mUIObserver;
        private WhiteboardMgr mWhiteboardMgr;
        /// <summary>
        /// True from startWhiteboard until stopWhiteboard; passed with every whiteboard state event
        /// so the whiteboard manager can tell a board this side opened from one a peer opened.
        /// </summary>
        private bool mWhiteboardOpenBySelf;
        /// <summary>
        /// Set once in the constructor and later read only to choose where enableBestMicSelect
        /// looks for its settings file.
        /// </summary>
        private WinDeviceType mWinDeviceType = WinDeviceType.PC_CLIENT;
        /// <summary>
        /// "BRUCE" for the BRUCE device type and "DESK" for every other type; sent as the local URL
        /// type on each outgoing call and also used as the BRUCE test in getAllScreenInfo and
        /// setDeviceConfig.
        /// </summary>
        private string mLocalCallUrlType = "";
        /// <summary>
        /// Index of the active call, or -1 before any call. Set by makeCall from prepareCall and by
        /// onCallStateChanged on CALL_SETUP. Read by dropCall and by the mic and video mute
        /// methods.
        /// </summary>
        private int mCallIndex = -1;

        /// <summary>
        /// bDevEnv picks the environment for the whole process through GlobalDefs, and
        /// winClientType decides the database type, the engine system type, the audio feature
        /// flags, the frame rate and the codec framework.
        /// </summary>
        public NemoServiceImpl(INemoServiceObserver nemoObServer, string appDataPath,bool bDevEnv, 
            WinDeviceType winClientType)
        {
            // Set before any manager is built, so every constructor below that reads GlobalDefs
            // sees this run's environment.
            GlobalDefs.IsProductionEnv = !bDevEnv;

            this.mWinDeviceType = winClientType;
            this.mLocalCallUrlType = (winClientType == WinDeviceType.BRUCE) ? "BRUCE" : "DESK";

            mUIObserver = nemoObServer;

            // The APPSDK type never uses appDataPath for storage here, because FakeDatabase takes
            // no path.
            if (WinDeviceType.APPSDK == winClientType)
            {
                mDbMgr = new FakeDatabase();
            }
            else
            {
                mDbMgr = new DatabaseMgr(mUIObserver,appDataPath);
            }

            // RestAPI has to be built before the managers below, since each of them takes it as a
            // constructor argument.
            mRestAPI = new RestAPI(mUIObserver, mDbMgr,winClientType);

            mLogMgr = new LogUploader(mRestAPI, mUIObserver,appDataPath, winClientType);
            mContentMgr = new ContentMgr(mRestAPI, mUIObserver);
            mContentReceiver = new ContentReceiver(mRestAPI, mUIObserver);
            mWhiteboardMgr = new WhiteboardMgr(mRestAPI, mUIObserver,winClientType);
            // AccessMgr comes last because it needs the log uploader and the database built above.
            mAccessMgr = new AccessMgr(mRestAPI, mLogMgr, mDbMgr, mUIObserver, winClientType);


            // Startup parameters for the engine. The fixed strings describe every host as a PC
            // whatever the device type; only sysType and the debug folder change with the inputs.
            WinRTCSDKParamManaged param = new WinRTCSDKParamManaged();
            param.logpath = ".";
            param.logLevel = (int)LogLevelManaged.LOG_LEVEL_DEBUG;

            // The engine's system type follows the device type: BRUCE maps to station, APPSDK maps
            // to app SDK, and PC_CLIENT or any other type falls back to the plain Windows app.
            switch (winClientType)
            {
                case WinDeviceType.BRUCE:
                    param.sysType = (Int32)SysTypeManaged.WINDOWS_STATION;
                    break;
                case WinDeviceType.APPSDK:
                    param.sysType = (Int32)SysTypeManaged.WINDOWS_APP_SDK;
                    break;
                default:
                    param.sysType = (Int32)SysTypeManaged.WINDOWS_APP;
                    break;
            }

            param.nemoMachineType = "PC";
            param.deviceModel  = "PC";
            param.osVersion  = Environment.OSVersion.VersionString;
            param.swVersion  = "1";
            param.hwVersion  = "PC";
            param.mpDebugFodler = "";

            // The engine's debug folder is set only in a development environment, where it is the
            // app data path; in production it stays empty.
            if(!GlobalDefs.IsProductionEnv)
                param.mpDebugFodler = appDataPath;

            param.mpDebugMask = (uint)0;
            param.recordingStorageFolder = ".";
            param.sdkFolder = ".";


            // 创建WinRTCSDK对象
            mRTCSDK = new WinRTCSDK.WinRTCSDK(param, this,SdkLog.log);
            // Called after the engine exists, since these setters act on the instance; the
            // engine's own content sharing is switched off here, while the dual-stream support
            // turned on next is what dualStreamStart depends on.
            mRTCSDK.setContentSupport(false);  // 启用共享。默认为true。
            mRTCSDK.setAudioLpbSupported(true);
            mRTCSDK.setDualStreamSupport(true);


            // The audio feature bit mask differs by device: 862 for BRUCE and 990 for the others.
            // The two values differ only in the bit worth 128, since 990 - 128 = 862;
            // EnabelExternalMediaInput clears that same bit later.
            uint audioFeatureFlags = 0;
            if (winClientType == WinDeviceType.BRUCE)
            {
                audioFeatureFlags = 862;
                // Only BRUCE gets an audio-engine logging folder, at a fixed drive path.
                mRTCSDK.setAELoggingFolder("d:\\");
            }
            else
            {
                audioFeatureFlags = 990;
            }

            // Feature masks are passed to the engine through this call; EnabelExternalMediaInput
            // later makes the same call again and replaces these values.
            mRTCSDK.setAudioFeatures(1, audioFeatureFlags, 0);  // 启用音频3A

            //MediaProvider
            mNativeMedia = NativeMedia.GetInstance();
            // BRUCE raises the media threads' scheduling priority and uses rate 17 in place of 13
            // for the media layer's startup.
            bool bThreadMMCSSEnabled = false;
            int rtframerate = 13;
            if( winClientType == WinDeviceType.BRUCE)
            {
                bThreadMMCSSEnabled = true; //提升线程优先级
                rtframerate = 17;
            }

            // Only PC_CLIENT passes a debug video name; every other type passes null.
            string debugVideoName  = null;
            if (winClientType == WinDeviceType.PC_CLIENT)
            {
                debugVideoName  = "imgMicMuteOnVideo";
            }

            // The media layer must be started before its render pool and processor pool are read
            // below, and it gets this object as its callback target.
            mNativeMedia.Startup(this, true, rtframerate, bThreadMMCSSEnabled, debugVideoName);

            // Zero is the first value of the layout mode enum; it goes to the engine with the view
            // list below.
            LayoutModeManaged mode = 0;

            // One layout resource per view handle in the media layer's render pool, in pool order.
            // If the pool has 4 handles, the engine gets 4 resources whose viewIds match them one
            // to one, and onLayoutChanged later hands those viewIds back to the media layer.
            IntPtr[] viewIds = mNativeMedia.GetRenderPool();
            UILayoutResourceManaged[] resources = new UILayoutResourceManaged[viewIds.Length];
            for (int i = 0; i < viewIds.Length; i++)
            {
                resources[i] = new UILayoutResourceManaged();
                resources[i].viewId = viewIds[i];
            }

            mRTCSDK.setLayoutConfig(mode, resources);

            // A null pool skips the call and leaves the engine's encoder on its defaults.
            IntPtr[] pools = mNativeMedia.GetVAProcessorPool();
            if (pools != null)
            {
                mRTCSDK.setVAProcessor4Encoder(pools);
            }

            // Only BRUCE selects the MF hardware codec framework; the others leave the engine's
            // choice as it is.
            if (winClientType == WinDeviceType.BRUCE)
            {
                mRTCSDK.setHWCodecFramework(HWCodecFrameworkManaged.HWCODEC_FRAMEWORK_MF);
            }
        }

        ~NemoServiceImpl()
        {
        }

        /// <summary>
        /// Passes the mode and channel straight to the engine with no file check; a channel of -1
        /// is the default used when none is given.
        /// </summary>
        public void EnableBestMicSelect(MicArrayProcessManaged mode, int mainMicChannle = -1)
        {
            mRTCSDK.setMicArrayProcess(mode, mainMicChannle);
        }

        /// <summary>
        /// Chooses the mic array mode in this order: if the settings file exists, best-mic mode is
        /// used and its first line gives the parameter; if not, isEnable picks best-mic or plain
        /// detached, and the parameter stays -1.
        /// </summary>
        private void enableBestMicSelect(bool isEnable)
        {
            mLogger.Info("---UI--- enableBestMicSelect isEnable: " + isEnable.ToString());

            MicArrayProcessManaged mode = MicArrayProcessManaged.MicArrayProcess_DETACHED;
            int arrayProcessParam = -1;

            // The file lives in the user profile folder, or at a fixed path on drive D for BRUCE.
            string path = System.Environment.ExpandEnvironmentVariables("%USERPROFILE%") + "\\ae-best-mic-select.txt";
            if (mWinDeviceType == WinDeviceType.BRUCE)
            {
                path = "d:\\ae-best-mic-select.txt";
            }

            if (System.IO.File.Exists(path))
            {
                using (System.IO.StreamReader file = new System.IO.StreamReader(path, System.Text.Encoding.Default))
                {
                    // An empty file yields null here and leaves the parameter at -1. A first line
                    // such as " 3 " gives 3 after Trim. A line that is not a number makes
                    // int.TryParse store 0, not -1.
                    string str = file.ReadLine();
                    if (str != null)
                    {

                        int.TryParse(str.Trim(), out arrayProcessParam);
                    }
                }

                // Best-mic mode is forced whenever the file exists, even if isEnable is false.
                mode = MicArrayProcessManaged.MicArrayProcess_DETACHED_C; // DETACHED BEST MIC
                mLogger.Info("---UI--- enableBestMicSelect file (" + path + ") exist, arrayProcessParam:" + arrayProcessParam);
            }
            else
            {
                if (isEnable)
                {
                    mode = MicArrayProcessManaged.MicArrayProcess_DETACHED_C;    // DETACHED BEST MIC
                }
            }

            mRTCSDK.setMicArrayProcess(mode, arrayProcessParam);
        }


        public void setMicArrayProcess(MicArrayProcessManaged processingMode, int param)
        {
            mRTCSDK.setMicArrayProcess(processingMode, param);
        }
        /*******************camera control***************start***************/
        public bool cameraControl_GetRange(VideoCaptureOrdinalManaged ordinal, CameraControlProperty camCtrlProperty, ref int minVal, ref int maxVal, ref int step, ref int defaultVal, ref bool supportAuto)
        {
            return mNativeMedia.CameraControl_GetRange(ordinal, camCtrlProperty, ref minVal, ref maxVal, ref step, ref defaultVal, ref supportAuto);
        }

        /// <summary>
        /// Reads the current value and auto flag of one camera control property into the ref
        /// arguments.
        /// </summary>
        public bool cameraControl_GetValue(VideoCaptureOrdinalManaged ordinal, CameraControlProperty camCtrlProperty, ref int val, ref bool isAuto)
        {
            return mNativeMedia.CameraControl_GetValue(ordinal, camCtrlProperty, ref val, ref isAuto);
        }

        /// <summary>
        /// The value and auto flag go to the media layer as given, with no check against the range
        /// reported above.
        /// </summary>
        public bool cameraControl_SetValue(VideoCaptureOrdinalManaged ordinal, CameraControlProperty camCtrlProperty, int val, bool isAuto)
        {
            return mNativeMedia.CameraControl_SetValue(ordinal, camCtrlProperty, val, isAuto);
        }

        /// <summary>
        /// Same pattern as the camera control trio, but for the image properties under
        /// VideoProcAmpProperty.
        /// </summary>
        public bool cameraVideoProcAmp_GetRange(VideoCaptureOrdinalManaged ordinal, VideoProcAmpProperty procAmpProperty, ref int minVal, ref int maxVal, ref int step, ref int defaultVal, ref bool supportAuto)
        {
            return mNativeMedia.CameraVideoProcAmp_GetRange(ordinal, procAmpProperty, ref minVal, ref maxVal, ref step, ref defaultVal, ref supportAuto);
        }

        public bool cameraVideoProcAmp_GetValue(VideoCaptureOrdinalManaged ordinal, VideoProcAmpProperty procAmpProperty, ref int val, ref bool isAuto)
        {
            return mNativeMedia.CameraVideoProcAmp_GetValue(ordinal, procAmpProperty, ref val, ref isAuto);
        }

        public bool cameraVideoProcAmp_SetValue(VideoCaptureOrdinalManaged ordinal, VideoProcAmpProperty procAmpProperty, int val, bool isAuto)
        {
            return mNativeMedia.CameraVideoProcAmp_SetValue(ordinal, procAmpProperty, val, isAuto);
        }

        /******************camera control****************end****************/


        public void SetVideoMute(bool bMute)
        {
            // 对方看不到我。 
            mRTCSDK.mute(this.mCallIndex, MediaMuteTypeManaged.MEDIA_TYPE_VIDEO, bMute);
        }

        /// <summary>
        /// Starts capture on one camera through the media layer; the engine is not told here.
        /// </summary>
        public void StartCamera(VideoCaptureOrdinalManaged ordinal)
        {
            mNativeMedia.StartCamera(ordinal);
        }

        public void StopCamera(VideoCaptureOrdinalManaged ordinal)
        {
            mNativeMedia.StopCamera(ordinal);
        }

        /// <summary>
        /// Flipping applies to the local preview of the chosen camera only.
        /// </summary>
        public void SetLocalPreviewFlipping(VideoCaptureOrdinalManaged ordinal, bool flipping)
        {
            mNativeMedia.SetLocalPreviewFlipping(ordinal, flipping);
        }

        /// <summary>
        /// Maps a capture device to a stream type, such as people or content, in the media layer.
        /// </summary>
        public void SelectVideoInput(VideoStreamTypeManaged streamType, VideoCaptureOrdinalManaged videoInput)
        {
            mNativeMedia.SelectVideoInput(streamType, videoInput);
        }

        public void SetSpeakerVolume(int volume)
        {
            mLogger.Debug("---UI--- SetSpeakerVolume value is : " + volume);
            mNativeMedia.SetSpeakerVolume(volume);
        }

        public void SetSpeakerMute(bool bMute)
        {
            mNativeMedia.SetSpeakerMute(bMute);
        }

        /// <summary>
        /// Mutes audio on the call held in mCallIndex; with no call made yet, -1 is what the engine
        /// receives.
        /// </summary>
        public void SetMicMute(bool bMute)
        {
            mLogger.Debug("---UI--- SetMicMute mute is : " + bMute);
            mRTCSDK.mute(this.mCallIndex, MediaMuteTypeManaged.MEDIA_TYPE_AUDIO, bMute); //麦克静音 
        }


        /// <summary>
        /// Also applied by setDeviceConfig when a device config carries a speaker position.
        /// </summary>
        public void SetAudioSpeakerPosition(string position)
        {
            mLogger.Debug("---UI--- SetAudioSpeakerPosition position is : " + position);
            mNativeMedia.SetAudioSpeakerPosition(position);
        }

        /// <summary>
        /// The endpoint scaler is a float level kept apart from the integer volume of
        /// SetSpeakerVolume/GetSpeakerVolume.
        /// </summary>
        public float GetSpeakerEndpointVolumeScaler()
        {
            return mNativeMedia.GetSpeakerEndpointVolumeScaler();
        }

        public void SetSpeakerEndpointVolumeScaler(float level)
        {
            mNativeMedia.SetSpeakerEndpointVolumeScaler(level);
        }

        public int GetSpeakerVolume()
        {
            return mNativeMedia.GetSpeakerVolume();
        }

        public MediaDevInfoManaged[] GetMediaDevList(MediaDevTypeManaged t)
        {
            return mNativeMedia.GetDevList(t);
        }

        /// <summary>
        /// The devType and symbolicLink fields pick which device of which kind becomes active in
        /// the media layer.
        /// </summary>
        public void ChooseMediaDev(ChooseDevParamManaged chooseDevParams)
        {
            mLogger.Debug("---UI--- chooseDevParams devType: " + chooseDevParams.devType + ", symbolicLink: " + chooseDevParams.symbolicLink);
            mNativeMedia.ChooseDev(chooseDevParams);
        }

        /// <summary>
        /// Returns the WPF element in which the media layer renders the given source ID, for the UI
        /// to place.
        /// </summary>
        public FrameworkElement getVideoElement(string videoSourceId)
        {
            return mNativeMedia.GetVideoElement(videoSourceId);
        }
        public FrameworkElement getVideoElement4Camera(VideoCaptureOrdinalManaged ordinal)
        {
            return mNativeMedia.GetVideoElement4Camera(ordinal);
        }
        public FrameworkElement getVideoElement4MediaFile()
        {
            return mNativeMedia.GetVideoElement4MediaFile();
        }

        public void EnableMicStatusEstimate(bool enable)
        {
            mNativeMedia.EnableMicStatusEstimate(enable);
        }

        /// <summary>
        /// The part ID the engine's layout should keep on screen.
        /// </summary>
        public void setLayoutForceTarget(uint partId)
        {
            mRTCSDK.setLayoutForceTarget(partId);
        }

        public void toggleCustomLayout(bool enabled, bool needRoster)
        {
            mRTCSDK.toggleCustomLayout(enabled, needRoster);
        }

        public void customLayout(CustomLayoutInfoManaged layoutInfo)
        {
            mRTCSDK.customLayout(layoutInfo);
        }

        /// <summary>
        /// Asks for a window of the participant list beginning at startIndex; the result arrives
        /// through onRosterChanged.
        /// </summary>
        public void requestRoster(int startIndex, int length)
        {
            mRTCSDK.requestRoster(startIndex,length);
        }
        public void getStatistics(RTCSDKStatisticsManaged sta)
        {
            mRTCSDK.getStatistics(sta);
        }
        /// <summary>
        /// The engine returns statistics as JSON. A null or empty string gives null with no parse;
        /// otherwise the string is turned into StatisticsInfo by JsonUtil.
        /// </summary>
        public StatisticsInfo getStatisticsInfo()
        {
            StatisticsInfo staInfo = null;
            string jsonStr = mRTCSDK.getStatisticsInfo();
            if (jsonStr != null && jsonStr.Length > 0)
            {
                staInfo = (StatisticsInfo)JsonUtil.toObject(jsonStr, typeof(StatisticsInfo));
            }

            return staInfo;
        }

        public void saveDump()
        {
            mRTCSDK.saveDump();
        }

        /// <summary>
        /// Content sending takes an explicit call index and does not use mCallIndex.
        /// </summary>
        public void startSendContent(int callIndex, int clientId, int contentType)
        {
            mRTCSDK.contentStart(callIndex, clientId, contentType);
        }

        public void stopSendContent(int callIndex, int clientId)
        {
            mRTCSDK.contentStop(callIndex,clientId);
        }

        /// <summary>
        /// The REST calls below only send the request; results reach the UI through the observer
        /// handed to RestAPI.
        /// </summary>
        public void restAnonymousLogin(string displayName)
        {
            mRestAPI.anonymousLogin(displayName);
        }

        public void restAnonymousCallInfo(string shareCode)
        {
            mRestAPI.anonymousCallInfo(shareCode);
        }

        public void restAnonymousLogout()
        {
            mRestAPI.anonymousLogout();
        }

        public void restLogin(string user, string password)
        {
            mRestAPI.Login(user, password);
        }

        public void restGalvelioRoomlogin(string sn, string model)
        {
            mRestAPI.NemoRoomlogin(sn, model);
        }
        /// <summary>
        /// Logs out from REST first, then closes the push connection and the whiteboard connection,
        /// so no push traffic continues for the logged-out session.
        /// </summary>
        public void restGalvelioRoomlogout(string sn)
        {
            mRestAPI.Logout(sn);

            mAccessMgr.disconnect();
            mWhiteboardMgr.disconnect();
        }

        /// <summary>
        /// Same sequence as the room logout, keyed by user name.
        /// </summary>
        public void restLogout(string user)
        {
            mRestAPI.Logout(user);

            mAccessMgr.disconnect();
            mWhiteboardMgr.disconnect();
        }

        /// <summary>
        /// The engine fills the string through a ref argument; it starts as empty so the caller
        /// gets a string even if the engine leaves it alone.
        /// </summary>
        public string getAllScreenDeviceInfo()
        {
            string sRet = string.Empty;
            mRTCSDK.getAllScreenDeviceInfo(ref sRet);
            return sRet;
        }

        /// <summary>
        /// Returns the engine's screen list unchanged. On BRUCE it also counts the screens and
        /// pushes that count to the engine as a config setting.
        /// </summary>
        public string getAllScreenInfo()
        {
            string sRet = string.Empty;
            mRTCSDK.getAllScreenInfo(ref sRet);

            if (mLocalCallUrlType == "BRUCE")
            {
                mLogger.Info("getAllScreenInfo: " + sRet);
                if (sRet != null && sRet.Length > 0)
                {

                    int screenCount = 0;
                    // Entries are split by ';' and fields by ','; only entries with exactly five
                    // fields count. "a,b,c,d,e;f,g,h,i,j;" counts 2, because the trailing empty
                    // entry has one field.
                    string[] screenList = sRet.Split(new char[] { ';' });
                    foreach (string screen in screenList)
                    {
                        string[] d = screen.Split(new char[] { ',' });
                        if (d.Length == 5)
                        {
                            screenCount++;
                        }
                    }

                    // The count is clamped to the range 1 to 2: three valid screens become 2, and
                    // none becomes 1.
                    if (screenCount > 2) screenCount = 2; //MAX available
                    else if (screenCount <= 0) screenCount = 1; //default

                    {
                        ScreenCountCofig sCountCfg = new ScreenCountCofig();
                        sCountCfg.screenNum = screenCount;

                        string screenCountJson = JsonUtil.toJson(sCountCfg);
                        mLogger.Info("getAllScreenInfo: " + screenCount + ", screenCountJson: " + screenCountJson);
                        // Only the screen count is sent here, not the full provision config that
                        // updateConfig pushes.
                        mRTCSDK.setConfig(screenCountJson);
                    }

                }
            }


            return sRet;
        }

        /// <summary>
        /// Applies a device config: media and remote SDK settings go into the REST provision data
        /// and are then pushed to the engine once; the speaker position goes to the media layer;
        /// the best-mic choice is applied on every device except BRUCE.
        /// </summary>
        public void setDeviceConfig(DeviceConfigs deviceConfigs)
        {
            bool bUpdateConfig = false;
            // Only a non-empty media config string is parsed; if JsonUtil returns null, nothing is
            // stored and no push happens for it.
            if (deviceConfigs.config.mediaConfig != string.Empty)
            {
                MediaConfigs mediaConfig = new MediaConfigs();
                mediaConfig = (MediaConfigs)JsonUtil.toObject(deviceConfigs.config.mediaConfig, typeof(MediaConfigs));
                if (mediaConfig != null)
                {
                    bUpdateConfig = true;
                    mRestAPI.setProvisionMediaConfig(mediaConfig.pvrxFrameRate,
                                                     mediaConfig.pvtxFrameRate,
                                                     mediaConfig.pvrxResolution,
                                                     mediaConfig.pvtxResolution,
                                                     mediaConfig.pvtxEncoderGroups);

                }
            }

            // The remote SDK config is stored as a raw string, with no parse here.
            if (deviceConfigs.config.RemoteSDKConfig != string.Empty)
            {
                bUpdateConfig = true;
                mRestAPI.setProvisionRemoteSDKConfig(deviceConfigs.config.RemoteSDKConfig);
            }

            // updateConfig runs at most once, after both settings are stored, so the engine gets a
            // single merged config.
            if (bUpdateConfig)
            {
                updateConfig();
            }

            if (deviceConfigs.config.audio_spkpos != string.Empty)
            {
                SetAudioSpeakerPosition(deviceConfigs.config.audio_spkpos);
            }
            // On BRUCE the audio_bestmicselect flag is ignored, and the mic array mode is left as
            // it was.
            if (mLocalCallUrlType != "BRUCE")
            {
                enableBestMicSelect(deviceConfigs.config.audio_bestmicselect);
            }
        }

        /// <summary>
        /// The name is stored in the provision data and the config is pushed right away, so the
        /// engine uses the new name without waiting for another config change.
        /// </summary>
        public void setDisplayName(string name)
        {
            mRestAPI.setDisplayName(name);
            updateConfig();

        }
        /// <summary>
        /// Enabling stores 22 and disabling stores 0 as the FECC value in the provision data; the
        /// engine sees it only after the push below.
        /// </summary>
        public void enableFecc(bool enabled)
        {
            if (enabled)
                mRestAPI.setFeccOri(22);
            else
                mRestAPI.setFeccOri(0);

            updateConfig();

        }


        /// <summary>
        /// Sends the whole provision config from RestAPI to the engine. Every setter that changes
        /// provision data here calls it afterwards, and so does notifyNetworkChanged.
        /// </summary>
        public void updateConfig()
        {
            mRTCSDK.setConfig(mRestAPI.getProvisionConfigJson());
        }


        public void orientationChanged(int orientation)
        {
            mRTCSDK.orientationChanged(orientation);
        }

        /// <summary>
        /// The engine gives out the call index before the call starts, and it is kept in mCallIndex
        /// so that dropCall and the mute methods can reach this call. The local URL type tells the
        /// engine whether this is a BRUCE or a DESK endpoint.
        /// </summary>
        public void makeCall(string url, CallModeManaged callMode, string append, string liveId, string hideId = "", string associatedEntity = "")
        {
            mCallIndex = mRTCSDK.prepareCall();
            mRTCSDK.makeCall(mCallIndex, url, (int)callMode, append, mLocalCallUrlType, liveId, hideId, associatedEntity);
        }

        /// <summary>
        /// Answering does not change mCallIndex; that happens when onCallStateChanged reports
        /// CALL_SETUP for the call. An empty string is passed for the engine's argument before
        /// associatedEntity.
        /// </summary>
        public void answerCall(int callIndex, string uri, int rate, int peerType, int callMode, bool isReplace, string associatedEntity = "")
        {
            mRTCSDK.answerCall(callIndex, uri, rate, peerType, callMode, isReplace , "" , associatedEntity);
        }

        /// <summary>
        /// uriNumber is passed as given, separately from the list, so the caller has to keep it
        /// equal to calleeUri.Count.
        /// </summary>
        public void addOtherCallee(int callIndex, List<string> calleeUri, int uriNumber)
        {
            mRTCSDK.addOtherCallee(callIndex, calleeUri.ToArray(), uriNumber);
        }

        public void cancelAddCallee(int callIndex, List<string> calleeUri, int uriNumber)
        {
            mRTCSDK.cancelAddCallee(callIndex, calleeUri.ToArray(), uriNumber);
        }

        /// <summary>
        /// Ends only the call held in mCallIndex and does nothing while it is still -1; hangup
        /// below ends any call by index.
        /// </summary>
        public void dropCall(string reason)
        {
            if (mCallIndex >= 0)
            { 
                mRTCSDK.dropCall(mCallIndex, reason);
            }
        }

        public void hangup(int callIndex, string reason)
        {
            mRTCSDK.dropCall(callIndex, reason);
        }

        public void changeCallMode(int callIndex, CallModeManaged callMode)
        {
            mRTCSDK.changeCallMode(callIndex, (int)callMode);
        }

        public void setForcedFocus(int callIndex, bool isFocus)
        {
            mRTCSDK.setForcedFocus(callIndex, isFocus);
        }

        public void requestStartRecording(int callIndex, string remoteUri, bool isLocal)
        {
            mRTCSDK.requestStartRecording(callIndex, remoteUri, isLocal);
        }

        public void requestStopRecording(int callIndex, string remoteUri)
        {
            mRTCSDK.requestStopRecording(callIndex, remoteUri);
        }

        /// <summary>
        /// The engine is told first, then the media layer starts the content source of the same
        /// type; stopping works in the same order.
        /// </summary>
        public void dualStreamStart(int callIndex, DualStreamModeManaged mode, DualStreamTypeManaged type)
        {
            mRTCSDK.dualStreamStart(callIndex, mode, type);
            mNativeMedia.StartContent(type);
        }

        public void dualStreamStop(int callIndex, DualStreamModeManaged mode, DualStreamTypeManaged type)
        {
            mRTCSDK.dualStreamStop(callIndex, mode, type);
            mNativeMedia.StopContent(type);
        }

        public void setDualStreamSupport(bool dualStreamSupport)
        {
            mRTCSDK.setDualStreamSupport(dualStreamSupport);
        }

        public void dialDtmf(int callIndex, string peerUri, string content)
        {
            mRTCSDK.dialDtmf(callIndex, peerUri, content);
        }

        /// <summary>
        /// Screen capture lives entirely in the media layer; selectMonitorToShare and
        /// setSeleteScreenRect choose what it captures.
        /// </summary>
        public void startScreenCapture()
        {
            mNativeMedia.StartScreenCapture();
        }

        public void stopScreenCapture()
        {
            mNativeMedia.StopScreenCapture();
        }

        public MonitorInfoManaged[] getMonitorList()
        {
            return mNativeMedia.GetMonitorList();
        }

        public void selectMonitorToShare(string monitorName)
        {
            mNativeMedia.SelectMonitorToShare(monitorName);
        }

        /// <summary>
        /// The flag is set before the engine starts the board, so it is already true when the
        /// resulting onWhiteboardStateChanged callback reads it.
        /// </summary>
        public void startWhiteboard(int callIndex, string data)
        {
            mWhiteboardOpenBySelf = true;
            mRTCSDK.whiteboardStart(callIndex, data);
        }

        /// <summary>
        /// Stops the board in the engine, closes the whiteboard connection, and only then clears
        /// the ownership flag.
        /// </summary>
        public void stopWhiteboard(int callIndex)
        {
            mRTCSDK.whiteboardStop(callIndex);

            mWhiteboardMgr.disconnect();
            mWhiteboardOpenBySelf = false;
        }

        public void restGetCallUrlInfo(string number)
        {
            mRestAPI.getCallUrlInfo(number);
        }

        public void restSDKGetCallUrlInfo(string number)
        {
            mRestAPI.sdkGetCallUrlInfo(number);
        }

        public void restValidateCalleePassword(string number, string password)
        {
            mRestAPI.validateCalleePassword(number, password);
        }

        public void restGetEnterpriseContacts()
        {
            mRestAPI.getEnterpriseContacts();
        }

        public void restSetDeviceConfig(string configJson)
        {
            mRestAPI.SetDeviceConfig(configJson);
        }

        public void restCheckRecordAuth( string conferenceNo)
        {
            mRestAPI.checkRecordAuth(conferenceNo);
        }

        public void restCheckChargeStorage(string recordingUrl)
        {
            mRestAPI.checkChargeStorage(recordingUrl);
        }

        public void restSetDisplayName(string name)
        {
            mRestAPI.SetDisplayName(name);
        }

        public void restHandsup(string conferenceNo)
        {
            mRestAPI.handsUp(conferenceNo);
        }

        public void restHandsdown(string conferenceNo)
        {
            mRestAPI.handsDown(conferenceNo);
        }

        public void restEndSpeaking(string conferenceNo)
        {
            mRestAPI.endSpeaking(conferenceNo);
        }

        public void restModifyPassword(string password, string newPassword, string phone, string verficationCode)
        {
            mRestAPI.changePassword(password, newPassword, phone, verficationCode);
        }

        public void restVerficationCode(string cellphone,bool isRegister)
        {
            mRestAPI.getVerficationCode(cellphone,isRegister);
        }

        public void restVerifyVerficationCode(string cellphone,string vertificationCode)
        {
            mRestAPI.vertifyVerficationCode(cellphone, vertificationCode);
        }
 
        public void restRegisterAccountCode(string cellphone, string displayName, string password, string email, string vertificationCode)
        {
            mRestAPI.registerAccount(cellphone, displayName,password, email,vertificationCode);
        }

        public void restBindEmail(string email)
        {
            mRestAPI.bindEmail(email);
        }

        public void restCheckRegisterFormat(int type, string validateStr)
        {
            mRestAPI.checkRegisterFormat(type,validateStr);
        }

        public void restModifyCloudMeeting(CloudMeetingRoom meeting)
        {
            mRestAPI.modifyCloudMeeting(meeting);
        }

        public void restCheckWssTime()
        {
            mRestAPI.checkWssTime();
        }

        /// <summary>
        /// The second argument to uploadLog is fixed at false for UI-started uploads.
        /// </summary>
        public void restUploadLog(string comments)
        {
            mLogMgr.uploadLog(comments, false);
        }

        public void restUploadAudioDiagnosis(string path)
        {
            mLogMgr.uploadAudioDiagnosis(path);
        }

        // attention: set address before login
        public void setServerAddress(string address)
        {
            // The address is stored in RestAPI only; dbUpdateServerAddress is the separate call
            // that saves it to the database.
            mRestAPI.setServerAddress(address);
        }

        public void setCustomerKey(string customerKey)
        {
            mRestAPI.setCustomerKey(customerKey);
        }

        public void restGetLatestVersion(string platform)
        {
            mRestAPI.getLatestVersion(platform);
        }

        public void restGetCustomConfig()
        {
            mRestAPI.getCustomConfig();
        }

        /// <summary>
        /// The db methods below forward to the database manager. Those returning void either store
        /// data or, for the getters, send results back through the observer passed to DatabaseMgr;
        /// FakeDatabase is used for APPSDK.
        /// </summary>
        public string dbGetServerAddress()
        {
            return mDbMgr.getServerAddress();
        }

        public void dbUpdateServerAddress(string address)
        {
            mDbMgr.updateServerAddress(address,false);
        }

        public DBNemoRoomConfig dbGetGalvelioRoomConfig()
        {
            return mDbMgr.getNemoRoomConfig();
        }

        /// <summary>
        /// waitDone is passed through to the database manager, with false as the default.
        /// </summary>
        public void dbUpdateGalvelioRoomConfig(DBNemoRoomConfig config, bool waitDone = false)
        {
            mDbMgr.updateNemoRoomConfig(config, waitDone);
        }

        public void dbClearCameraPreset()
        {
            mDbMgr.clearCameraPreset();
        }

        /// <summary>
        /// index defaults to -1 when the caller gives none; the manager decides what -1 means.
        /// </summary>
        public void dbDelCameraPreSet(string location, int index = -1)
        {
            mDbMgr.delCameraPreSet(location,index);
        }

        public void dbUpdateCameraPreset(string location, int index, DBCameraPresetInfo config)
        {
            mDbMgr.updateCameraPreset(location, index,config);
        }

        /// <summary>
        /// Presets are grouped first by location, then by index.
        /// </summary>
        public Dictionary<string, Dictionary<int, DBCameraPresetInfo>> dbGetCameraPresetDict()
        {
            return mDbMgr.getCameraPresetDict();
        }

        public void dbClearCameraAutoSwitchConfig()
        {
            mDbMgr.clearCameraAutoSwitchConfig();
        }

        public void dbDelCameraAutoSwitch(string location, int micChannel)
        {
            mDbMgr.delCameraAutoSwitch(location, micChannel );
        }

        public void dbUpdateCameraAutoSwitch(string location, int micChannel, DBCameraAutoSwitchInfo info)
        {
            mDbMgr.updateCameraAutoSwitch(location, micChannel, info);
        }

        /// <summary>
        /// Auto-switch entries are grouped by location, then by mic channel.
        /// </summary>
        public Dictionary<string, Dictionary<int, DBCameraAutoSwitchInfo>> dbGetCameraAutoSwitchDict()
        {
            return mDbMgr.getCameraAutoSwitchDict();
        }

        public void dbGetLoginUserList()
        {
            mDbMgr.getLoginUserList();
        }

        public void dbUpdateLoginUser(DBLoginUserInfo userInfo)
        {
            mDbMgr.updateLoginUser(userInfo);
        }

        public void dbDeleteLoginUser(string userID)
        {
            mDbMgr.deleteLoginUser(userID);
        }

        public void dbClearAllLoginUser()
        {
            mDbMgr.clearAllLoginUser();
        }

        public void dbGetLoginUser(string userID)
        {
            mDbMgr.getLoginUser(userID);
        }

        public void dbGetScheduleInfoList(string yearWeek)
        {
            mDbMgr.getScheduleInfoList(yearWeek);
        }

        public void dbUpdateScheduleInfo(DBScheduleInfo info)
        {
            mDbMgr.updateScheduleInfo(info);
        }

        public void dbDeleteScheduleInfo(string id)
        {
            mDbMgr.deleteScheduleInfo(id);
        }

        public void dbGetCallRecordInfoList(string userID)
        {
            mDbMgr.getCallRecordInfoList(userID);
        }

        public void dbUpdateCallRecordInfo(DBCallRecordInfo callInfo)
        {
            mDbMgr.updateCallRecordInfo(callInfo);
        }

        public void dbDeleteCallRecordInfo(string recordID)
        {
            mDbMgr.deleteCallRecordInfo(recordID);
        }

        public void dbClearCallRecordInfoByUser(string userID)
        {
            mDbMgr.clearCallRecordInfoByUser(userID);
        }

        public void dbClearAllCallRecordInfo()
        {
            mDbMgr.clearAllCallRecordInfo();
        }

        public void dbUpdateAppSettings(DBAppSettingsInfo appSettingsInfo)
        {
            mDbMgr.updateAppSettingsInfo(appSettingsInfo);
        }

        public DBAppSettingsInfo dbGetAppSettings(string userID)
        {
            return mDbMgr.getAppSettingsInfo(userID);
        }
        
        public void dbUpdateContactsVersion(EnterpriseContactVersion info)
        {
            mDbMgr.updateContactsVersion(info);
        }

        public void dbUpdateEntContactInfo(DBEnterpriseContactInfo info)
        {
            mDbMgr.updateEntConInfo(info);
        }

        /// <summary>
        /// Calls the list overload of updateEntConInfo, next to the single-contact method above.
        /// </summary>
        public void dbUpdateEntContactInfoWitchList(List<DBEnterpriseContactInfo> contactList)
        {
            mDbMgr.updateEntConInfo(contactList);
        }

        public List<DBEnterpriseContactInfo> dbGetEntContactInfo(string deviceType)
        {
            return mDbMgr.getEntConInfo(deviceType);
        }

        /// <summary>
        /// Returns contacts grouped by each device type requested.
        /// </summary>
        public Dictionary<string, List<DBEnterpriseContactInfo>> dbGetEntContactInfoWithTypes(string[] deviceTypes)
        {
            return mDbMgr.getEntConInfo(deviceTypes);
        }

        public void dbClearEntContactInfo()
        {
            mDbMgr.clearAllEntConInfo();
        }

        public void dbDeleteEntContactInfo(string Id)
        {
            mDbMgr.deleteEntConInfo(Id);
        }

        public void dbDeleteEntContactInfoWithIds(List<string> Ids)
        {
            mDbMgr.deleteEntConInfo(Ids);
        }

        public string dbGetProxyInfo()
        {
            return mDbMgr.getProxyInfo();
        }

        /// <summary>
        /// The proxy string is saved with the second argument fixed at false, as in
        /// dbUpdateServerAddress.
        /// </summary>
        public void dbUpdateProxyInfo(string proxyInfo)
        {
            mDbMgr.updateProxyInfo(proxyInfo, false);
        }

        public List<string> dbGetEntGroupConInfo(string groupId)
        {
            return mDbMgr.getEntGroupConInfo(groupId);
        }

        public void dbUpdateEntGroupConInfo(string groupId, List<string> userIds)
        {
            mDbMgr.updateEntGroupConInfo(groupId, userIds);
        }

        public void dbDeleteEntGroupConInfo(string groupId, List<string> userIds)
        {
            mDbMgr.deleteEntGroupConInfo(groupId, userIds);
        }

        public void dbClearAllEntGroupConInfo()
        {
            mDbMgr.clearAllEntGroupConInfo();
        }

        /// <summary>
        /// Static logger, ready before any instance method logs.
        /// </summary>
        private static ILog mLogger = LogManager.GetLogger(typeof(NemoServiceImpl).Name);

        /// <summary>
        /// Stops the managers and the database first, then the shared HTTP connector, then the
        /// media layer, then the engine; the whiteboard manager is stopped last.
        /// </summary>
        public void shutdown()
        {

            mAccessMgr.shutdown();
            mContentMgr.shutdown();
            mContentReceiver.shutdown();
            mLogMgr.shutdown();
            mDbMgr.shutdown();
            
            HttpConnector.shutdown();
            mNativeMedia.Shutdown();
            mRTCSDK.shutdown();

            mWhiteboardMgr.shutdown();
        }
        /// <summary>
        /// Login for the APPSDK flow; results come back through the observer like the other REST
        /// calls.
        /// </summary>
        public void restSDKLogin(string extId, string username, string password)
        {
            mRestAPI.sdkLogin(extId, username, password);
        }
        public void restSDKLogout()
        {
            mRestAPI.sdkLogout();
        }
        public void restSDKGetUser(string extId, string displayName, string extUserId)
        {
            mRestAPI.sdkGetUser(extId, displayName, extUserId);
        }
        public void restSDKGetConference(string extId, SDKConferenceRequest request)
        {
            mRestAPI.sdkGetConference(extId, request);
        }

        /// <summary>
        /// The selected rectangle goes to both the content manager, when it exists, and the media
        /// layer, which picks the monitor containing it.
        /// </summary>
        public void setSeleteScreenRect(Rectangle rect)
        {
            if (mContentMgr != null)
            {
                mContentMgr.setSeleteScreenRect(rect);
            }

            mNativeMedia.SelectMonitorByRect(rect);
        }


        /// <summary>
        /// Returns the provision data RestAPI holds now; this is the data that updateConfig sends
        /// to the engine.
        /// </summary>
        public Provision restGetProvision()
        {
            return mRestAPI.getProvision();
        }
        // far camera control
        public void farEndHardwareControl(int participantId, FECCCommandMananged command, int angle)
        {
            // Sends a pan, tilt or zoom command to one participant's camera through the engine.
            mRTCSDK.farEndHardwareControl(participantId, command, angle);
        }

        // media file
        public void mediaFilePrepare(string fileName, float volume)
        {
            // Playback steps are start, pause, seek, stop and release. Rendering in the media
            // layer is started and stopped by onMediaFileEvent, not by these calls.
            mRTCSDK.mediaFilePrepare(fileName, volume);
         }

        public void mediaFileStart()
        {
            mRTCSDK.mediaFileStart();
        }

        public void mediaFilePause()
        {
            mRTCSDK.mediaFilePause();
        }

        public void mediaFileStop()
        {
            mRTCSDK.mediaFileStop();
        }

        public void mediaFileSeek(long postion)
        {
            mRTCSDK.mediaFileSeek(postion);
        }

        public void mediaFileAdjustVolume(float volume)
        {
            mRTCSDK.mediaFileAdjustVolume(volume);
        }

        public void mediaFileRelease()
        {
            mRTCSDK.mediaFileRelease();
        }

        public void setMediaFileShareOnlyMode()
        {
            mRTCSDK.setMediaFileShareOnlyMode();
        }

        /// <summary>
        /// The engine fills a new info object that the caller gets back; nothing is read from the
        /// file here.
        /// </summary>
        public MediaFileInfoManaged getMediaFileType(string fileName)
        {
            MediaFileInfoManaged info = new MediaFileInfoManaged();
            mRTCSDK.getMediaFileType(fileName, info);

            return info;
        }

        /// <summary>
        /// The HTTP proxy is applied in three places so that push, REST HTTP and whiteboard traffic
        /// all use it.
        /// </summary>
        public void setWebProxy(string host, int port)
        {
            mLogger.Info("setWebProxy host " + host + " port " + port);
            mAccessMgr.setWebProxy(host, port);
            HttpConnector.SetProxy(host, port);
            mWhiteboardMgr.setWebProxy(host, port);
        }

        /// <summary>
        /// The media proxy is stored only in RestAPI's provision data and reaches the engine on the
        /// next updateConfig.
        /// </summary>
        public void setMediaProxy(string host, int port)
        {
            mRestAPI.setMediaProxy(host, port);
        }

        public void setAppVideoParam(AppVideoParam param)
        {
            mRestAPI.setAppVideoParam(param);
        }
        #region executor 

        /// <summary>
        /// Resets the audio features from the non-BRUCE mask 990. If any external audio is enabled,
        /// the first argument becomes 0 and the bit worth 128 is cleared: 990 &amp; ~128 = 862.
        /// Video-only external input keeps 1 and 990.
        /// </summary>
        public void EnabelExternalMediaInput(bool externalPeopleVideo, bool externalPeopleAudio, bool externalContentVideo, bool externalContentAudio)
        {
            uint audioFeatureFlags = 990;
            uint ecEnabled = 1;

            if (externalContentAudio || externalPeopleAudio)
            {
                ecEnabled = 0;
                audioFeatureFlags &= ~((uint)128);
            }

            mRTCSDK.setAudioFeatures(ecEnabled, audioFeatureFlags, 0);  // 启用音频3A

            mNativeMedia.EnabelExternalMediaInput(externalPeopleVideo, externalPeopleAudio, externalContentVideo, externalContentAudio);
        }

        public bool InputExternalVideoData(ExternalVideoData videoData)
        {
            return mNativeMedia.InputExternalVideoData(videoData); 
        }

        public bool InputExternalAudioData(ExternalAudioData audioData)
        {
            return mNativeMedia.InputExternalAudioData(audioData);
        }

        /////////////////////////////////////

        public void accessServerConnect()
        {
            // The push server URI is read from RestAPI at connect time, so it reflects whatever
            // provision data RestAPI holds at that moment.
            mAccessMgr.connect(mRestAPI.getPushServerUri());
        }
        public void accessServerDisconnect()
        {
            mAccessMgr.disconnect();
        }

        public void logMgrUpdateLogServer()
        {
            // Reads the log server from RestAPI now; later changes there are not picked up unless
            // this is called again.
            mLogMgr.updateLogServer(mRestAPI.getLogServer());
        }

        /// <summary>
        /// Inbound path for call signaling: messages received on the push connection are handed to
        /// the engine. The outbound path is onCallMsgSendRequest.
        /// </summary>
        public void notifyCallMsgReceived(string sigMsg)
        {
            mRTCSDK.notifyCallMsgReceived(sigMsg);
        }

        /// <summary>
        /// An empty or null address is reported as an unknown network with empty strings and no
        /// config refresh; a real address first pushes the provision config, then reports the
        /// change.
        /// </summary>
        public void notifyNetworkChanged(string ipAddr, NetworkTypeManaged networkType, string netKey)
        {
            if (ipAddr == null || ipAddr.Length == 0)
            {
                mRTCSDK.notifyNetworkChanged("", (int)NetworkTypeManaged.NETWORK_UNKNOWN, "");
            }
            else
            {
                updateConfig(); //接口哪里拉取一次configjson    
                mRTCSDK.notifyNetworkChanged(ipAddr, (int)networkType, netKey);
            }
        }
        /// <summary>
        /// The ring file is played loopTimes times by the media layer.
        /// </summary>
        public void StartPlayRing(string wavfile, int loopTimes)
        {
            mNativeMedia.StartPlayRing(wavfile, loopTimes);
        }

        public void StopPlayRing()
        {
            mNativeMedia.StopPlayRing();
        }


        /// <summary>
        /// The version info is registered with the push server through AccessMgr.
        /// </summary>
        public void reportVersionInfo(RegisterVersionInfo info)
        {
            mAccessMgr.register(info);
        }

        /// <summary>
        /// Drawing starts with a color, a width and the first points; continueDrawing adds points
        /// until isComplete marks the end of the stroke.
        /// </summary>
        public void startDrawing(string color, int width, List<System.Windows.Point> pointList)
        {
            mWhiteboardMgr.startDrawing(color,width,pointList);
        }

        public void continueDrawing(List<System.Windows.Point> pointList,bool isComplete)
        {
            mWhiteboardMgr.continueDrawing(pointList,isComplete);
        }

        public void clearWhiteboard()
        {
            mWhiteboardMgr.clearAllLines();
        }
        #endregion
        /// <summary>
        /// The engine asks to send a signaling message, and it goes out over the push connection.
        /// </summary>
        public void onCallMsgSendRequest(SigMsgInfoManaged info)
        {
            mAccessMgr.sendSignalMessage(info.message);
        }
        public void onCallException(CallExceptionInfoManaged info)
        {
            mUIObserver.onCallException(info);
        }

        /// <summary>
        /// The index is stored before the UI is told, so a UI handler reacting to CALL_SETUP can
        /// already use the mute methods and dropCall on this call, incoming or outgoing.
        /// </summary>
        public void onCallStateChanged(CallStateChangedInfoManaged info)
        {
            if (info.state == CallStateManaged.CALL_SETUP)
            {
                mCallIndex = (int)info.callIndex;
            }
            mUIObserver.onCallStateChanged(info);
        }

        public void onRecordingStateChanged(RecordStateChangedManaged info)
        {
            mUIObserver.onRecordingStateChanged(info);
        }

        public void onRecordingStateNotification(RecordStateNotifyManaged info)
        {
            mUIObserver.onRecordingStateNotification(info);
        }

        public void onIMNotification(IMNotificationManaged info)
        {
            mUIObserver.onIMNotification(info);
        }

        public void onIncommingCall(IncomingCallInfoManaged info)
        {
            mUIObserver.onIncommingCall(info);
        }

        public void onVideoInputException(VideoExceptionInfoManaged info)
        { 
            mUIObserver.onVideoInputException(info);
        }

        public void onConfCall(IncomingCallInfoManaged info)
        {
            mUIObserver.onConfCall(info);
        }

        public void onConfereeStateChanged(ConfereeStateInfoManaged info)
        {
            mUIObserver.onConfereeStateChanged(info);
        }

        public void onCallEventReport(CallEventReportInfoManaged info)
        {
            mUIObserver.onCallEventReport(info);
        }

        public void onCallReplace(CallReplaceInfoManaged info)
        {
            mUIObserver.onCallReplace(info);
        }

        /// <summary>
        /// Each content state change goes to the UI, the content sender and the content receiver,
        /// in that order.
        /// </summary>
        public void onContentStateChanged(ContentStateInfoManaged info)
        {
            mUIObserver.onContentStateChanged(info);
            mContentMgr.onContentStateChanged(info);
            mContentReceiver.onContentStateChanged(info);
        }

        public void onWhiteboardStateChanged(WhiteboardStateInfoManaged info)
        {
            mUIObserver.onWhiteboardStateChanged(info);
            // Passes the ownership flag set by startWhiteboard, so the manager can tell a board
            // this side opened from one a peer opened.
            mWhiteboardMgr.onWhiteboardStateChanged(info,mWhiteboardOpenBySelf);
        }

        public void onConfMgmtStateChanged(ConfMgmtInfoManaged info)
        {
            mUIObserver.onConfMgmtStateChanged(info);
        }

        /// <summary>
        /// The media layer gets the capture request before the UI hears of it; the engine's frame
        /// rate is converted to int.
        /// </summary>
        public void onVideoStreamRequested(VideoStreamRequestInfoManaged info)
        {
            mNativeMedia.AddVideoCapRequest(info.sourceId, info.isContent, info.width, info.height, (int)info.framerate);
            mUIObserver.onVideoStreamRequested(info);
        }

        /// <summary>
        /// Removes the capture request added in onVideoStreamRequested for the same source ID and
        /// content flag.
        /// </summary>
        public void onVideoStreamReleased(SourceIDInfoManaged info)
        {
            mNativeMedia.RemoveVideoCapRequest(info.sourceId, info.isContent);
            mUIObserver.onVideoStreamReleased(info);
        }

        /// <summary>
        /// Audio capture starts or stops for each engine request, and the UI is then told.
        /// </summary>
        public void onAudioStreamRequested(SourceIDInfoManaged info)
        {
            mNativeMedia.StartAudioCapture(info.sourceId, info.isContent);
            mUIObserver.onAudioStreamRequested(info);
        }

        public void onAudioStreamReleased(SourceIDInfoManaged info)
        {
            mNativeMedia.StopAudioCapture(info.sourceId, info.isContent);
            mUIObserver.onAudioStreamReleased(info);
        }

        /// <summary>
        /// Remote audio rendering is managed only in the media layer; the UI is not told.
        /// </summary>
        public void onAudioStreamReceived(SourceIDInfoManaged info)
        {
            mNativeMedia.StartAudioRender(info.sourceId, info.isContent);
        }

        public void onAudioStreamRemoved(SourceIDInfoManaged info)
        {
            mNativeMedia.StopAduioRender(info.sourceId, info.isContent);
        }

        /// <summary>
        /// Call detail records and event reports from the engine are sent upstream by RestAPI.
        /// </summary>
        public void onCDRReport(CDREventInfoManaged info)
        {
            mRestAPI.sendCDRReport(info);
        }

        public void onEventReport(EventReportInfoManaged info)
        {
            mRestAPI.sendEventReport(info);
        }

        /// <summary>
        /// Rebuilds the list of visible streams on each layout change: only VIDEO_SHOWING entries
        /// are kept, each with its source ID, audio mute state and view handle. If 5 entries come
        /// in and 3 are showing, the media layer gets those 3; if none are showing, it gets an
        /// empty array.
        /// </summary>
        public void onLayoutChanged(LayoutChangedInfoManaged info)
        {
            int i = 0;
            // A null event returns at once, and the UI is not told.
            if (info == null)
                return;

            List<VideoStreamInfoManaged> list = new List<VideoStreamInfoManaged>();
            for (i=0; i< info.layoutInfos.Length ; i++)
            {
                if(info.layoutInfos[i].layoutVideoState == LayoutVideoStateManaged.VIDEO_SHOWING)
                {
                    VideoStreamInfoManaged tInfo = new VideoStreamInfoManaged();
                    tInfo.sourceID = info.layoutInfos[i].dataSourceID;
                    tInfo.bAudioMuted = info.layoutInfos[i].isAudioMute;
                    // The viewId is one of the render pool handles the constructor gave the
                    // engine, so the media layer can draw into the matching view.
                    tInfo.viewHandle = info.layoutInfos[i].layoutUIResources.viewId;
                    list.Add(tInfo);
                }
            }
            mNativeMedia.UpdateVideoStreams(list.ToArray());
            
            mUIObserver.onLayoutChanged(info);
        }

        public void onRosterChanged(RosterInfoManaged rosterInfo)
        {
            mUIObserver.onRosterChanged(rosterInfo);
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

        /// <summary>
        /// The engine gives the mic volume in dB, and the media layer applies it to the recording
        /// endpoint.
        /// </summary>
        public void onSetMicVolumeRequest(MicVolumeInfoManaged info)
        {
            mNativeMedia.SetMicEndpointVolume(info.volumeDB);
        }
        public void onMicArrayBestMicChanged(MicArrayBestMicInfoManaged info)
        {
            mUIObserver.onMicArrayBestMicChanged(info);
        }

        public void onUdpBlockReport()
        {  //UDP可能阻塞
            mUIObserver.onUdpBlockReport();
        }

        public void onStartMotor(CameraOperateManaged info)
        {
            mUIObserver.onStartMotor(info);
        }

        public void onStopMotor()
        {
            mUIObserver.onStopMotor();
        }
        public void onStopTiltCamera()
        {
            mUIObserver.onStopTiltCamera();
        }

        public void onStopZoom()
        {
            mUIObserver.onStopZoom();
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
        /// Only OpenCompleted starts rendering, and PlaybackEnded or OnClosed stop it; other event
        /// types are logged and forwarded to the UI.
        /// </summary>
        public void onMediaFileEvent(MediaFileEventArgMananged arg)
        {
            mLogger.Info("onMediaFileEvent: event type " + arg.eventType + " error code " + arg.errorCode + 
                " progress " + arg.position + " hasAudio " + arg.hasAudio + " hasVideo " + arg.hasVideo + " width " + arg.videoWidth +
                " height " + arg.videoHeight + " aw " + arg.aspectRatioW + " ah " + arg.aspectRatioH + " duration " + arg.duration);
            switch (arg.eventType)
            {
                case MediaFileEventTypeMananged.OpenCompleted:
                    mNativeMedia.StartMediafileRendering();
                    break;

                case MediaFileEventTypeMananged.PlaybackEnded:
                case MediaFileEventTypeMananged.OnClosed:
                    mNativeMedia.StopMediafileRendering();
                    break;
            }

            mUIObserver.onMediaFileEvent(arg);
        }
        public void onDualStreamStateChanged(int callIndex, DualStreamStateManaged state, DualStreamModeManaged mode, DualStreamReasonManaged reason)
        {
            mUIObserver.onDualStreamStateChanged(callIndex, state, mode, reason);
        }

        /// <summary>
        /// The UI hears only of volume changes made outside this process. For playout or recording
        /// changes, the engine gets the current device volume each time, when the media layer
        /// returns one; other device types reach the engine not at all.
        /// </summary>
        public void onAudioVolumeChanged(MediaDevTypeManaged type, bool changedBySelf)
        {
            if (!changedBySelf)
            {
                mUIObserver.onAudioVolumeChanged(type, changedBySelf); //主动发起 ， 不用通知外面 
            }

            AudioDeviceTypeManaged audioDevType;
            AudioDeviceEventManaged audioEvent = null;

            if (type == MediaDevTypeManaged.MEDIA_DEV_AUDIO_OUT)
            {
                audioDevType = AudioDeviceTypeManaged.AUDIO_DEVICE_TYPE_PLAYOUT;
                audioEvent = mNativeMedia.GetAudioDeviceVolume(audioDevType);
                if (audioEvent != null)
                {
                    mRTCSDK.notifyAudioDeviceEvent(audioDevType, audioEvent);
                }
            }

            if (type == MediaDevTypeManaged.MEDIA_DEV_AUDIO_IN)
            {
                audioDevType = AudioDeviceTypeManaged.AUDIO_DEVICE_TYPE_RECORDING;
                audioEvent = mNativeMedia.GetAudioDeviceVolume(audioDevType);
                if (audioEvent != null)
                {
                    mRTCSDK.notifyAudioDeviceEvent(audioDevType, audioEvent);
                }
            }
        }
        public void onMediaDeviceChanged(MediaDevEventParamManaged evtParam)
        {
           mUIObserver.onMediaDeviceChanged(evtParam);
        }
        public void onCameraCardHasContent(bool hasContent)
        {
            mUIObserver.onCameraCardHasContent(hasContent);
        }
        public void onMediaDeviceError(MediaDevErrorParamManaged errParam)
        {
         
        }

        /// <summary>
        /// When the media layer resets an audio device, its new parameters are handed to the engine
        /// for that device type.
        /// </summary>
        public void onAudioDeviceReset(AudioDeviceTypeManaged type, AudioDeviceParamManaged param)
        {
            mRTCSDK.setAudioDeviceParam(type, param);
        }
        public void onMicConnectionStatusChanged(MicConnectionStatusManaged statusParam)
        {
            mUIObserver.onMicConnectionStatusChanged(statusParam);
        }


        /// <summary>
        /// Capture device events go only to the UI, with no action in the engine or the media
        /// layer.
        /// </summary>
        public void onVideoCaptureEvent(VideoCaptureDevEventManaged evt, VideoCaptureDevEventParamManaged param)
        {
            mUIObserver.onVideoCaptureEvent(evt, param);
        }

    }
}
