using System;
using System.Globalization;
using Xamarin.Forms;

namespace ZalreRen.Converters
{
    /// <summary>
    /// Accent colour of a chat row: red when the chat can be used, light grey otherwise.
    /// </summary>
    public class ChatEnabledBoolToRedColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is bool enabled && enabled
                ? (Color)Application.Current.Resources["ValviviaRedColor"]
                : (Color)Application.Current.Resources["ValviviaLightGrayColor"];
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
