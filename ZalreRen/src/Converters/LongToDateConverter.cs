using System;
using System.Globalization;
using ZalreRen.Library.Utils;
using Xamarin.Forms;

namespace ZalreRen.Converters
{
    /// <summary>
    /// Between a Unix time in milliseconds and the date text NullDatePicker reads and writes, in the
    /// current culture (DateTime.ToString() and Convert.ToDateTime). 0 means no date and gives an
    /// empty text; an empty text gives 0 back.
    /// </summary>
    public class LongToDateConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is long unixTime) || unixTime == 0)
                return string.Empty;

            return unixTime.FromUnixTime().ToString();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var text = value as string;
            if (string.IsNullOrEmpty(text))
                return 0L;

            return System.Convert.ToDateTime(text).ToUnixTime();
        }
    }
}
