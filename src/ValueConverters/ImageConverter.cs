/*
 * One-way WPF binding converter that turns a string holding a URI into a BitmapImage.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media.Imaging;
using log4net;

namespace DRABELIO.ValueConverters 
{
    public sealed class ImageConverter : IValueConverter
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(ImageConverter));

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                // A value that is not a string, null included, gives null; a string that is not a
                // valid absolute URI throws, is logged, and yields an empty BitmapImage instead.
                if (value is string)
                {
                    return new BitmapImage(new Uri((string)value));
                }
                return null;
            }
            catch (Exception ex)
            {
                Log.Error(ex.Message, ex);
                return new BitmapImage();
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
