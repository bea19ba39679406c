using System;
using System.Globalization;
using ZalreRen.Resources;
using Xamarin.Forms;

namespace ZalreRen.Converters
{
    /// <summary>
    /// Caption beside the dealer star: which dealer is the favourite, or the action to make it so.
    /// </summary>
    public class FavoriteBooleanToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is bool favorite && favorite
                ? Literals.ValviviaOfficialService + " favorito"
                : Literals.MarkAsFav;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
