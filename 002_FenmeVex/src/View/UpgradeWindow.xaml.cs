/*
 * Upgrade dialog driven by an UpgradeViewModel created in the constructor. The Upgrade button
 * starts a download into the user's temp folder. The close button, the Yes button and the caption
 * close share one rule: when AppUIState.MandatoryUpgrade is set, the whole application shuts down.
 * Otherwise the view model is stopped and the window is hidden, not closed, so it can be shown
 * again.
 */
using FenmeVex.ViewModel;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Shapes;

namespace FenmeVex.View
{
    /// <summary>
    /// UpgradeWindow.xaml 的交互逻辑
    /// </summary>
    public partial class UpgradeWindow : Window
    {
        public UpgradeWindow()
        {
            InitializeComponent();
            this.DataContext = new UpgradeViewModel();
        }

        public void Init()
        {
            UpgradeViewModel vModel = (UpgradeViewModel)this.DataContext;
            vModel.init();
        }
        private void TitleBar_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                this.DragMove();
            }
        }
        private void BtnMainClose_Click(object sender, RoutedEventArgs e)
        {
            if (AppUIState.getIntance().MandatoryUpgrade)
            {
                System.Windows.Application.Current.Shutdown();
            }
            else
            {
                hideWindow();
            }
        }

        private void Yes_Button_Click(object sender, RoutedEventArgs e)
        {
            if (AppUIState.getIntance().MandatoryUpgrade)
            {
                System.Windows.Application.Current.Shutdown();
            }
            else
            {
                hideWindow();
            }
        }

        private void upgrade_Click(object sender, RoutedEventArgs e)
        {
            // GetTempPath gives the current user's temp folder, and the view model receives it as
            // the download target.
            string temp = System.IO.Path.GetTempPath();
            UpgradeViewModel vModel = (UpgradeViewModel)this.DataContext; 
            vModel.startDownload(temp);
        }

        /// <summary>
        /// The caption's close acts as the close button, so AppUIState can show the window again.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Cancelling keeps the window object alive; the shared close logic then decides
            // between shutting down and hiding.
            e.Cancel = true;
            BtnMainClose_Click(sender, null);
        }

        private void hideWindow()
        {
            UpgradeViewModel vModel = (UpgradeViewModel)this.DataContext;
            // The view model is stopped before the window is hidden.
            vModel.stop();

            Hide();
        }
    }
}
