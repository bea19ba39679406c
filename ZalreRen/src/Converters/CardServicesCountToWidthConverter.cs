using System;
using System.Globalization;
using Xamarin.Forms;

namespace ZalreRen.Converters
{
    /// <summary>
    /// Width of a horizontal strip holding this many service cards, each 180 wide.
    /// </summary>
    public class CardServicesCountToWidthConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return System.Convert.ToInt32(value ?? 0) * 180.0;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
