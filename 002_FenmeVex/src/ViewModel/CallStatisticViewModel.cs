/*
 * Holds three lists of call statistics rows (network detection, content and participants) for a
 * view to bind to. Each list has a matching Has flag that is true only when the list is non-null
 * and holds at least one row. Assigning a list raises change notices for both the list and its
 * flag, so a view can show or hide each section from the flag.
 */
namespace FenmeVex.ViewModel
{
  using VellaLix.Service;
  using log4net;
  using VellaLix.Module.RestAPI;
  using System.Windows.Threading;
  using System.Collections.ObjectModel;
  using WinRTCSDK;
  using System.Timers;

  // use to UI level data binding.
  class CallStatisticViewModel : ObservableObject
  {
    private static ILog log = LogManager.GetLogger(typeof(CallStatisticViewModel).Name);

    /// <summary>
    /// Stays null until a caller assigns a collection; the Has flags treat null the same as an
    /// empty list.
    /// </summary>
    private ObservableCollection<CallStatictisLineItems> mNetworkDetectStatictis;
    private ObservableCollection<CallStatictisLineItems> mContentStatictis;
    private ObservableCollection<CallStatictisLineItems> mParticipantStatictis;

    public CallStatisticViewModel()
    {
    }

    public bool HasNetworkDetectStatictis
    {
      get
      {
        // Evaluated on each read, but the view hears of a change only from the setter below, so
        // adding rows to the current collection does not re-announce this flag.
        return (mNetworkDetectStatictis != null && mNetworkDetectStatictis.Count > 0);
      }
    }

    public ObservableCollection<CallStatictisLineItems> NetworkDetectStatictis
    {
      get { return this.mNetworkDetectStatictis; }
      set
      {
        this.mNetworkDetectStatictis = value;
        // The flag is derived from the list, so it is re-announced here; without this a view bound
        // to it would keep its old visibility after the list is replaced.
        RaisePropertyChanged("NetworkDetectStatictis");
        RaisePropertyChanged("HasNetworkDetectStatictis");
      }
    }

    public bool HasContentStatictis
    {
      get
      {
        return (mContentStatictis != null && mContentStatictis.Count > 0);
      }
    }

    public ObservableCollection<CallStatictisLineItems> ContentStatictis
    {
      get { return this.mContentStatictis; }
      set
      {
        this.mContentStatictis = value;
        RaisePropertyChanged("ContentStatictis");
        RaisePropertyChanged("HasContentStatictis");
      }
    }

    public bool HasParticipantStatictis
    {
      get
      {
        return (mParticipantStatictis != null && mParticipantStatictis.Count > 0);
      }
    }

    public ObservableCollection<CallStatictisLineItems> ParticipantStatictis
    {
      get { return this.mParticipantStatictis; }
      set
      {
        this.mParticipantStatictis = value;
        RaisePropertyChanged("ParticipantStatictis");
        RaisePropertyChanged("HasParticipantStatictis");
      }
    }

  }
}
