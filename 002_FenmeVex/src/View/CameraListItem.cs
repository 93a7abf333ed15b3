using WinRTCSDK;

namespace FenmeVex.View
{
    /// <summary>
    /// A media device as an item of the device combo boxes; it shows the device name.
    /// </summary>
    public class CameraListItem
    {
        public MediaDevInfoManaged DevInfo { get; private set; }

        public CameraListItem(MediaDevInfoManaged devInfo)
        {
            DevInfo = devInfo;
        }

        public override string ToString()
        {
            return DevInfo.friendlyName;
        }
    }
}
