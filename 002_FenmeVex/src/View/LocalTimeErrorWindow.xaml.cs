// The clock-error dialog. AppUIState opens it
// (dimming the main window, if any) when the server reports that this computer's time is wrong.
using System;
using System.Windows;

namespace FenmeVex.View
{
    /// <summary>
    /// LocalTimeErrorWindow.xaml 的交互逻辑
    /// </summary>
    public partial class LocalTimeErrorWindow : Window
    {
        public LocalTimeErrorWindow()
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
