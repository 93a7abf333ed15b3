// Stand-in for the native call engine's media layer (NativeMedia in WinRTCSDK.dll), which is not
// to be had here. It opens no device: every device list holds one plain entry, setters keep their
// values for the matching getters, and the video elements are empty WPF borders (only the UI asks
// for them). It raises no INativeMediaCallbacks. Startup and Shutdown may be called again after
// Shutdown.

using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace WinRTCSDK
{
    public class NativeMedia
    {
        private static NativeMedia sInstance = new NativeMedia();

        private int mSpeakerVolume = 100;
        private float mSpeakerScaler = 1.0f;
        // Camera control and video proc-amp values, keyed by ordinal and property: (value, isAuto).
        private Dictionary<string, Tuple<int, bool>> mCameraValues = new Dictionary<string, Tuple<int, bool>>();

        private NativeMedia()
        {
        }

        public static NativeMedia GetInstance()
        {
            return sInstance;
        }

        public void Startup(INativeMediaCallbacks callbacks, bool enable, int rtFrameRate, bool threadMMCSSEnabled, string debugVideoName)
        {
        }

        public void Shutdown()
        {
        }

        public IntPtr[] GetRenderPool()
        {
            return new IntPtr[0];
        }

        public IntPtr[] GetVAProcessorPool()
        {
            return null;
        }

        // Devices

        public MediaDevInfoManaged[] GetDevList(MediaDevTypeManaged type)
        {
            MediaDevInfoManaged dev = new MediaDevInfoManaged();
            dev.friendlyName = type.ToString();
            dev.symbolicLink = type.ToString();
            dev.audioDevInfo = new AudioDevInfoManaged();
            dev.audioDevInfo.bCommunicationsRole = true;
            return new MediaDevInfoManaged[] { dev };
        }

        public void ChooseDev(ChooseDevParamManaged chooseDevParams)
        {
        }

        public void StartCamera(VideoCaptureOrdinalManaged ordinal)
        {
        }

        public void StopCamera(VideoCaptureOrdinalManaged ordinal)
        {
        }

        public void SetLocalPreviewFlipping(VideoCaptureOrdinalManaged ordinal, bool flipping)
        {
        }

        public void SelectVideoInput(VideoStreamTypeManaged streamType, VideoCaptureOrdinalManaged videoInput)
        {
        }

        public bool CameraControl_GetRange(VideoCaptureOrdinalManaged ordinal, CameraControlProperty camCtrlProperty, ref int minVal, ref int maxVal, ref int step, ref int defaultVal, ref bool supportAuto)
        {
            return false;
        }

        public bool CameraControl_GetValue(VideoCaptureOrdinalManaged ordinal, CameraControlProperty camCtrlProperty, ref int val, ref bool isAuto)
        {
            return getCameraValue(ordinal + "." + camCtrlProperty, ref val, ref isAuto);
        }

        public bool CameraControl_SetValue(VideoCaptureOrdinalManaged ordinal, CameraControlProperty camCtrlProperty, int val, bool isAuto)
        {
            return setCameraValue(ordinal + "." + camCtrlProperty, val, isAuto);
        }

        public bool CameraVideoProcAmp_GetRange(VideoCaptureOrdinalManaged ordinal, VideoProcAmpProperty procAmpProperty, ref int minVal, ref int maxVal, ref int step, ref int defaultVal, ref bool supportAuto)
        {
            return false;
        }

        public bool CameraVideoProcAmp_GetValue(VideoCaptureOrdinalManaged ordinal, VideoProcAmpProperty procAmpProperty, ref int val, ref bool isAuto)
        {
            return getCameraValue(ordinal + ".procAmp." + procAmpProperty, ref val, ref isAuto);
        }

        public bool CameraVideoProcAmp_SetValue(VideoCaptureOrdinalManaged ordinal, VideoProcAmpProperty procAmpProperty, int val, bool isAuto)
        {
            return setCameraValue(ordinal + ".procAmp." + procAmpProperty, val, isAuto);
        }

        private bool getCameraValue(string key, ref int val, ref bool isAuto)
        {
            Tuple<int, bool> value;
            if (!mCameraValues.TryGetValue(key, out value))
            {
                return false;
            }
            val = value.Item1;
            isAuto = value.Item2;
            return true;
        }

        private bool setCameraValue(string key, int val, bool isAuto)
        {
            mCameraValues[key] = Tuple.Create(val, isAuto);
            return true;
        }

        // Audio

        public void SetSpeakerVolume(int volume)
        {
            mSpeakerVolume = volume;
        }

        public int GetSpeakerVolume()
        {
            return mSpeakerVolume;
        }

        public void SetSpeakerMute(bool bMute)
        {
        }

        public float GetSpeakerEndpointVolumeScaler()
        {
            return mSpeakerScaler;
        }

        public void SetSpeakerEndpointVolumeScaler(float level)
        {
            mSpeakerScaler = level;
        }

        public void SetAudioSpeakerPosition(string position)
        {
        }

        public void SetMicEndpointVolume(float volumeDB)
        {
        }

        public AudioDeviceEventManaged GetAudioDeviceVolume(AudioDeviceTypeManaged type)
        {
            return null;
        }

        public void EnableMicStatusEstimate(bool enable)
        {
        }

        public void StartPlayRing(string wavfile, int loopTimes)
        {
        }

        public void StopPlayRing()
        {
        }

        public void StartAudioCaptureTest()
        {
        }

        public float GetCapturePeakMeter()
        {
            return 0.0f;
        }

        // Streams the engine asks for

        public void AddVideoCapRequest(string sourceId, bool isContent, int width, int height, int frameRate)
        {
        }

        public void RemoveVideoCapRequest(string sourceId, bool isContent)
        {
        }

        public void StartAudioCapture(string sourceId, bool isContent)
        {
        }

        public void StopAudioCapture(string sourceId, bool isContent)
        {
        }

        public void StartAudioRender(string sourceId, bool isContent)
        {
        }

        public void StopAduioRender(string sourceId, bool isContent)
        {
        }

        public void UpdateVideoStreams(VideoStreamInfoManaged[] streams)
        {
        }

        public void StartMediafileRendering()
        {
        }

        public void StopMediafileRendering()
        {
        }

        // External input

        public void EnabelExternalMediaInput(bool externalPeopleVideo, bool externalPeopleAudio, bool externalContentVideo, bool externalContentAudio)
        {
        }

        public bool InputExternalVideoData(ExternalVideoData videoData)
        {
            return true;
        }

        public bool InputExternalAudioData(ExternalAudioData audioData)
        {
            return true;
        }

        // Content and screens

        public void StartContent(DualStreamTypeManaged type)
        {
        }

        public void StopContent(DualStreamTypeManaged type)
        {
        }

        public MonitorInfoManaged[] GetMonitorList()
        {
            return new MonitorInfoManaged[0];
        }

        public void SelectMonitorToShare(string monitorName)
        {
        }

        public void SelectMonitorByRect(System.Drawing.Rectangle rect)
        {
        }

        public void StartScreenCapture()
        {
        }

        public void StopScreenCapture()
        {
        }

        // Video elements (called by the UI only, on its own thread)

        public FrameworkElement GetVideoElement(string videoSourceId)
        {
            return new Border();
        }

        public FrameworkElement GetVideoElement4Camera(VideoCaptureOrdinalManaged ordinal)
        {
            return new Border();
        }

        public FrameworkElement GetVideoElement4MediaFile()
        {
            return new Border();
        }
    }
}
