using System;
using System.Windows;
using System.Windows.Input;

namespace FenmeVex.View
{
    /// <summary>
    /// The bar above the whiteboard: "stop sharing" raises ShareStoped for the whiteboard window.
    /// </summary>
    public partial class StopShareToolbar : Window
    {
        public event EventHandler ShareStoped;

        public StopShareToolbar()
        {
            InitializeComponent();
        }

        private void StopShare_Click(object sender, RoutedEventArgs e)
        {
            if (null != ShareStoped)
            {
                ShareStoped(this, EventArgs.Empty);
            }
        }

        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }
    }
}
