/*
 * Turns each of the four colour buttons into a ColorSelected event that carries that colour. The
 * window keeps no state of its own; applying the colour is left to whoever subscribed.
 */
using System;
using System.Windows;
using System.Windows.Media;

namespace FenmeVex.View
{
    /// <summary>
    /// The whiteboard toolbar's colour pop-up: the four colours the toolbar maps (yellow, black,
    /// blue, red), each raised as ColorSelected.
    /// </summary>
    public partial class ColorSelectWindow : Window
    {
        public event EventHandler<ColorEventArgs> ColorSelected;

        public ColorSelectWindow()
        {
            InitializeComponent();
        }

        private void Select(Color color)
        {
            // With no subscriber a click does nothing; the check avoids invoking a null delegate.
            if (null != ColorSelected)
            {
                ColorSelected(this, new ColorEventArgs(color));
            }
        }

        private void Yellow_Click(object sender, RoutedEventArgs e)
        {
            Select(Colors.Yellow);
        }

        private void Black_Click(object sender, RoutedEventArgs e)
        {
            Select(Colors.Black);
        }

        private void Blue_Click(object sender, RoutedEventArgs e)
        {
            Select(Colors.Blue);
        }

        private void Red_Click(object sender, RoutedEventArgs e)
        {
            Select(Colors.Red);
        }
    }
}
