// The scheduled-meeting reminder. AppUIState
// opens it (dimming the main window) when the server reports that a scheduled meeting started,
// with AppUIState.ScheduledEvent set; Join dials that meeting as the appointment page's call link
// does.
using System;
using System.Windows;
using VellaLix.Module.WebSocket;
using VellaLix.Service;
using FenmeVex.ViewModel;

namespace FenmeVex.View
{
    /// <summary>
    /// ScheduledMeetingReminderWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ScheduledMeetingReminderWindow : Window
    {
        public ScheduledMeetingReminderWindow()
        {
            InitializeComponent();
            tbMeetingTitle.Text = AppUIState.getIntance().ScheduledEvent.title;
        }

        /// <summary>
        /// A scheduled meeting is dialled as scheduled-meeting control, so no password is asked
        /// (DataManager.onCallUrlInfo).
        /// </summary>
        private void Join_Button_Click(object sender, RoutedEventArgs e)
        {
            ScheduledEvent scheduledEvent = AppUIState.getIntance().ScheduledEvent;

            AppUIState.getIntance().IsScheduledMeeetingControl = true;
            AppUIState.getIntance().ScheduledMeeetingId = scheduledEvent.id;
            AppUIState.getIntance().CallType = UIDialType.AudioVideo;
            AppUIState.getIntance().CallSessionMode = UICallSessionMode.CallOnly;
            AppUIState.getIntance().mAnonymousCall = false;

            this.Close();
            NemoServiceFactory.getNemoService().restGetCallUrlInfo(scheduledEvent.meetingRoomNumber);
        }

        private void Cancel_Button_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            AppUIState.getIntance().SetMainWindowShadow(1);
        }
    }
}
