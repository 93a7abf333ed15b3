// The toast that AppUIState.popupNotify shows. It shows the text over its
// parent window, closes itself after the timeout and then calls the caller's callback.
using System;
using System.Windows;
using System.Windows.Threading;

namespace FenmeVex.View
{
    /// <summary>
    /// PopupNotify.xaml 的交互逻辑
    /// </summary>
    public partial class PopupNotify : Window
    {
        public delegate void OnTimeOutCallBack();

        private DispatcherTimer mTimer;
        private OnTimeOutCallBack mTimeOutCallBack;

        public PopupNotify()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Shows the toast at once. The opacity takes effect because the window allows
        /// transparency. cb may be null (popupNotify's default).
        /// </summary>
        public void SetParameter(string content, Window parentWin, int winWidth, int timeoutMs, OnTimeOutCallBack cb, int fontSize, double opacity)
        {
            tbContent.Text = content;
            tbContent.FontSize = fontSize;
            this.Width = winWidth;
            this.Opacity = opacity;
            this.Owner = parentWin;
            mTimeOutCallBack = cb;

            mTimer = new DispatcherTimer();
            mTimer.Interval = TimeSpan.FromMilliseconds(timeoutMs);
            mTimer.Tick += new EventHandler(this.Timer_Tick);

            this.Show();
            mTimer.Start();
        }

        private void Timer_Tick(object sender, EventArgs e)
        {
            mTimer.Stop();
            this.Close();

            if (null != mTimeOutCallBack)
            {
                mTimeOutCallBack();
            }
        }
    }
}
