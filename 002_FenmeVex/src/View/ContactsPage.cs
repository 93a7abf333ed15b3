/*
 * Hosts a single EnterpriseContacts sub-page in a frame and forwards profile, call-URL,
 * contact-list and connection updates to its ContactPageViewModel. Each forward casts the
 * sub-page's DataContext again. Contact-list work is queued on the AppUIState dispatcher rather
 * than run inline. Selecting the tab shows cached devices or loads them from the database, and
 * then asks the service for the enterprise contact list.
 */
using System;

using System.Windows;
using System.Windows.Controls;
using FenmeVex.ViewModel;
using VellaLix.Module.RestAPI;
using VellaLix.Service;
using System.Windows.Threading;
using System.Windows.Navigation;

namespace FenmeVex.View
{
    /// <summary>
    /// ContactsPage.xaml 的交互逻辑
    /// </summary>
    public partial class ContactsPage : Page
    {
        object pageObj;
        /// <summary>
        /// Its DataContext must be a ContactPageViewModel, because every cast below would otherwise
        /// throw InvalidCastException.
        /// </summary>
        EnterpriseContacts mEnterpriseContacts = new EnterpriseContacts();
        private static log4net.ILog log = log4net.LogManager.GetLogger(typeof(ContactsPage).Name);

        public ContactsPage()
        {
            InitializeComponent();
            this.DataContext = DataManager.GetInstance();
            JoinConferenceBtn_Click(null, null);
        }

        public void Init()
        {
            JoinConferenceBtn_Click(null, null);
        }

        /// <summary>
        /// NoCallFunction is copied from AppUIState before the profile is passed on, so the view
        /// model handles the profile with the current flag.
        /// </summary>
        public void onUserProfileChanged(UserProfile userProfile)
        {
            ((ContactPageViewModel)mEnterpriseContacts.DataContext).NoCallFunction = AppUIState.getIntance().mNoCallFunction;
            ((ContactPageViewModel)mEnterpriseContacts.DataContext).onUserProfileChanged(userProfile);
        }
        /// <summary>
        /// The call type comes from the shared AppUIState, not from the response.
        /// </summary>
        public void onCallUrlInfo(CallUrlInfoResponse urlInfo, RestAPIResults err)
        {
            ((ContactPageViewModel)mEnterpriseContacts.DataContext).onCallUrlInfo(urlInfo, AppUIState.getIntance().CallType, err);
        }

        public void onEnterContactsEvent(EntContResponse enterpriseContacts, RestAPIResults err)
        {
            // BeginInvoke queues the work on the dispatcher, so this method returns before the
            // view model is updated.
            AppUIState.getIntance().AppDispatcher.BeginInvoke(new Action(() =>
            {
                bool change = ((ContactPageViewModel)mEnterpriseContacts.DataContext).updateContactInfo(enterpriseContacts, err);
                // A reported change, or an empty Devices list, triggers a reload from the
                // database. Otherwise the display is refreshed from the devices already held.
                if (true == change || ((ContactPageViewModel)mEnterpriseContacts.DataContext).Devices.Count == 0)
                {
                    ((ContactPageViewModel)mEnterpriseContacts.DataContext).getContactFromDatabase();
                }
                else
                {
                    ((ContactPageViewModel)mEnterpriseContacts.DataContext).updateDisplayFromDevices();
                }
                // This check runs after the reload, so it tests whether the database also produced
                // no devices.
                if (((ContactPageViewModel)mEnterpriseContacts.DataContext).Devices.Count == 0)
                {
                    //假如设备列表是空的那么重置DBConact的version
                    log.Warn("reset dbconnact version to 0, then force update contact list.");
                    ((ContactPageViewModel)mEnterpriseContacts.DataContext).updataDBContactVersion2Zero();
                }

            }));
           
        }

        public void setServerConnected(bool bConnected)
        {
            ((ContactPageViewModel)mEnterpriseContacts.DataContext).ServerConnected = bConnected;
        }


        private void reset_status()
        {
            JoinConferenceBtn.Visibility = Visibility.Visible;
            JoinConferenceOnBtn.Visibility = Visibility.Hidden;
        }

        private void JoinConferenceBtn_Click(object sender, RoutedEventArgs e)
        {
            this.reset_status();
            JoinConferenceBtn.Visibility = Visibility.Collapsed;
            JoinConferenceOnBtn.Visibility = Visibility.Visible;
            pageObj = mEnterpriseContacts;
            PageFrame.NavigationService.Navigate(mEnterpriseContacts); //调用页面导航方法  

            // The work is queued on the dispatcher and runs after this handler has returned from
            // navigation.
            AppUIState.getIntance().AppDispatcher.BeginInvoke(new Action(() =>
            {
                ((ContactPageViewModel)mEnterpriseContacts.DataContext).GetContactListSta = 0;
                // Cached devices are shown if any exist, and the database is the fallback when the
                // list is empty.
                if (((ContactPageViewModel)mEnterpriseContacts.DataContext).Devices.Count > 0)
                {
                    ((ContactPageViewModel)mEnterpriseContacts.DataContext).updateDisplayFromDevices();
                }
                else
                {
                    ((ContactPageViewModel)mEnterpriseContacts.DataContext).getContactFromDatabase();
                }
                // The service request comes after the local data is displayed, so existing
                // contacts appear before fresh ones are requested.
                NemoServiceFactory.getNemoService().restGetEnterpriseContacts();
            }));
        }
    }
}
