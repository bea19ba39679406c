using System;
using System.Globalization;
using Xamarin.Forms;

namespace ZalreRen.Converters
{
    /// <summary>
    /// Background of a list row: the red highlight when selected, dark grey otherwise.
    /// </summary>
    public class SelectedBooleanToColor : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is bool selected && selected
                ? (Color)Application.Current.Resources["ValviviaRedColor"]
                : (Color)Application.Current.Resources["ValviviaDarkGrayColor"];
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
