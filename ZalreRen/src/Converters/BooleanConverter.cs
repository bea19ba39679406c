using System;
using System.Globalization;
using Xamarin.Forms;

namespace ZalreRen.Converters
{
    /// <summary>
    /// Passes a bool through; anything that is not a bool (null included) gives false.
    /// </summary>
    public class BooleanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is bool flag && flag;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
