using System;
using System.Globalization;
using Xamarin.Forms;

namespace ZalreRen.Converters
{
    /// <summary>
    /// Text colour of a chat row: black when the chat can be used, light grey otherwise.
    /// </summary>
    public class ChatEnabledBoolToColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is bool enabled && enabled
                ? (Color)Application.Current.Resources["ValviviaBlackColor"]
                : (Color)Application.Current.Resources["ValviviaLightGrayColor"];
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
