using VellaLix;
using VellaLix.Utils.Common;
using System;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace FenmeVex.ViewModel
{
    class AboutViewModle : ObservableObject
    {
        /// <summary>
        /// Starts empty, so the constructor's first non-empty assignment differs and raises a
        /// change.
        /// </summary>
        private string version = string.Empty;
        /// <summary>
        /// Field initializers run before the constructor body, so these defaults remain whenever no
        /// customization branch matches. FindResource throws if a key is missing, and the cast
        /// throws if the resource is of another type.
        /// </summary>
        private BitmapImage mBusinessLogo = (BitmapImage) Application.Current.FindResource("imgLoginLogo"); //鍟嗕笟logo
        private string mBussinessCopyright = (string)Application.Current.FindResource("copyRight"); //鍟嗕笟鐗堟潈

        public AboutViewModle()
        {
            string VERSION = (string)Application.Current.FindResource("version");
            // Joins the resource prefix, a space and the software version, e.g. prefix "V" and
            // version "1.2" give "V 1.2".
            Version = VERSION + " " + VersionUtil.getSoftwareVersion();

            if (AppUIState.getIntance().CustomerizedKey.Equals(AppUIState.getIntance().RENREDEXCustomizedName))
            {
                BusinessLogo = (BitmapImage)Application.Current.FindResource("imgRENREDEXLogoBig");
            }
            else if (AppUIState.getIntance().CustomerizedKey.Equals(AppUIState.getIntance().LorleliaCustomizedName))
            {
                BusinessLogo = (BitmapImage)Application.Current.FindResource("imgLorleliaLogoBig");
                BussinessCopyright = (string)Application.Current.FindResource("CUSTOM_LORLELIA_COPY_RIGHT");
            }
            else if (AppUIState.getIntance().CustomerizedKey.Equals(AppUIState.getIntance().ValsaZaCustomizedName))
            {
                BusinessLogo = (BitmapImage)Application.Current.FindResource("imgValsaZaLogoBig");
                BussinessCopyright = (string)Application.Current.FindResource("CUSTOM_VALSAZA_COPY_RIGHT");
            }

        }

        /// <summary>
        /// 关于-我们产品logo
        /// </summary>
        public BitmapImage BusinessLogo
        {
            set
            {
                // Null is ignored, but unlike the other setters an unchanged value still raises a
                // notification.
                if (null != value)
                {
                    this.mBusinessLogo = value;
                    RaisePropertyChanged("BusinessLogo");
                }
            }
            get
            {
                return this.mBusinessLogo;
            }
        }

        /// <summary>
        /// 关于-我们产品版权文字
        /// </summary>
        public string BussinessCopyright
        {
            set
            {
                if (null != value && !(value.Equals(mBussinessCopyright)))
                {
                    this.mBussinessCopyright = value;
                    RaisePropertyChanged("BussinessCopyright");
                }
            }
            get
            {
                return this.mBussinessCopyright;
            }
        }

        public string Version
        {
            set
            {
                // Null or an unchanged string is ignored.
                if ((null != value) && (!version.Equals(value)))
                {
                    version = value;
                    RaisePropertyChanged("Version");
                }
            }
            get
            {
                return version;
            }
        }

    }
}
