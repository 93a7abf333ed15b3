/*
 * Represents one call-history entry: the peer device, the time as DateTime ticks, and a direction
 * category (CALLING or CALLED), plus images chosen by device type. It is built either from a live
 * DeviceInfo or from a stored DBCallRecordInfo. convertToCallRecordInfo turns it back into the
 * stored form, mapping the device type to and from an integer code. ShowTime formats the stored
 * ticks relative to the current time.
 */
using VellaLix;
using VellaLix.Service.Types;
using System;
using System.Windows;
using System.Windows.Media.Imaging;


namespace FenmeVex.ViewModel
{
    class CallRecord
    {
        /// <summary>
        /// Values meant for category; the two-argument constructor accepts any int, not only these.
        /// </summary>
        public const int CALLING = 0;
        public const int CALLED = 1;
        private DeviceInfo peer;
        private long date;
        private int category;
        private BitmapImage frameImage;
        private BitmapImage image;

        /// <summary>
        /// Keeps the result of device.Clone() rather than the caller's instance and stamps the
        /// current local time in ticks. Nemo peers get a contact image plus a background frame;
        /// every other type gets only a conference frame and leaves image null.
        /// </summary>
        public CallRecord(DeviceInfo device, int category)
        {
            this.peer = device.Clone();
            this.date = System.DateTime.Now.Ticks;
            this.category = category;
            if (device.Type == EDeviceType.EDTNemo)
            {
                this.image = (BitmapImage)Application.Current.FindResource("imageDefaulContact");
                this.frameImage = (BitmapImage)Application.Current.FindResource("imageNemoBG");
            }
            else
            {
                this.frameImage = (BitmapImage)Application.Current.FindResource("imageDefaulConference");
            }
        }

        /// <summary>
        /// Same as the two-argument constructor with category fixed to CALLING.
        /// </summary>
        public CallRecord(DeviceInfo device)
        {
            this.peer = device.Clone();
            this.date = System.DateTime.Now.Ticks;
            this.category = CALLING;//默认给个呼出

            if (device.Type == EDeviceType.EDTNemo)
            {
                this.image = (BitmapImage)Application.Current.FindResource("imageDefaulContact");
                this.frameImage = (BitmapImage)Application.Current.FindResource("imageNemoBG");
            }
            else
            {
                this.frameImage = (BitmapImage)Application.Current.FindResource("imageDefaulConference");
            }
        }

        public CallRecord(DBCallRecordInfo info)
        {
            // Rebuilds the peer from stored fields, so each of the four stored strings must be
            // non-null because each is trimmed. The integer type goes through getDeviceType, so
            // codes other than 0 and 1 yield EDTUnknown.
            this.peer = new DeviceInfo(info.id.Trim(), info.displayName.Trim(), info.dialNumber.Trim(), info.portrailUrl.Trim(), getDeviceType(info.type), "", info.needPassword);
            // Keeps the saved ticks and category, not the current time.
            this.date = info.date;
            this.category = info.category;
            if (peer.Type == EDeviceType.EDTNemo)
            {
                this.image = (BitmapImage)Application.Current.FindResource("imageDefaulContact");
                this.frameImage = (BitmapImage)Application.Current.FindResource("imageNemoBG");
            }
            else
            {
                this.frameImage = (BitmapImage)Application.Current.FindResource("imageDefaulConference");
            }

        }

        /// <summary>
        /// Produces the storable form. The type is written as 0, 1 or -1, so a round trip through
        /// the DBCallRecordInfo constructor turns -1 back into EDTUnknown.
        /// </summary>
        public DBCallRecordInfo convertToCallRecordInfo()
        {
            DBCallRecordInfo callReocordInfo = new DBCallRecordInfo();
            callReocordInfo.displayName = peer.DisplayName;
            callReocordInfo.dialNumber = peer.Number;
            callReocordInfo.portrailUrl = peer.PortrailUrl;
            callReocordInfo.type = deviceTypeToInt32(peer.Type);
            callReocordInfo.needPassword = peer.NeedPassword;
            callReocordInfo.date = date;
            callReocordInfo.category = category;
            // Only meeting-room and Nemo peers get an id here, built from the dial number, e.g.
            // number 1234 gives "1234@CONFNO"; for other types id is left unassigned by this
            // method.
            if (peer.Type == EDeviceType.EDTCloudMeetingRoom || peer.Type == EDeviceType.EDTNemo)
                callReocordInfo.id = peer.Number + "@CONFNO";

            return callReocordInfo;
        }

        //属性
        public DeviceInfo Peer
        {
            get
            {
                return this.peer;
            }
            set
            {
                this.peer = value;
            }
        }

        public string ShowTime
        {
            get
            {
                string strYMD;
                // Picks the shortest format by comparing with now. A record from an earlier year
                // shows full date and time; an earlier month or a different day this year shows
                // month-day and time; a record from today shows only hour and minute. For example,
                // a call on the 3rd at 09:05 viewed on the 5th of the same month shows month "-03
                // 09:05".
                DateTime nowTime = new System.DateTime(System.DateTime.Now.Ticks);
                DateTime dbTime = new DateTime(date);
                if (nowTime.Year > dbTime.Year)
                    strYMD = string.Format("{0:yyyy-MM-dd HH:mm}", dbTime);
                else if ((nowTime.Month > dbTime.Month) || (dbTime.Day != nowTime.Day))
                    strYMD = string.Format("{0:MM-dd HH:mm}", dbTime);
                else
                    strYMD = string.Format("{0:HH:mm}", dbTime);

                return strYMD;
            }
            // Assignments are discarded; the text is recomputed from date on every read.
            set { }
        }

        public long Date
        {
            get
            {
                return this.date;
            }
            set
            {
                this.date = value;
            }
        }

        public int Category
        {
            get
            {
                return this.category;
            }
            set
            {
                this.category = value;
            }
        }

        public BitmapImage Image
        {
            get
            {
                return image;
            }
            set
            {
                this.image = value;
            }
        }

        public BitmapImage FrameImage
        {
            get
            {
                return frameImage;
            }
            set
            {
                this.frameImage = value;
            }
        }
        //private method
        private EDeviceType getDeviceType(int type)
        {
            // Reverses deviceTypeToInt32 for the two known codes: 0 is a meeting room, 1 is Nemo.
            switch (type)
            {
                case 0:
                    return EDeviceType.EDTCloudMeetingRoom;
                case 1:
                    return EDeviceType.EDTNemo;
                default:
                    break;
            }
            return EDeviceType.EDTUnknown;
        }

        /// <summary>
        /// Any type besides the two known ones is written as -1.
        /// </summary>
        private int deviceTypeToInt32(EDeviceType type)
        {
            switch (type)
            {
                case EDeviceType.EDTCloudMeetingRoom:
                    return 0;
                case EDeviceType.EDTNemo:
                    return 1;
                default:
                    break;
            }
            return -1;
        }

    }
}
