/*
 * Floats a borderless, transparent window owned by a parent window and keeps it placed over an
 * element of that parent. The constructor subscribes to the parent's Closed, LocationChanged and
 * SizeChanged events, and the label's own Closed unsubscribes them. SetPosition stores the size,
 * offsets, alignments and placement target, then calls UpdatePosition; after that the parent's
 * move and resize events call it again until the parent closes. Callers add content through
 * AddChild into a Grid whose margin can be animated.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Drawing;
using System.Windows.Interop;
using System.Windows.Forms;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using System.Windows.Media;
using Rectangle = System.Drawing.Rectangle;
using Point = System.Windows.Point;
using Size = System.Windows.Size;
using HorizontalAlignment = System.Windows.HorizontalAlignment;

namespace FenmeVex.View.Utils
{
    public class VideoLabel : Window
    {
        private int mOffsetX = 0;
        private int mOffsetY = 0;
        private VerticalAlignment mVerticalAlignment;
        private HorizontalAlignment mHorizontalAlignment;
        private UIElement mPlacementTarget;
        /// <summary>
        /// Set when the parent closes; the move and resize handlers stop repositioning after that.
        /// </summary>
        private Boolean mIsParentClosed = false;
        private Window mParent;
        /// <summary>
        /// Chooses between screen bounds and working area when the parent is maximized; it takes
        /// effect at the next UpdatePosition.
        /// </summary>
        private bool mIsParentFullScreen = false;
        /// <summary>
        /// Set on close so that UpdatePosition returns before Show, since WPF does not allow
        /// showing a closed window.
        /// </summary>
        private bool mIsClosed = false;
        /// <summary>
        /// Label size in device-independent units, 100 by 100 until SetPosition changes it.
        /// </summary>
        private int mW = 100;
        private int mH = 100;
        private Grid mContent = new Grid();

        /// <summary>
        /// Unhooks the parent events so that the parent no longer calls into this closed label or
        /// keeps it referenced.
        /// </summary>
        void OnClosed(object sender, EventArgs e)
        {
            mIsClosed = true;
            mParent.Closed -= OnParentWinClose;
            mParent.LocationChanged -= ParentWindow_LocationChanged;
            mParent.SizeChanged -= ParentWindow_SizeChanged;
        }

        public VideoLabel(Window parent)
        {
            this.Closed += new EventHandler(OnClosed);
           
            mParent = parent;
            mParent.Closed += new EventHandler(OnParentWinClose);
            mParent.LocationChanged += new EventHandler(ParentWindow_LocationChanged);
            mParent.SizeChanged += ParentWindow_SizeChanged;
            this.BorderThickness = new Thickness(0, 0, 0, 0);
            this.WindowStyle = WindowStyle.None;
            this.ResizeMode = ResizeMode.NoResize;
            // Being owned keeps the label above its parent and lets it minimize with the parent.
            // AllowsTransparency requires WindowStyle None and must be set before the first Show.
            this.Owner = parent;
            this.ShowInTaskbar=false;
            this.AllowsTransparency = true;
            this.Content = mContent;
        }

        public void AddChild(UIElement child)
        {
            mContent.Children.Add(child);
        }

        public void SetParentFullScreenState(bool isFullScreen)
        {
            mIsParentFullScreen = isFullScreen;
        }

        public void SetPosition(int x_offset, int y_offset, int w, int h, HorizontalAlignment ha, VerticalAlignment va, UIElement placementTarget)
        {
            mOffsetX = x_offset;
            mOffsetY = y_offset;
            mW = w;
            mH = h;
            mVerticalAlignment = va;
            mHorizontalAlignment = ha;
            mPlacementTarget = placementTarget;

            UpdatePosition();
        }

        /// <summary>
        /// Size is applied even after close. A minimized parent hides the label; otherwise every
        /// call shows it again and recomputes Left and Top.
        /// </summary>
        public void UpdatePosition()
        {
            this.Width = mW;
            this.Height = mH;

            if (this.mIsClosed)
            {
                return;
            }
            if (mParent.WindowState == WindowState.Minimized)
            {
                this.Hide();
                return;
            }
            this.Show();
            Rectangle window_rect = new Rectangle((int)mParent.Left, (int)mParent.Top, (int)mParent.Width, (int)mParent.Height);
            // When maximized, the parent's own rectangle is replaced by its monitor's working
            // area, or by its full bounds in full-screen mode.
            if (mParent.WindowState == WindowState.Maximized)
            {
                WindowInteropHelper winInterop = new WindowInteropHelper(mParent);
                Screen myScreen = Screen.FromHandle(winInterop.Handle);
                if (mIsParentFullScreen == false)
                    window_rect = myScreen.WorkingArea;
                else
                    window_rect = myScreen.Bounds;
                // The monitor's bounds are in device pixels; the window's coordinates are not.
                Matrix toDip = PresentationSource.FromVisual(mParent).CompositionTarget.TransformFromDevice;
                // For example, at 150% scaling M11 and M22 are 1/1.5, so a 1920x1040 pixel working
                // area becomes 1280x693.
                window_rect = new Rectangle((int)(window_rect.Left * toDip.M11), (int)(window_rect.Top * toDip.M22),
                    (int)(window_rect.Width * toDip.M11), (int)(window_rect.Height * toDip.M22));
            }
            
            double add_x = window_rect.Left;
            double add_y = window_rect.Top;           
            double horizontal_offset = 0;
            double vertical_offset = 0;
            if (mPlacementTarget != null)
            {
                // 目标元素相对父窗口的偏移坐标
                Point mView_Position = mPlacementTarget.TranslatePoint(new Point(0, 0), mParent);

                // The parent rectangle minus the content size gives the frame around the content;
                // half the width difference is one side border.
                double title_bar_height = 0;
                double title_width_offset = 0;
                 
                UIElement content_parent = mParent.Content as UIElement;
                if (content_parent != null)
                {
                    // 内容区域大小
                    Size content_size = content_parent.RenderSize;
                    // For example, an 800x600 window with 784x561 content gives title_width_offset
                    // 16 and title_bar_height 39 - 8 = 31, so the origin moves by the target's
                    // position plus 8 across and 31 down.
                    title_bar_height = window_rect.Height - content_size.Height;
                    title_width_offset = window_rect.Width - content_size.Width;

                    // 内容宽度变化，窗口除内容外还有2个灰色窗口边的宽度，减去这2个边的宽度偏移，为标题偏移
                    // 正常情况下：title_width_offset最小为2个窗口边的宽度
                    title_bar_height = title_bar_height - title_width_offset / 2;
                }
                add_x = add_x + mView_Position.X + title_width_offset / 2;
                add_y = add_y + mView_Position.Y + title_bar_height;

                //水平偏移
                switch (mHorizontalAlignment)
                {
                    case HorizontalAlignment.Center:
                    case HorizontalAlignment.Stretch: 
                        {
                            Size view_size = mPlacementTarget.RenderSize;
                            horizontal_offset = (view_size.Width - mW) / 2;
                        }
                        break;
                    case HorizontalAlignment.Right: 
                        { 
                            Size view_size = mPlacementTarget.RenderSize;
                            horizontal_offset = view_size.Width-mW;
                        }
                        break;
                    case HorizontalAlignment.Left: break;
                }
                // Vertical placement follows the same rules, so a 300-high target with mH 100
                // gives 100 for Center or Stretch and 200 for Bottom.
                switch (mVerticalAlignment)
                {
                    case VerticalAlignment.Top: break;
                    case VerticalAlignment.Center:
                    case VerticalAlignment.Stretch:
                        {
                            Size view_size = mPlacementTarget.RenderSize;
                            vertical_offset = (view_size.Height - mH) / 2;
                        }
                        break;
                    case VerticalAlignment.Bottom: 
                        {
                            Size view_size = mPlacementTarget.RenderSize;
                            vertical_offset = view_size.Height - mH;
                        }
                        break;
                } 
            }

            // Final position is the parent origin plus the target's offset, then the alignment
            // offset, then the caller's pixel offsets; with no target, only the parent origin and
            // the caller's offsets count.
            this.Left = add_x + horizontal_offset + mOffsetX;
            this.Top = add_y + vertical_offset + mOffsetY;
        }

        private void OnParentWinClose(object sender, EventArgs e)
        {
            mIsParentClosed = true;
        }
        /// <summary>
        /// Resizing the parent can move the target, so the label is placed again unless the parent
        /// has closed.
        /// </summary>
        void ParentWindow_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (this.mIsParentClosed == false)
            {
                UpdatePosition();
            }
        }

        void ParentWindow_LocationChanged(object sender, EventArgs e)
        {
            if (this.mIsParentClosed == false)
            {
                UpdatePosition();
            }
        }

        /// <summary>
        /// Animates the margin of the content grid, which shifts the children inside the label
        /// without moving the label window.
        /// </summary>
        public void RunGridThicknessAnimation(ThicknessAnimation action)
        {
            if (mContent != null)
            {
                mContent.BeginAnimation(Grid.MarginProperty, action);
            }
        }
    }
}
