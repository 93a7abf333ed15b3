/*
 * Keeps the network test state in one shared object: whether the test has finished, its raw result
 * and exception objects, and the receive and send lists a view binds to. The completion flag and
 * the result and exception objects raise no change notice when set, so the two lists are the only
 * parts a view sees updated on replacement.
 */
namespace FenmeVex.ViewModel
{
  using log4net;
  using VellaLix.Service;
  using FenmeVex;
  using System.Windows;
  using System.Collections.ObjectModel;
  using WinRTCSDK;

  /// <summary>
  /// 网络测试数据模型
  /// </summary>
  class NetTestData : ObservableObject
  {
    private static ILog log = LogManager.GetLogger(typeof(NetTestData).Name);

    /// <summary>
    /// 网络测试数据存储到此单例对象实例
    /// </summary>
    private static NetTestData mInstance = null;

    /// <summary>
    /// Creates the instance on first call and returns that same one afterwards, so network test
    /// data set through it is shared.
    /// </summary>
    public static NetTestData GetInstance()
    {
      if (mInstance == null)
      {
        mInstance = new NetTestData();
      }

      return mInstance;
    }

    /// <summary>
    /// 网络测试数据列表
    /// </summary>
    public NetTestData()
    {

    }

    /// <summary>
    /// 用于网络测试界面数据绑定
    /// </summary>
    private bool mNetTestCompleted = false;
    public bool NetTestCompleted 
    { 
      get {  return mNetTestCompleted;  }
      set 
      {
        // No change notice is raised, so a view bound to this flag does not refresh when it
        // changes.
        mNetTestCompleted = value;
      }
    }

    /// <summary>
    /// 网络测试结果数据存储
    /// </summary>
    private BwTestResultManaged mNetTestResult = new BwTestResultManaged();
    public BwTestResultManaged NetTestResult
    {
      get { return mNetTestResult; }
      set
      {
        mNetTestResult = value;
      }
    }

    /// <summary>
    /// 网络测试异常数据存储
    /// </summary>
    private BwTestExceptionManaged mNetTestException = new BwTestExceptionManaged();
    public BwTestExceptionManaged NetTestException
    {
      get { return mNetTestException; }
      set
      {
        mNetTestException = value;
      }
    }

    /// <summary>
    /// 网络测试结果列表。用于界面数据绑定
    /// </summary>
    private ObservableCollection<NetTestResult> mNetTestRecvList = new ObservableCollection<NetTestResult>();
    /// <summary>
    /// A plain public field; nothing in this class sets or reads it.
    /// </summary>
    public int NetTestResultCount = 0;

    public ObservableCollection<NetTestResult> NetTestRecvList
    {
      get { return mNetTestRecvList; }
      set
      {
        mNetTestRecvList = value;
        // Replacing the whole list notifies the view, while edits to the current collection are
        // reported by the collection itself.
        RaisePropertyChanged("NetTestRecvList");
      }
    }

    /// <summary>
    /// 网络测试结果列表。用于界面数据绑定
    /// </summary>
    private ObservableCollection<NetTestResult> mNetTestSendList = new ObservableCollection<NetTestResult>();
    public ObservableCollection<NetTestResult> NetTestSendList
    {
      get { return mNetTestSendList; }
      set
      {
        mNetTestSendList = value;
        RaisePropertyChanged("NetTestSendList");
      }
    }
  }
}
