/*
 * Edits the user's cloud meeting room: its display name, a call password, a host password and the
 * auto-mute mode. Init copies the room from AppUIState into the controls. After that, each
 * lost-focus or mute-selection event runs SetCloudMeetingConfig, which writes the control values
 * back into the room, mirrors both passwords into DataManager (the page's binding source) and
 * sends the room through restModifyCloudMeeting. The two invalid flags, set by the password
 * handlers, block that write-back while either password breaks the format rule.
 */
using log4net;
using FenmeVex.ViewModel;
using VellaLix.Module.RestAPI;
using VellaLix.Service;
using System.Windows;
using System.Windows.Controls;
using System.Text.RegularExpressions;

namespace FenmeVex.View
{
    /// <summary>
    /// SettingsCloudMeetingPage.xaml 的交互逻辑
    /// </summary>
    public partial class SettingsCloudMeetingPage : Page
    {
        CloudMeetingRoom mCloudMeetingRoom = new CloudMeetingRoom();
        private bool mCallMeetingPasswordInvaild = false;
        private bool mHostMeetingPasswordInvaild = false;
        /// <summary>
        /// True while Init fills the controls, so the change events this raises do not send
        /// half-loaded values back to the service.
        /// </summary>
        private bool mIsInit = true;

        public SettingsCloudMeetingPage()
        {
            InitializeComponent();
            Init();
            this.DataContext = DataManager.GetInstance();
        }

        public void Init()
        {
            mIsInit = true;
            mCloudMeetingRoom = AppUIState.getIntance().CloudMeetingRoom;

            tbCloudMeetingName.Text = mCloudMeetingRoom.displayName;
            tbCloudMeetingCallPassword.Text = mCloudMeetingRoom.password;
            tbCloudMeetingHostPassword.Text = mCloudMeetingRoom.meetingControlPassword;

            DataManager.GetInstance().CloudMeetingCallPassword = tbCloudMeetingCallPassword.Text;
            DataManager.GetInstance().CloudMeetingHostPassword = tbCloudMeetingHostPassword.Text;

            MuteModeCB.Items.Clear();
            MuteModeCB.Items.Add((string)Application.Current.FindResource("cloudMeetingSetIntelligentMute"));
            MuteModeCB.Items.Add((string)Application.Current.FindResource("cloudMeetingSetAllMute"));
            MuteModeCB.Items.Add((string)Application.Current.FindResource("cloudMeetingSetUnMute"));
            // autoMute is used directly as an index into the three items just added, so 0, 1 and 2
            // mean intelligent mute, mute all and unmute, in that order; changing the add order
            // changes what is saved.
            MuteModeCB.SelectedIndex = mCloudMeetingRoom.autoMute;

            mCallMeetingPasswordInvaild = false;
            mHostMeetingPasswordInvaild = false;
            CallMeetingPasswdHint.Visibility = Visibility.Collapsed;
            HostMeetingPasswordHint.Visibility = Visibility.Collapsed;
            mIsInit = false;
        }

        private void SetCloudMeetingConfig()
        {
            if (mIsInit)
            {
                return;
            }
            // One invalid password blocks the whole update, including a changed name or mute mode,
            // until both fields are valid again.
            if ((!mCallMeetingPasswordInvaild) && (!mHostMeetingPasswordInvaild))
            {
                mCloudMeetingRoom.displayName = tbCloudMeetingName.Text;
                mCloudMeetingRoom.password = tbCloudMeetingCallPassword.Text;
                mCloudMeetingRoom.meetingControlPassword = tbCloudMeetingHostPassword.Text;
                mCloudMeetingRoom.autoMute = MuteModeCB.SelectedIndex;

                DataManager.GetInstance().CloudMeetingCallPassword = tbCloudMeetingCallPassword.Text;
                DataManager.GetInstance().CloudMeetingHostPassword = tbCloudMeetingHostPassword.Text;

                AppUIState.getIntance().CloudMeetingRoom = mCloudMeetingRoom;
                NemoServiceFactory.getNemoService().restModifyCloudMeeting(mCloudMeetingRoom);
            }
        }

        private void tbCloudMeetingName_LostFocus(object sender, RoutedEventArgs e)
        {
            SetCloudMeetingConfig();
        }

        private void tbCloudMeetingCallPassword_LostFocus(object sender, RoutedEventArgs e)
        {
            string callPassword = tbCloudMeetingCallPassword.Text;
            bool validNumb = Regex.IsMatch(callPassword, @"^[0-9]\d*$");
            int pwdLen = callPassword.Length;
            // Accepted only when empty or exactly six characters that match the digit pattern: ""
            // and "123456" pass, "12345" fails on length and "12a456" fails on the pattern.
            if ((pwdLen == 0) || ((pwdLen == 6) && (validNumb != false)))
            {
                mCallMeetingPasswordInvaild = false;
                CallMeetingPasswdHint.Visibility = Visibility.Collapsed;
            }
            else
            {
                mCallMeetingPasswordInvaild = true;
                CallMeetingPasswdHint.Visibility = Visibility.Visible;
            }
            SetCloudMeetingConfig();
        }

        private void tbCloudMeetingHostPassword_LostFocus(object sender, RoutedEventArgs e)
        {
            string hostPassword = tbCloudMeetingHostPassword.Text;
            bool validNumb = Regex.IsMatch(hostPassword, @"^[0-9]\d*$");
            int pwdLen = hostPassword.Length;
            // Same rule as the call password; the hint stays visible and saving stays blocked
            // until this field is fixed.
            if ((pwdLen == 0) || ((pwdLen == 6) && (validNumb != false)))
            {
                mHostMeetingPasswordInvaild = false;
                HostMeetingPasswordHint.Visibility = Visibility.Collapsed;
            }
            else
            {
                mHostMeetingPasswordInvaild = true;
                HostMeetingPasswordHint.Visibility = Visibility.Visible;
            }
            SetCloudMeetingConfig();
        }

        private void MuteModeCB_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            SetCloudMeetingConfig();
        }
    }
}
