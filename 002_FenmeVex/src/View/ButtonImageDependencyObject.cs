/*
 * Defines three attached ImageSource properties, each with a static Get/Set pair. XAML can then
 * give each button its own normal, hover and pressed images, and a shared button template binds to
 * them.
 */
using System.Windows;
using System.Windows.Media;

namespace FenmeVex.View
{
    /// <summary>
    /// Attached images of an image button for its normal, hover and pressed looks; a button
    /// template reads them through these properties.
    /// </summary>
    public class ButtonImageDependencyObject
    {
        /// <summary>
        /// Each property is registered with a default of null, so an image that was never set reads
        /// as null.
        /// </summary>
        public static readonly DependencyProperty NormalImageProperty = DependencyProperty.RegisterAttached(
            "NormalImage", typeof(ImageSource), typeof(ButtonImageDependencyObject), new PropertyMetadata(null));
        public static readonly DependencyProperty HoverImageProperty = DependencyProperty.RegisterAttached(
            "HoverImage", typeof(ImageSource), typeof(ButtonImageDependencyObject), new PropertyMetadata(null));
        public static readonly DependencyProperty ClickImageProperty = DependencyProperty.RegisterAttached(
            "ClickImage", typeof(ImageSource), typeof(ButtonImageDependencyObject), new PropertyMetadata(null));

        /// <summary>
        /// XAML finds an attached property through the Get/Set pair named after it. Each accessor
        /// only reads or writes the value stored on the given object, casting it back to
        /// ImageSource.
        /// </summary>
        public static ImageSource GetNormalImage(DependencyObject obj)
        {
            return (ImageSource)obj.GetValue(NormalImageProperty);
        }

        public static void SetNormalImage(DependencyObject obj, ImageSource value)
        {
            obj.SetValue(NormalImageProperty, value);
        }

        public static ImageSource GetHoverImage(DependencyObject obj)
        {
            return (ImageSource)obj.GetValue(HoverImageProperty);
        }

        public static void SetHoverImage(DependencyObject obj, ImageSource value)
        {
            obj.SetValue(HoverImageProperty, value);
        }

        public static ImageSource GetClickImage(DependencyObject obj)
        {
            return (ImageSource)obj.GetValue(ClickImageProperty);
        }

        public static void SetClickImage(DependencyObject obj, ImageSource value)
        {
            obj.SetValue(ClickImageProperty, value);
        }
    }
}
