using System.Windows;
using System.Windows.Controls;
using FenmeVex.ViewModel;

namespace FenmeVex.View
{
    /// <summary>
    /// The enterprise contacts list inside the contacts tab; its data is ContactPageViewModel.
    /// </summary>
    public partial class EnterpriseContacts : Page
    {
        public EnterpriseContacts()
        {
            InitializeComponent();
            this.DataContext = new ContactPageViewModel();
        }

        private void CallBtn_Click(object sender, RoutedEventArgs e)
        {
            ((ContactPageViewModel)this.DataContext).callContact((DeviceInfo)((Button)sender).DataContext);
        }
    }
}
