/*
 * Shows and edits the TCP (web) and UDP (media) proxy settings held in the shared AppUIState. Init
 * loads the stored DBProxyInfo, fills both combo boxes with a "none" entry at index 0 and a
 * "manual" entry at index 1, and shows the host and port fields only for "manual". OK checks the
 * input and applies each changed side to the Nemo service with setWebProxy or setMediaProxy. If
 * anything changed, it saves the whole record with dbUpdateProxyInfo, writes it back to AppUIState
 * and raises YesClicked. The two tab buttons switch between the TCP and UDP panels by toggling
 * their visibility.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using VellaLix.Service.Types;
using VellaLix.Service;
using FenmeVex.View.Utils;
using System.Windows.Media.Animation;

namespace FenmeVex.View
{
    /// <summary>
    /// ProxySetWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ProxySetWindow : Window
    {
        /// <summary>
        /// Callback type for YesClicked, which is raised only after OK has applied and saved at
        /// least one proxy change.
        /// </summary>
        public delegate void delYesClicked();
        public event delYesClicked YesClicked;

        bool mTcpTabEnable = true;
        /// <summary>
        /// Set by OK when it applies any proxy change; Window_Closed reads it to decide whether to
        /// call SetMainWindowShadow(1).
        /// </summary>
        bool mIsCfgChanged;
        DBProxyInfo mProxyInfo = new DBProxyInfo();

        public ProxySetWindow()
        {
            InitializeComponent();
            Init();
        }

        private void Init()
        {
            // Replaces the instance from the field initializer; its type and udpType values act as
            // combo indices, 0 for none and 1 for manual.
            mProxyInfo = AppUIState.getIntance().ProxyInfo;

            // Init tabs
            TCP_proxy_Click(null, null);

            // Init TCP Proxy content
            ProxySetCB.Items.Add(Application.Current.FindResource("proxySettingNull"));
            ProxySetCB.Items.Add(Application.Current.FindResource("proxySettingManual"));
            // The items must be added before this line so that both index 0 and index 1 exist; the
            // handler is then called directly because it reads only SelectedIndex, so null
            // arguments are enough to sync the panel.
            ProxySetCB.SelectedIndex = mProxyInfo.type;
            ProxySetCB_SelectionChanged(null, null);

            // Init UDP Proxy content
            UDPProxySetCB.Items.Add(Application.Current.FindResource("proxySettingNull"));
            UDPProxySetCB.Items.Add(Application.Current.FindResource("proxySettingManual"));
            UDPProxySetCB.SelectedIndex = mProxyInfo.udpType;
            UDPProxySetCB_SelectionChanged(null, null);

            ProxyHostTB.Text = mProxyInfo.host;
            // Ports are shown as text, and OK later compares that text with port.ToString(). For
            // example, "08080" against a stored 8080 counts as a change.
            ProxyPortTB.Text = mProxyInfo.port.ToString();

            UDPProxyHostTB.Text = mProxyInfo.udpHost;
            UDPProxyPortTB.Text = mProxyInfo.udpPort.ToString();
        }

        private void TitleBar_MouseMove(object sender, MouseEventArgs e)
        {
            // DragMove is only valid while the left button is down, so moves without a press are
            // ignored.
            if (e.LeftButton == MouseButtonState.Pressed)
                this.DragMove();
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            // The shadow call is made only when no proxy setting was applied during this window's
            // life.
            if (!mIsCfgChanged)
            {
                AppUIState.getIntance().SetMainWindowShadow(1);
            }

            this.Close();
        }

        private void Cancel_Button_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void Yes_Button_Click(object sender, RoutedEventArgs e)
        {
            int tcpType = ProxySetCB.SelectedIndex;
            int udpType = UDPProxySetCB.SelectedIndex;
            // A manual proxy with an empty host or a port that is not a number ignores OK and
            // leaves the window open without a message.
            if ((tcpType == 1 && (ProxyHostTB.Text == string.Empty || !int.TryParse(ProxyPortTB.Text, out _))) || 
                (udpType == 1 && (UDPProxyHostTB.Text == string.Empty || !int.TryParse(UDPProxyPortTB.Text, out _))))
            {
                return;
            }
            // There is no change when both sides match their stored type, host and port, or when
            // both sides were and still are "none", since host and port don't matter for "none".
            if ((tcpType == mProxyInfo.type && ProxyHostTB.Text == mProxyInfo.host && ProxyPortTB.Text == mProxyInfo.port.ToString()) 
                && (udpType == mProxyInfo.udpType && UDPProxyHostTB.Text == mProxyInfo.udpHost && UDPProxyPortTB.Text == mProxyInfo.udpPort.ToString()) 
                || (tcpType == mProxyInfo.type && tcpType == 0 && udpType == mProxyInfo.udpType && udpType == 0))
            {
                this.Close();
            }

            // Switching TCP to "none" clears the web proxy with an empty host and port -1; the
            // stored host and port are kept, so they refill the text boxes next time.
            if (tcpType != mProxyInfo.type && tcpType == 0)
            {
                mIsCfgChanged = true;
                mProxyInfo.type = tcpType;
                NemoServiceFactory.getNemoService().setWebProxy(string.Empty, -1);
            }
            else if ((tcpType != mProxyInfo.type && tcpType == 1) || 
                (tcpType == mProxyInfo.type && tcpType == 1 && (ProxyHostTB.Text != mProxyInfo.host || ProxyPortTB.Text != mProxyInfo.port.ToString())))
            {
                // A manual TCP proxy is applied when the type switches to manual, or when it stays
                // manual and the host or port text differs from the stored values. For example,
                // stored 8080 with text "8080" is left untouched.
                mIsCfgChanged = true;
                mProxyInfo.type = tcpType;
                mProxyInfo.host = ProxyHostTB.Text;
                // The port was checked to be a number above.
                mProxyInfo.port = Convert.ToInt32(ProxyPortTB.Text);
                NemoServiceFactory.getNemoService().setWebProxy(mProxyInfo.host, mProxyInfo.port);
            }

            // UDP follows the same rules as TCP but calls setMediaProxy; choosing "none" clears it
            // with an empty host and port -1.
            if (udpType != mProxyInfo.udpType && udpType == 0)
            {
                mIsCfgChanged = true;
                mProxyInfo.udpType = udpType;
                NemoServiceFactory.getNemoService().setMediaProxy(string.Empty, -1);
            }
            else if ((udpType != mProxyInfo.udpType && udpType == 1) || 
                (udpType == mProxyInfo.udpType && udpType == 1 && (UDPProxyHostTB.Text != mProxyInfo.udpHost || UDPProxyPortTB.Text != mProxyInfo.udpPort.ToString())))
            {
                mIsCfgChanged = true;
                mProxyInfo.udpType = udpType;
                mProxyInfo.udpHost = UDPProxyHostTB.Text;
                // The UDP port text passed the numeric check at the top of this method, so the
                // conversion gets a parseable number.
                mProxyInfo.udpPort = Convert.ToInt32(UDPProxyPortTB.Text);
                NemoServiceFactory.getNemoService().setMediaProxy(mProxyInfo.udpHost, mProxyInfo.udpPort);
            }

            if (mIsCfgChanged)
            {
                // The whole record is stored in the string form produced by DBProxyInfo.ToString,
                // including the side that did not change.
                NemoServiceFactory.getNemoService().dbUpdateProxyInfo(mProxyInfo.ToString());
                AppUIState.getIntance().ProxyInfo = mProxyInfo;
                // Raised only if something subscribed; without a subscriber the save still
                // happens.
                if (YesClicked != null)
                {
                    YesClicked();
                }
            }
            this.Close();
        }

        private void BtnMainClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void ProxySetCB_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Index 0 is the "none" entry, which has no host or port to edit, so the panel is
            // collapsed.
            if (ProxySetCB.SelectedIndex == 0)
            {
                ProxyContentSP.Visibility = Visibility.Collapsed;
            }
            else
            {
                ProxyContentSP.Visibility = Visibility.Visible;
            }
        }

        private void UDPProxySetCB_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (UDPProxySetCB.SelectedIndex == 0)
            {
                UDPProxyContentSP.Visibility = Visibility.Collapsed;
            }
            else
            {
                UDPProxyContentSP.Visibility = Visibility.Visible;
            }
        }

        private void TCP_proxy_Click(object sender, RoutedEventArgs e)
        {
            // TCP and UDP tabs are two panels of which exactly one is visible; Init starts on TCP.
            TCPProxySP.Visibility = Visibility.Visible;
            UDPProxySP.Visibility = Visibility.Collapsed;
        }

        private void UDP_proxy_Click(object sender, RoutedEventArgs e)
        {
            TCPProxySP.Visibility = Visibility.Collapsed;
            UDPProxySP.Visibility = Visibility.Visible;
        }
    }
}
