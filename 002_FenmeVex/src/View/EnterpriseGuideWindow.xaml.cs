// The enterprise guide. MainWindow opens it
// (through AppUIState.OpenEnterpriseGuideWindow, which dims the main window) when the signed-in
// user is in no enterprise; it tells the user so.
using System;
using System.Windows;

namespace FenmeVex.View
{
    /// <summary>
    /// EnterpriseGuideWindow.xaml 的交互逻辑
    /// </summary>
    public partial class EnterpriseGuideWindow : Window
    {
        public EnterpriseGuideWindow()
        {
            InitializeComponent();
        }

        private void Yes_Button_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            AppUIState.getIntance().SetMainWindowShadow(1);
        }
    }
}
