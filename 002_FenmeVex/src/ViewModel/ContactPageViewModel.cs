using log4net;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using VellaLix.Module.RestAPI;
using VellaLix.Service;
using VellaLix.Service.Types;

namespace FenmeVex.ViewModel
{
    /// <summary>
    /// Data of the enterprise contacts page: the contacts kept in the local store, brought up to
    /// date from restGetEnterpriseContacts, shown as Contacts and called through callContact.
    /// </summary>
    class ContactPageViewModel : ObservableObject
    {
        private static ILog log = LogManager.GetLogger(typeof(ContactPageViewModel).Name);

        /// <summary>
        /// deviceType values of the stored contacts: people (app users), rooms and H.323 devices.
        /// </summary>
        private const string DEVICE_TYPE_USER = "USER";
        private const string DEVICE_TYPE_NEMO = "NEMO";
        private const string DEVICE_TYPE_H323 = "H323";
        private static readonly string[] DEVICE_TYPES = { DEVICE_TYPE_USER, DEVICE_TYPE_NEMO, DEVICE_TYPE_H323 };

        /// <summary>
        /// GetContactListSta values: request sent, list received, request failed.
        /// </summary>
        public const int CONTACT_LIST_LOADING = 0;
        public const int CONTACT_LIST_DONE = 1;
        public const int CONTACT_LIST_FAILED = 2;

        /// <summary>
        /// Account whose contacts are stored (the version rows are kept per user).
        /// </summary>
        private string mUserId = string.Empty;

        /// <summary>
        /// The stored contacts as last read from the database.
        /// </summary>
        public List<DBEnterpriseContactInfo> Devices { get; private set; }

        /// <summary>
        /// What the page shows.
        /// </summary>
        public ObservableCollection<DeviceInfo> Contacts { get; private set; }

        public ContactPageViewModel()
        {
            Devices = new List<DBEnterpriseContactInfo>();
            Contacts = new ObservableCollection<DeviceInfo>();
        }

        private bool mNoCallFunction = false;
        public bool NoCallFunction
        {
            get { return mNoCallFunction; }
            set
            {
                mNoCallFunction = value;
                RaisePropertyChanged("NoCallFunction");
            }
        }

        private bool mServerConnected = true;
        public bool ServerConnected
        {
            get { return mServerConnected; }
            set
            {
                mServerConnected = value;
                RaisePropertyChanged("ServerConnected");
            }
        }

        private int mGetContactListSta = CONTACT_LIST_LOADING;
        public int GetContactListSta
        {
            get { return mGetContactListSta; }
            set
            {
                mGetContactListSta = value;
                RaisePropertyChanged("GetContactListSta");
            }
        }

        public void onUserProfileChanged(UserProfile userProfile)
        {
            if (userProfile != null)
            {
                mUserId = String.Format("{0}", userProfile.id);
            }
        }

        /// <summary>
        /// The dial itself is done by DataManager.onCallUrlInfo (the main window passes the reply
        /// to both); here a failed lookup is only logged.
        /// </summary>
        public void onCallUrlInfo(CallUrlInfoResponse urlInfo, UIDialType dialType, RestAPIResults err)
        {
            if (urlInfo == null)
            {
                log.Warn("onCallUrlInfo failed for " + dialType + ", err: " + err);
            }
        }

        /// <summary>
        /// Writes the server's additions and removals into the store and the new list version of
        /// each enterprise. Returns true when the stored contacts changed.
        /// </summary>
        public bool updateContactInfo(EntContResponse enterpriseContacts, RestAPIResults err)
        {
            if (err != RestAPIResults.REST_API_SUCCESS || enterpriseContacts == null || enterpriseContacts.enterprises == null)
            {
                log.Warn("updateContactInfo failed, err: " + err);
                GetContactListSta = CONTACT_LIST_FAILED;
                return false;
            }

            bool changed = false;
            foreach (contactProfile enterprise in enterpriseContacts.enterprises)
            {
                if (enterprise.remove != null)
                {
                    List<string> ids = new List<string>();
                    if (enterprise.remove.users != null)
                    {
                        ids.AddRange(enterprise.remove.users);
                    }
                    if (enterprise.remove.nemos != null)
                    {
                        ids.AddRange(enterprise.remove.nemos);
                    }
                    if (ids.Count > 0)
                    {
                        NemoServiceFactory.getNemoService().dbDeleteEntContactInfoWithIds(ids);
                        changed = true;
                    }
                }

                if (enterprise.add != null)
                {
                    List<DBEnterpriseContactInfo> contacts = new List<DBEnterpriseContactInfo>();
                    if (enterprise.add.users != null)
                    {
                        foreach (UserItem user in enterprise.add.users)
                        {
                            contacts.Add(new DBEnterpriseContactInfo(user.id, user.uId, user.phone, user.name, user.pic, DEVICE_TYPE_USER));
                        }
                    }
                    if (enterprise.add.nemos != null)
                    {
                        foreach (NemoItem nemo in enterprise.add.nemos)
                        {
                            contacts.Add(new DBEnterpriseContactInfo(nemo.id, nemo.systemId, nemo.number, nemo.name, nemo.avatar, DEVICE_TYPE_NEMO));
                        }
                    }
                    if (enterprise.add.h323s != null)
                    {
                        foreach (H323Item h323 in enterprise.add.h323s)
                        {
                            contacts.Add(new DBEnterpriseContactInfo(h323.id, "", h323.identifier, h323.displayName, h323.avatar, DEVICE_TYPE_H323));
                        }
                    }
                    if (contacts.Count > 0)
                    {
                        NemoServiceFactory.getNemoService().dbUpdateEntContactInfoWitchList(contacts);
                        changed = true;
                    }
                }

                EnterpriseContactVersion version = new EnterpriseContactVersion();
                version.userID = mUserId;
                version.enterpriseId = enterprise.id;
                version.vs = enterprise.vs;
                NemoServiceFactory.getNemoService().dbUpdateContactsVersion(version);
            }

            GetContactListSta = CONTACT_LIST_DONE;
            return changed;
        }

        public void getContactFromDatabase()
        {
            Devices.Clear();
            Dictionary<string, List<DBEnterpriseContactInfo>> stored = NemoServiceFactory.getNemoService().dbGetEntContactInfoWithTypes(DEVICE_TYPES);
            foreach (string type in DEVICE_TYPES)
            {
                if (stored != null && stored.ContainsKey(type))
                {
                    Devices.AddRange(stored[type]);
                }
            }
            updateDisplayFromDevices();
        }

        public void updateDisplayFromDevices()
        {
            Contacts.Clear();
            foreach (DBEnterpriseContactInfo device in Devices)
            {
                EDeviceType type = DEVICE_TYPE_H323.Equals(device.deviceType) ? EDeviceType.EDTH323
                    : DEVICE_TYPE_NEMO.Equals(device.deviceType) ? EDeviceType.EDTNemo : EDeviceType.EDTAPP;
                Contacts.Add(new DeviceInfo(device.id, device.name, device.number, device.url, type, "", false));
            }
        }

        /// <summary>
        /// An empty list makes the next request ask for every contact again (version 0).
        /// </summary>
        public void updataDBContactVersion2Zero()
        {
            EnterpriseContactVersion version = new EnterpriseContactVersion();
            version.userID = mUserId;
            version.vs = 0;
            NemoServiceFactory.getNemoService().dbUpdateContactsVersion(version);
        }

        /// <summary>
        /// Calls a contact the way the meeting pages do: look up its call URL; the reply dials.
        /// </summary>
        public void callContact(DeviceInfo contact)
        {
            if (NoCallFunction || contact.Number == null || contact.Number.Length <= 0)
            {
                return;
            }
            log.Info("call contact " + contact.DisplayName + " " + contact.Number);
            DataManager.GetInstance().callNumber = contact.Number;
            AppUIState.getIntance().CallType = UIDialType.AudioVideo;
            AppUIState.getIntance().IsScheduledMeeetingControl = false;
            AppUIState.getIntance().CallSessionMode = UICallSessionMode.CallOnly;
            AppUIState.getIntance().mAnonymousCall = false;
            NemoServiceFactory.getNemoService().restGetCallUrlInfo(contact.Number);
        }
    }
}
