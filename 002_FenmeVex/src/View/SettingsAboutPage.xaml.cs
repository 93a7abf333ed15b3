/*
 * Shows the about settings page and adjusts its download section by the customization key held in
 * AppUIState. Upgrade checks go to the service layer, and download-link clicks go to the system's
 * default URL handler. The page binds to an AboutViewModle instance and keeps no state beyond the
 * Lorlelia link.
 */
using log4net;
using FenmeVex.ViewModel;
using VellaLix.Service;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace FenmeVex.View
{
    /// <summary>
    /// SettingsAboutPage.xaml 的交互逻辑
    /// </summary>
    public partial class SettingsAboutPage : Page
    {
        /// <summary>
        /// Link opened for the Lorlelia edition; it is also shown as the download text.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(typeof(SettingsAboutPage).Name);
        private string DownloadWebsiteLorlelia = "http://www.partner-edition.example/videoconference/product.html";
        public SettingsAboutPage()
        {
            InitializeComponent();
            DataContext = new AboutViewModle();
            // Keys matching RENREDEXCustomizedName or ValsaZaCustomizedName hide the whole
            // download panel. LorleliaCustomizedName only swaps the displayed link, and any other
            // key keeps the text set in the XAML.
            if (AppUIState.getIntance().CustomerizedKey.Equals(AppUIState.getIntance().RENREDEXCustomizedName) ||
            AppUIState.getIntance().CustomerizedKey.Equals(AppUIState.getIntance().ValsaZaCustomizedName))
            {
                spAppDownload.Visibility = Visibility.Collapsed;
            }
            else if (AppUIState.getIntance().CustomerizedKey.Equals(AppUIState.getIntance().LorleliaCustomizedName))
            {
                DownloadWebsiteTb.Text = DownloadWebsiteLorlelia;
            }
        }

        private void CheckUpgradeBtn_Click(object sender, RoutedEventArgs e)
        {
            // With upgradeEnable off the button does nothing, and this page does not handle the
            // outcome of the check.
            if (AppUIState.getIntance().CommonDebugConfig.upgradeEnable)
            {
                NemoServiceFactory.getNemoService().restGetLatestVersion("desktop_pc");
            }
        }

        private void appDownload_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Process.Start hands the address to the system's default handler; a failure is logged
            // as a warning so the click does not throw into the UI.
            try
            {
                if (AppUIState.getIntance().CustomerizedKey.Equals(AppUIState.getIntance().LorleliaCustomizedName))
                {
                    System.Diagnostics.Process.Start(DownloadWebsiteLorlelia);
                }
                else
                {
                    System.Diagnostics.Process.Start("http://www.product-vendor.example/download");
                }
            }
            catch (Exception exp)
            {
                log.Warn("fail to open forgetPassword url " + exp.Message);
            }
        }
    }
}
