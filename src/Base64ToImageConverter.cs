/*
 * Binding converter that decodes a base64 string into a BitmapImage, and returns the bundled
 * fallback icon for any other value; conversion is one-way.
 */
using System;
using System.Windows.Data;
using System.Windows.Media.Imaging;
using System.IO;
using System.Globalization;

namespace GUI {
    public class Base64ToImageConverter : IValueConverter {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
            try {
                if (value is string) {
                    var bmp = new BitmapImage();
                    bmp.BeginInit();
                    // Text that isn't valid base64 throws in FromBase64String and falls through to
                    // the fallback icon.
                    bmp.StreamSource = new MemoryStream(System.Convert.FromBase64String(value as string));
                    bmp.EndInit();
                    return bmp;
                }
            } catch (Exception) { }

            return new BitmapImage(new Uri("pack://application:,,,/Icons/RssFallback.png"));
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
            throw new NotSupportedException();
        }
    }
}
