/*
 * Shows network test results bound to the shared NetTestData instance, sizing the window by result
 * count and closing it from its button.
 */
using System;
using System.Windows;
using System.Windows.Input;
using FenmeVex.ViewModel;

namespace FenmeVex.View
{
    /// <summary>
    /// NetTestDetailWindow.xaml 的交互逻辑
    /// </summary>
    public partial class NetTestDetailWindow : Window
    {
        public NetTestDetailWindow()
        {
            InitializeComponent();
            this.DataContext = NetTestData.GetInstance();
            // Height grows by 32 per result on top of a 250 base, so 3 results give 346; it is set
            // once, at construction.
            this.Height = 250 + NetTestData.GetInstance().NetTestResultCount * 32;
        }

        /// <summary>
        /// 平滑移动窗口
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
private void TitleBar_MouseMove(object sender, MouseEventArgs e)
        {
            // Dragging only while the left button is held stops plain mouse movement from starting
            // a move.
            if (e.LeftButton == MouseButtonState.Pressed)
                DragMove();
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            this.Close();
        }

        private void BtnMainClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
