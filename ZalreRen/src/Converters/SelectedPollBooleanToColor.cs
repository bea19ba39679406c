using System;
using System.Globalization;
using Xamarin.Forms;

namespace ZalreRen.Converters
{
    /// <summary>
    /// Text colour of a poll or reason row on a white list: red when selected, black otherwise.
    /// </summary>
    public class SelectedPollBooleanToColor : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is bool selected && selected
                ? (Color)Application.Current.Resources["ValviviaRedColor"]
                : (Color)Application.Current.Resources["ValviviaBlackColor"];
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
