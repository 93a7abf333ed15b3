/*
 * Code-behind for a draggable toolbar window that lets the user pick a drawing tool (pencil,
 * highlighter, eraser), clear the board, and choose a color from a hover popup. Tool clicks and
 * the clear button reach listeners through ButtonClicked as a CommandType. A color picked in the
 * popup is stored in mSelectedColor, shown on the color button's images and passed on through
 * ColorChanged. CurrentColor combines the checked tool with mSelectedColor into a
 * WhiteboardColorType. The popup opens when the mouse enters the color button, and a 500 ms timer
 * that runs only while the popup is visible hides it once the mouse has left both the button and
 * the popup.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace FenmeVex.View
{
    /// <summary>
    /// WhiteboardToolbar.xaml 的交互逻辑
    /// </summary>
    public partial class WhiteboardToolbar : Window
    {
        /// <summary>
        /// Raised for tool selection and for clear. It is also raised for the pencil when the
        /// window loads, so handlers attached before the window is shown receive the starting tool.
        /// </summary>
        public event EventHandler<ButtonClickEventArgs> ButtonClicked;

        /// <summary>
        /// Raised after a color is picked in the popup and the color button images have been
        /// updated; it passes on the popup's own event args.
        /// </summary>
        public event EventHandler<ColorEventArgs> ColorChanged;

        /// <summary>
        /// Starts as Blue, so CurrentColor gives Blue or LightBlue before the user picks anything.
        /// </summary>
        private Color mSelectedColor = Colors.Blue;

        /// <summary>
        /// A single popup created with the toolbar and reused; this code only hides it and never
        /// closes it, since a closed WPF window cannot be shown again.
        /// </summary>
        private ColorSelectWindow mColorSelectWindow = new ColorSelectWindow();

        /// <summary>
        /// Pencil gives the plain color, highlighter the Light variant, and the eraser always White
        /// whatever color is selected; for example, highlighter with Colors.Red yields LightRed. It
        /// throws if the color is not Yellow, Black, Blue or Red, or if no tool is checked, so it
        /// should be read only after Loaded has selected the pencil.
        /// </summary>
        public WhiteboardColorType CurrentColor 
        { 
            get
            {
                if (pencilBtn.IsChecked == true && pencilBtn.IsChecked.HasValue == true)
                {
                    if (mSelectedColor == Colors.Yellow)
                    {
                        return WhiteboardColorType.Yellow;
                    }
                    else if (mSelectedColor == Colors.Black)
                    {
                        return WhiteboardColorType.Black;
                    }
                    else if (mSelectedColor == Colors.Blue)
                    {
                        return WhiteboardColorType.Blue;
                    }
                    else if (mSelectedColor == Colors.Red)
                    {
                        return WhiteboardColorType.Red;
                    }
                    else
                    {
                        throw new Exception(string.Format("Parameter mSelectedColor = {0} has invalid value.", mSelectedColor));
                    }
                }
                else if (highlighterBtn.IsChecked == true && highlighterBtn.IsChecked.HasValue == true)
                {
                    if (mSelectedColor == Colors.Yellow)
                    {
                        return WhiteboardColorType.LightYellow;
                    }
                    else if (mSelectedColor == Colors.Black)
                    {
                        return WhiteboardColorType.LightBlack;
                    }
                    else if (mSelectedColor == Colors.Blue)
                    {
                        return WhiteboardColorType.LightBlue;
                    }
                    else if (mSelectedColor == Colors.Red)
                    {
                        return WhiteboardColorType.LightRed;
                    }
                    else
                    {
                        throw new Exception(string.Format("Parameter mSelectedColor = {0} has invalid value.", mSelectedColor));
                    }
                }
                else if (eraserBtn.IsChecked == true && eraserBtn.IsChecked.HasValue == true)
                {
                    return WhiteboardColorType.White;
                }
                else
                {
                    // Reached only when all three toggles are unchecked, for example before Loaded
                    // has run.
                    throw new Exception("Toggle button checked status error!");
                }
            }
        }

        #region tip window

        /// <summary>
        /// Ticks every 500 ms while the popup is visible to decide whether to hide it; the popup's
        /// visibility changes start and stop it.
        /// </summary>
        private DispatcherTimer mHideColorSelectWindowTimer;

        #endregion

        public WhiteboardToolbar()
        {
            InitializeComponent();

            Loaded += WhiteboardToolbar_Loaded;

            // The popup reports picks through ColorSelected, and its visibility changes drive the
            // hide timer.
            mColorSelectWindow.ColorSelected += mColorSelectWindow_ColorSelected;
            mColorSelectWindow.IsVisibleChanged += mColorSelectWindow_IsVisibleChanged;
            InitializeTimer();
        }

        private void InitializeTimer()
        {
            mHideColorSelectWindowTimer = new DispatcherTimer();
            mHideColorSelectWindowTimer.Interval = new TimeSpan(0, 0, 0, 0, 500);
            mHideColorSelectWindowTimer.Tick += mHideColorSelectWindowTimer_Tick;
        }

        void mColorSelectWindow_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Only real transitions count: showing a popup that is already visible raises no
            // change, so the timer keeps running and is not restarted.
            if ((bool)e.OldValue == false && (bool)e.NewValue == true)
            {
                mHideColorSelectWindowTimer.Start();
            }
            else if ((bool)e.OldValue == true && (bool)e.NewValue == false)
            {
                mHideColorSelectWindowTimer.Stop();
            }
        }

        void mHideColorSelectWindowTimer_Tick(object sender, EventArgs e)
        {
            if (mColorSelectWindow.Visibility == Visibility.Visible)
            {
                // The popup stays open while the mouse is over either the color button or the
                // popup itself, and it hides on the first tick that finds the mouse over neither.
                if (colorBtn.IsMouseOver == false)
                {
                    if (mColorSelectWindow.IsMouseOver == false)
                    {
                        mColorSelectWindow.Hide();
                    }
                }
            }
        }
        


        private void WhiteboardToolbar_Loaded(object sender, RoutedEventArgs e)
        {
            // Selects the pencil at start so exactly one tool is checked, CurrentColor can be
            // read, and listeners get an initial Pencil command. Passing null args works because
            // the handler never reads them.
            ToggleButton_OnClick(pencilBtn, null);
        }

        void mColorSelectWindow_ColorSelected(object sender, ColorEventArgs e)
        {
            // The color is stored even when it is not one of the four known ones. In that case the
            // button images stay as they were, and CurrentColor throws for pencil and highlighter.
            mSelectedColor = e.Color;
            mColorSelectWindow.Hide();

            if (e.Color == Colors.Yellow)
            {
                // For each known color, the normal, hover and click images of the color button are
                // swapped to the matching pack resources.
                var image = new BitmapImage(new Uri(@"pack://application:,,,/Resources/Images/Whiteboard/yellow_normal.png"));
                ButtonImageDependencyObject.SetNormalImage(colorBtn, image);
                var image1 = new BitmapImage(new Uri(@"pack://application:,,,/Resources/Images/Whiteboard/yellow_hover.png"));
                ButtonImageDependencyObject.SetHoverImage(colorBtn, image1);
                var image2 = new BitmapImage(new Uri(@"pack://application:,,,/Resources/Images/Whiteboard/yellow_click.png"));
                ButtonImageDependencyObject.SetClickImage(colorBtn, image2);
            }
            else if (e.Color == Colors.Black)
            {
                var image = new BitmapImage(new Uri(@"pack://application:,,,/Resources/Images/Whiteboard/black_normal.png"));
                ButtonImageDependencyObject.SetNormalImage(colorBtn, image);
                var image1 = new BitmapImage(new Uri(@"pack://application:,,,/Resources/Images/Whiteboard/black_hover.png"));
                ButtonImageDependencyObject.SetHoverImage(colorBtn, image1);
                var image2 = new BitmapImage(new Uri(@"pack://application:,,,/Resources/Images/Whiteboard/black_click.png"));
                ButtonImageDependencyObject.SetClickImage(colorBtn, image2);

            }
            else if (e.Color == Colors.Blue)
            {
                var image = new BitmapImage(new Uri(@"pack://application:,,,/Resources/Images/Whiteboard/blue_normal.png"));
                ButtonImageDependencyObject.SetNormalImage(colorBtn, image);
                var image1 = new BitmapImage(new Uri(@"pack://application:,,,/Resources/Images/Whiteboard/blue_hover.png"));
                ButtonImageDependencyObject.SetHoverImage(colorBtn, image1);
                var image2 = new BitmapImage(new Uri(@"pack://application:,,,/Resources/Images/Whiteboard/blue_click.png"));
                ButtonImageDependencyObject.SetClickImage(colorBtn, image2);
            }
            else if (e.Color == Colors.Red)
            {
                var image = new BitmapImage(new Uri(@"pack://application:,,,/Resources/Images/Whiteboard/red_normal.png"));
                ButtonImageDependencyObject.SetNormalImage(colorBtn, image);
                var image1 = new BitmapImage(new Uri(@"pack://application:,,,/Resources/Images/Whiteboard/red_hover.png"));
                ButtonImageDependencyObject.SetHoverImage(colorBtn, image1);
                var image2 = new BitmapImage(new Uri(@"pack://application:,,,/Resources/Images/Whiteboard/red_click.png"));
                ButtonImageDependencyObject.SetClickImage(colorBtn, image2);
            }

            if (null != ColorChanged)
            {
                ColorChanged(this, e);
            }
        }

        private void closeBtn_Click(object sender, RoutedEventArgs e)
        {

        }

        private void colorBtn_MouseEnter(object sender, MouseEventArgs e)
        {
            // Places the popup just below the toolbar: 4 units under its bottom edge and 190 units
            // right of its left edge.
            mColorSelectWindow.WindowStartupLocation = WindowStartupLocation.Manual;
            mColorSelectWindow.ShowInTaskbar = false;
            // An owned window stays above its owner and is minimized with it.
            mColorSelectWindow.Owner = this;
            mColorSelectWindow.Top = this.Top + this.Height + 4;
            mColorSelectWindow.Left = this.Left + 190;
            // Showing the popup raises IsVisibleChanged, which starts the hide timer.
            mColorSelectWindow.Show();
        }

        private void BoderEffect_MouseMove(object sender, MouseEventArgs e)
        {           
            // DragMove throws unless the left button is down, so the drag starts only while it is
            // pressed.
            if (e.LeftButton == MouseButtonState.Pressed)
            {
              this.DragMove();          
            }          
        }       

        private void ToggleButton_OnClick(object sender, RoutedEventArgs e)
        {
            // All three toggles are cleared first and only the sender is re-checked, so they act
            // as a radio group: clicking the tool that is already checked leaves it checked
            // instead of toggling it off. The active tool's label is shown at 0.9 opacity and the
            // others are dimmed to 0.4.
            pencilBtn.IsChecked = false;
            highlighterBtn.IsChecked = false;
            eraserBtn.IsChecked = false; 
            pencilText.Opacity = 0.4;
            highlighterText.Opacity = 0.4;
            eraserText.Opacity = 0.4;

            var btn = sender as ToggleButton;
            // A sender that is none of the three leaves every tool unchecked and raises nothing.
            if (btn == pencilBtn)
            {
                pencilBtn.IsChecked = true;
                pencilText.Opacity = 0.9;
                // The command is raised on every click, including a repeat click on the tool that
                // is already active.
                RaiseButtonClickEvent(CommandType.Pencil);
            }
            else if (btn == highlighterBtn)
            {
                highlighterBtn.IsChecked = true;
                highlighterText.Opacity = 0.9;
                RaiseButtonClickEvent(CommandType.Highlighter);
            }
            else if (btn == eraserBtn)
            {
                eraserBtn.IsChecked = true;
                eraserText.Opacity = 0.9;
                RaiseButtonClickEvent(CommandType.Eraser);
            }
            
        }

        private void clearBtn_Click(object sender, RoutedEventArgs e)
        {
            // Clear only raises a command; it changes neither the selected tool nor the color.
            RaiseButtonClickEvent(CommandType.Clear);
        }

        private void RaiseButtonClickEvent(CommandType command)
        {
            // When there are no subscribers, no event is raised.
            if (null != ButtonClicked)
            {
                ButtonClicked(this, new ButtonClickEventArgs(command));
            }
        }
    }
}
