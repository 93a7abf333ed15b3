using System.Windows;
using System.Windows.Input;

namespace FenmeVex.View
{
    /// <summary>
    /// Tells the user that content cannot be sent now (the engine refused: DualStream_UserInvalid).
    /// </summary>
    public partial class ContentSendFailHintWindow : Window
    {
        public ContentSendFailHintWindow()
        {
            InitializeComponent();
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            AppUIState.getIntance().CloseContentSendFailHintWindow();
        }

        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }
    }
}
