using System;
using System.Globalization;
using Xamarin.Forms;

namespace ZalreRen.Converters
{
    /// <summary>
    /// Negates a bool, e.g. to show a view while something is off. A non-bool counts as false, so
    /// it gives true.
    /// </summary>
    public class BooleanNegationConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !(value is bool flag && flag);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
