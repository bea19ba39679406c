using System;
using System.Globalization;
using Xamarin.Forms;

namespace ZalreRen.Converters
{
    /// <summary>
    /// Star image name shown in white over a vehicle photo: filled for the favourite vehicle, empty
    /// otherwise.
    /// </summary>
    public class FavoriteBooleanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is bool favorite && favorite ? "ic_favorite_white_selected" : "ic_favorite_white";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
