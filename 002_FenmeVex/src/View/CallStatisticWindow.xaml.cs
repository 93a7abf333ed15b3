/*
 * Shows the service's call statistics in three tables: network, people and content. Refresh runs
 * once in the constructor and then on a two-second DispatcherTimer. Each run builds new
 * collections from getStatisticsInfo and replaces the view model's lists with them. Closing the
 * window stops the timer and tells AppUIState that the window is gone.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Threading;
using FenmeVex.ViewModel;
using VellaLix.Service;
using VellaLix.Service.Types;

namespace FenmeVex.View
{
    /// <summary>
    /// The call statistics (network, people and content streams) from the service, refreshed every
    /// two seconds while the window is open.
    /// </summary>
    public partial class CallStatisticWindow : Window
    {
        private CallStatisticViewModel mVM = new CallStatisticViewModel();
        /// <summary>
        /// A DispatcherTimer ticks on the UI thread, so Refresh can call FindResource and set
        /// view-model properties directly.
        /// </summary>
        private DispatcherTimer mTimer = new DispatcherTimer();

        public CallStatisticWindow()
        {
            InitializeComponent();
            DataContext = mVM;
            // The first refresh runs straight away, so the tables are not empty for the first two
            // seconds.
            Refresh();
            mTimer.Interval = TimeSpan.FromSeconds(2);
            mTimer.Tick += (s, e) => Refresh();
            mTimer.Start();
        }

        private void Refresh()
        {
            StatisticsInfo info = NemoServiceFactory.getNemoService().getStatisticsInfo();
            // With no statistics, the previous tables stay on screen unchanged.
            if (info == null)
            {
                return;
            }

            // New collections are assigned each time instead of changing the old ones, so each
            // tick replaces the whole table.
            ObservableCollection<CallStatictisLineItems> network = new ObservableCollection<CallStatictisLineItems>();
            if (info.networkInfo != null)
            {
                StatisticsInfo.NetworkInfo n = info.networkInfo;
                // This gives one network line: rtt, the tx and rx detected bandwidth, and then
                // jitter and loss as "tx / rx", for example "3 / 5".
                network.Add(new CallStatictisLineItems()
                {
                    mItem1 = n.rtt.ToString(),
                    mItem2 = n.txDetectBw.ToString(),
                    mItem3 = n.rxDetectBw.ToString(),
                    mItem4 = n.txJitter + " / " + n.rxJitter,
                    mItem5 = n.txLost + " / " + n.rxLost
                });
            }
            // With no network info, an empty collection is still assigned, which clears the
            // network table.
            mVM.NetworkDetectStatictis = network;
            mVM.ParticipantStatictis = MediaLines(info.people);
            mVM.ContentStatictis = MediaLines(info.content);
        }

        private ObservableCollection<CallStatictisLineItems> MediaLines(StatisticsInfo.MediaInfo media)
        {
            ObservableCollection<CallStatictisLineItems> lines = new ObservableCollection<CallStatictisLineItems>();
            // A missing media section gives an empty table rather than keeping the old rows.
            if (media == null)
            {
                return lines;
            }
            string local = (string)FindResource("statLocal");
            // Rows come in a fixed order: local audio tx, local video tx, remote audio rx, then
            // remote video rx. Audio rows fill four columns and video rows fill six, adding
            // resolution and frame rate.
            if (media.audioTxInfo != null)
            {
                foreach (StatisticsInfo.AudioInfo a in media.audioTxInfo)
                {
                    lines.Add(new CallStatictisLineItems() { mItem1 = local, mItem2 = (string)FindResource("statAudioTx"), mItem3 = a.codecType, mItem4 = a.actBw.ToString() });
                }
            }
            if (media.videoTxInfo != null)
            {
                foreach (StatisticsInfo.VideoTxInfo v in media.videoTxInfo)
                {
                    lines.Add(new CallStatictisLineItems() { mItem1 = local, mItem2 = (string)FindResource("statVideoTx"), mItem3 = v.codecType, mItem4 = v.actBw.ToString(), mItem5 = v.resolution, mItem6 = v.frameRate.ToString() });
                }
            }
            if (media.audioRxInfo != null)
            {
                foreach (StatisticsInfo.AudioInfo a in media.audioRxInfo)
                {
                    // Received streams are labelled with the remote display name, while sent
                    // streams use the localized "local" text.
                    lines.Add(new CallStatictisLineItems() { mItem1 = a.disName, mItem2 = (string)FindResource("statAudioRx"), mItem3 = a.codecType, mItem4 = a.actBw.ToString() });
                }
            }
            if (media.videoRxInfo != null)
            {
                foreach (StatisticsInfo.VideoRxInfo v in media.videoRxInfo)
                {
                    lines.Add(new CallStatictisLineItems() { mItem1 = v.disName, mItem2 = (string)FindResource("statVideoRx"), mItem3 = v.codecType, mItem4 = v.actBw.ToString(), mItem5 = v.resolution, mItem6 = v.frameRate.ToString() });
                }
            }
            return lines;
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            // The timer is stopped first, so no Refresh runs against the closed window. Then
            // AppUIState is told the window has closed.
            mTimer.Stop();
            AppUIState.getIntance().CloseCallStatisticWindow();
        }
    }
}
