/*
 * Runs a network bandwidth test and shows its progress and outcome in three grids that replace one
 * another: testing, failed and result. The constructor binds the window to the shared NetTestData
 * instance, starts a spinning icon and calls TestStart, which creates a one-second DispatcherTimer
 * and asks AppUIState to start the test. Each tick advances a counter, turns the elapsed seconds
 * into a displayed percentage, and checks NetTestData.NetTestCompleted, which this window also
 * sets itself once the percentage reaches 99. On completion the timer stops and InitResult fills
 * NetTestData's receive and send lists and quality icons, or switches to the failed grid when
 * there is no result. Closing the window stops the timer and the test, and the retest button runs
 * TestStart again.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;

using log4net;

using FenmeVex.ViewModel;

using WinRTCSDK;
using VellaLix.Service;

namespace FenmeVex.View
{
    /// <summary>
    /// NetTestWindow.xaml 的交互逻辑
    /// </summary>
    public partial class NetTestWindow : Window
    {
        /// <summary>
        /// 日志Logger
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(typeof(NetTestWindow).Name);

        /// <summary>
        /// 定时器
        /// </summary>
        private DispatcherTimer mTimer = null;

        /// <summary>
        /// 计时器，由于界面上有个百分比数字在跳掉，增加此变量来计时，从test开始就开始跑，使用int就可以，这里假定测试时间不会超过int的最大值～
        /// </summary>
        private int mTimerCounter;

        /// <summary>
        /// 构造函数，页面初始化时就开始测试，并设置定时器以更新页面
        /// </summary>
        public NetTestWindow()
        {
            // DataContext is set after InitializeComponent and before the test starts, so the XAML
            // bindings already point at NetTestData when the first results arrive.
            this.InitializeComponent();

            //设置数据上下文
            this.DataContext = NetTestData.GetInstance();

            //开始旋转图标
            TestingImageRotate();

            //开始测试
            TestStart();
        }


        /// <summary>
        /// 旋转图像。
        /// </summary>
        private void TestingImageRotate()
        {
            //旋转
            RotateTransform rotateTransform = new RotateTransform(30, 80, 80);
            // The transform starts at 30 degrees and pivots around (80,80) in the image's own
            // coordinates; the animation below replaces that angle at once.
            TestingImg.RenderTransform = rotateTransform;
            DoubleAnimation da = new DoubleAnimation(0.0, 360.0, new Duration(TimeSpan.FromSeconds(2)));
            // The animation turns the image from 0 to 360 degrees every 2 seconds and repeats
            // until the window is gone.
            da.RepeatBehavior = RepeatBehavior.Forever;
            rotateTransform.BeginAnimation(RotateTransform.AngleProperty, da);
        }


        /// <summary>
        /// 开始测试前的的准备，处理一些变量
        /// </summary>
        private void TestStart()
        {
            //初始化timer
            TimerInit();

            //设置进行中的grid为显示
            TestingGrid.Visibility = Visibility.Visible;
            // Both other grids are hidden so a retest started from the failed or result view shows
            // only the progress view.
            TestFailedGrid.Visibility = Visibility.Hidden;
            TestResultGrid.Visibility = Visibility.Hidden;

            //开始测试
            AppUIState.getIntance().NetTestStart();
        }


        /// <summary>
        /// 测试完成时，切换grid的展示。
        /// </summary>
        private void TestCompleted()
        {
            //隐藏测试中gird
            TestingGrid.Visibility = Visibility.Hidden;

            //隐藏失败grid
            TestFailedGrid.Visibility = Visibility.Hidden;

            //显示test结果result grid
            TestResultGrid.Visibility = Visibility.Visible;
        }


        /// <summary>
        /// 初始化定时器
        /// </summary>
        private void TimerInit()
        {
            // Every TestStart, including each retest, builds a new timer here; each tick counts as
            // one second of test time.
            mTimer = new DispatcherTimer();
            mTimer.Tick += new EventHandler(DateAndTimerEvent);
            mTimer.Interval = new TimeSpan(0, 0, 0, 1);
            mTimer.Start();
        }


        /// <summary>
        /// 定时器Tick时更新ui展示.
        /// </summary>
        /// <param name="sender">未使用</param>
        /// <param name="e">未使用</param>
        private void DateAndTimerEvent(object sender, EventArgs e)
        {
            // DispatcherTimer already raises Tick on the window's dispatcher thread, so Invoke
            // runs the lambda straight away on that thread.
            this.Dispatcher.Invoke(
                        (Action)(() =>
                    {
                        mTimerCounter++;
                        // Passing the counter minus one makes the first tick show 0%; the fifth
                        // tick passes 4 and shows 14%.
                        UpdatePercentage(mTimerCounter - 1);

                        //更新测试完成状态 
                        if (NetTestData.GetInstance().NetTestCompleted)
                        {
                            //关闭测试，更新页面
                            mTimer.Stop();
                            // TestCompleted must run before InitResult, because InitResult
                            // switches to the failed grid when there is no result and that must
                            // override the result grid shown here.
                            TestCompleted();

                            //计时器清零,页面数据清空
                            InitResult();
                            mTimerCounter = 0;
                            TestProgressTB.Text = "";
                        }
                    }
            ));
        }


        /// <summary>
        /// 在测试中的页面更新进度百分比
        /// </summary>
        /// <param name="seconds">测试了多长时间</param>
        private void UpdatePercentage(int seconds)
        {
            //根据seconds计算percentage。
            double percentage = 0;

            // Worked values: 10 s gives 35%, 25 s gives 75%, 40 s gives 85%, 70 s gives 94.5%,
            // which is shown as 94% because the cast below truncates. Negative seconds leave the
            // value at 0.
            if ((seconds >= 0) && (seconds <= 20))
            {
                //前20秒每秒增加3.5%，最终到70%
                percentage = 3.5 * seconds;
            }
            else if ((seconds > 20) && (seconds <= 30))
            {
                //20-30秒每秒增加1%。从70%增长到80%
                percentage = 70 + (seconds - 20);
            }
            else if ((seconds > 30) && (seconds <= 50))
            {
                //30-50秒增加0.5%。从80%增长到90%
                percentage = 80 + (0.5 * (seconds - 30));
            }
            else if ((seconds > 50) && (seconds <= 90))
            {
                //50-90秒增加0.225%。从90%增加到99%
                percentage = 90 + (0.225 * (seconds - 50));
            }
            else if (seconds > 90)
            {
                //90秒后固定99%不变
                percentage = 99;
            }

            if (NetTestData.GetInstance().NetTestCompleted)
            {
                //如果测试完成，百分比固定为99%
                percentage = 99;
            }
            // This is the timeout path. At about 90 seconds, and always after 90, the value is 99,
            // the test is marked complete, and the check in DateAndTimerEvent then ends it on the
            // same tick, even if no result has arrived.
            if (percentage >= 99)
            {
                //如果到99%，就完成测试
                NetTestData.GetInstance().NetTestCompleted = true;
            }

            //更新百分比文本
            String percentString = ((UInt32)percentage) + "%";
            TestProgressTB.Text = percentString;
        }


        /// <summary>
        /// 初始化测试结果
        /// </summary>
        private void InitResult()
        {
            // The result is read before the lists are cleared. A null result is treated as a
            // failed test.
            BwTestResultManaged result = NetTestData.GetInstance().NetTestResult;

            //初始化页面视图数据
            NetTestData.GetInstance().NetTestResultCount = 0;
            // The lists are emptied so that entries from an earlier run are not mixed with this
            // one.
            NetTestData.GetInstance().NetTestRecvList.Clear();
            NetTestData.GetInstance().NetTestSendList.Clear();

            if (result == null)
            {
                BwTestExceptionManaged exception = NetTestData.GetInstance().NetTestException;
                if (exception != null)
                {
                    // Only codes 1 and 5 have their own message resources. Every other code uses
                    // the default one. When there is no exception object, the error text keeps
                    // whatever it showed before.
                    switch (exception.errorCode)
                    {
                        case 1:
                            netTestErrotTB.Text = (String)Application.Current.FindResource("NetworkTestError1");
                            break;
                        case 5:
                            netTestErrotTB.Text = (String)Application.Current.FindResource("NetworkTestError5");
                            break;
                        default:
                            netTestErrotTB.Text = (String)Application.Current.FindResource("NetworkTestErrorDefault");
                            break;
                    }
                }
                log.Info("---NET TEST---: Failed");
                // Returning here skips the lists and quality icons, so the failed grid is the only
                // view shown.
                TestFailedGrid.Visibility = Visibility.Visible;
                TestingGrid.Visibility = Visibility.Hidden;
                TestResultGrid.Visibility = Visibility.Hidden;
                return;
            }

            //解析recv，放到列表中，
            try
            {
                // NetTestResultCount ends up holding the number of entries added to both lists, at
                // most six. For example, 5 receive entries and 2 send entries add 3 and 2, giving
                // 5.
                int count = 0;

                //只适用前三个值,目前按照单向传递，只有3个元素
                if (result.recvDetail != null && result.recvDetail.Length > 0)
                {
                    // 放到列表中显示到页面
                    count = result.recvDetail.Length;
                    // Only the first three receive entries are shown; any extra entries are
                    // ignored.
                    for (int i = 0; (i < count && i < 3); i++)
                    {
                        NetTestResult resultData = new NetTestResult(result.recvDetail[i]);
                        log.Info("---NET TEST---: InitResult recvDetail[" + i + "] : " + resultData.ToString());
                        NetTestData.GetInstance().NetTestRecvList.Add(resultData);
                        ++NetTestData.GetInstance().NetTestResultCount;
                    }
                }

                //解析send，放到列表中显示页面
                if (result.sendDetail != null && result.sendDetail.Length > 0)
                {
                    // 发送数据应该和接收数据个数相同
                    count = result.sendDetail.Length;
                    // Send entries are limited to three in the same way, independently of how many
                    // receive entries there were.
                    for (int i = 0; (i < count && i < 3); i++)
                    {
                        NetTestResult resultData = new NetTestResult(result.sendDetail[i]);
                        log.Info("---NET TEST---: InitResult sendDetail[" + i + "] : " + resultData.ToString());
                        NetTestData.GetInstance().NetTestSendList.Add(resultData);
                        ++NetTestData.GetInstance().NetTestResultCount;
                    }
                }
            }
            catch (Exception exception)
            {
                // A failure while converting entries leaves the lists partly filled and skips the
                // quality icons below.
                log.Debug("---NET TEST---: InitResult exception: " + exception.ToString());
                return;
            }


            //解析result，显示到页面上的标记，其中recvQuality,sendQuality各需要显示一个
            if (result.result != null)
            {
                // When result.result is null, the quality icons keep whatever visibility they had
                // before.
                log.Info("band width test quality level recv: " + result.result.recvQualityLevel + " send :" + result.result.sendQualityLevel);

                //需要先全部隐藏，在显示所需要的
                ImageRecvQualityVeakST.Visibility = Visibility.Hidden;
                ImageRecvQualityPoorST.Visibility = Visibility.Hidden;
                ImageRecvQualityCommonST.Visibility = Visibility.Hidden;
                ImageRecvQualityGoodST.Visibility = Visibility.Hidden;
                ImageRecvQualityNiceST.Visibility = Visibility.Hidden;
                // Levels map 1 to Nice, 2 to Good, 3 to Common and 4 to Poor. Any other value,
                // such as 0 or 5, shows the Veak icon.
                if (result.result.recvQualityLevel == 1) 
                { ImageRecvQualityNiceST.Visibility = Visibility.Visible; }
                else if (result.result.recvQualityLevel == 2) 
                { ImageRecvQualityGoodST.Visibility = Visibility.Visible; }
                else if (result.result.recvQualityLevel == 3) 
                { ImageRecvQualityCommonST.Visibility = Visibility.Visible; }
                else if (result.result.recvQualityLevel == 4) 
                { ImageRecvQualityPoorST.Visibility = Visibility.Visible; }
                else 
                { ImageRecvQualityVeakST.Visibility = Visibility.Visible; }


                //需要先全部隐藏，在显示所需要的
                ImageSendQualityVeakST.Visibility = Visibility.Hidden;
                ImageSendQualityPoorST.Visibility = Visibility.Hidden;
                ImageSendQualityCommonST.Visibility = Visibility.Hidden;
                ImageSendQualityGoodST.Visibility = Visibility.Hidden;
                ImageSendQualityNiceST.Visibility = Visibility.Hidden;

                // The send icons use the same level mapping as the receive icons above; each
                // direction shows exactly one icon.
                if (result.result.sendQualityLevel == 1) 
                { ImageSendQualityNiceST.Visibility = Visibility.Visible; }
                else if(result.result.sendQualityLevel == 2) 
                { ImageSendQualityGoodST.Visibility = Visibility.Visible; }
                else if(result.result.sendQualityLevel == 3) 
                { ImageSendQualityCommonST.Visibility = Visibility.Visible; }
                else if(result.result.sendQualityLevel == 4) 
                { ImageSendQualityPoorST.Visibility = Visibility.Visible; }
                else 
                { ImageSendQualityVeakST.Visibility = Visibility.Visible; }
            }
        }


        /// <summary>
        /// 拖动window.
        /// </summary>
        /// <param name="sender">未使用</param>
        /// <param name="e">未使用</param>
        private void TitleBar_MouseMove(object sender, MouseEventArgs e)
        {
            // DragMove works only while the left button is held down, and WPF throws otherwise, so
            // the button state is checked first.
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                DragMove();
            }
        }


        /// <summary>
        /// 测试窗口关闭时。
        /// </summary>
        /// <param name="sender">未使用</param>
        /// <param name="e">未使用</param>
        private void Window_Closed(object sender, EventArgs e)
        {
            // Restores the owner's shadow and stops the bandwidth test and the progress timer so
            // that they do not keep running after the window goes away.
            if (mTimer != null)
            {
                // The null check skips stopping the timer if no timer was created.
                mTimer.Stop();
            }
            AppUIState.getIntance().SetMainWindowShadow(1.0);//恢复登录窗口阴影
            AppUIState.getIntance().NetTestStop();
            Close();
        }


        /// <summary>
        /// 网络测试Close按钮
        /// </summary>
        /// <param name="sender">未使用</param>
        /// <param name="e">未使用</param>
        private void BtnMainClose_Click(object sender, RoutedEventArgs e)
        {
            // Close raises Closed, and Window_Closed then stops the timer and the test.
            Close();
        }


        /// <summary>
        /// 详细结果界面
        /// </summary>
        /// <param name="sender">未使用</param>
        /// <param name="e">未使用</param>
        private void DetailResultBtn_Click(object sender, RoutedEventArgs e)
        {
            // With this window as Owner, the detail window stays in front of it. ShowDialog blocks
            // this window until the detail window closes.
            NetTestDetailWindow ntpw = new NetTestDetailWindow();
            ntpw.Owner = this;
            ntpw.ShowDialog();
        }

        /// <summary>
        /// 重新进行带宽测试，包括现在的“重试”按钮以及之前的“完成”按钮
        /// </summary>
        /// <param name="sender">未使用</param>
        /// <param name="e">未使用</param>
        private void Retest_Button_Click(object sender, RoutedEventArgs e)
        {
            //开始测试
            TestStart();
        }
    }
}
