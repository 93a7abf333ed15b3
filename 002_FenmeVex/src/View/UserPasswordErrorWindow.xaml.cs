// The wrong-account-or-password dialog.
// LoginViewModel creates it and calls ShowDialog itself, so the constructor does not show it.
using System.Windows;

namespace FenmeVex.View
{
    /// <summary>
    /// UserPasswordErrorWindow.xaml 的交互逻辑
    /// </summary>
    public partial class UserPasswordErrorWindow : Window
    {
        public UserPasswordErrorWindow()
        {
            InitializeComponent();
        }

        private void Yes_Button_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
