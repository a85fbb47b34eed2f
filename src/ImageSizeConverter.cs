/*
 * Turns a bound ImageSource into a Rect at the origin sized to the image, for one-way WPF
 * bindings; a null source gives DependencyProperty.UnsetValue, and converting back throws
 * NotSupportedException.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

namespace mileto
{
    public class ImageSizeConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, Type targetType,
                object parameter, System.Globalization.CultureInfo culture)
        {
            //value is a bitmapSource
            //height and width needed
            ImageSource imgSrc = (ImageSource)value;
            // No image yet, so the binding falls back to its default.
            if (imgSrc == null)
                return DependencyProperty.UnsetValue;
            // Width and Height are in device-independent units, so a bitmap 192 pixels wide at 192
            // DPI yields a width of 96.
            return new Rect(0, 0, imgSrc.Width, imgSrc.Height);
        }

        public object ConvertBack(object value, Type targetType,
            object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

}
