using System;
using System.Globalization;
using Xamarin.Forms;

namespace ZalreRen.Converters
{
    /// <summary>
    /// Background of a yes/no tile bound to a bool?: the red highlight when true, Transparent when
    /// false or not answered yet.
    /// </summary>
    public class SelectBooleanToTransparentColor : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is bool selected && selected
                ? (Color)Application.Current.Resources["ValviviaRedColor"]
                : Color.Transparent;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
