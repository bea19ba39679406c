using System;
using System.Globalization;
using Xamarin.Forms;

namespace ZalreRen.Converters
{
    /// <summary>
    /// Check mark image name for a selectable row. A string, not an ImageSource, because
    /// NavigationItemView.IconSource is a string; that property binds two-way by default, so the
    /// name converts back to whether it is the selected one.
    /// </summary>
    public class IsSelectedToImageConverter : IValueConverter
    {
        private const string SelectedImage = "ic_check_selected";
        private const string UnselectedImage = "ic_check";

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is bool selected && selected ? SelectedImage : UnselectedImage;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value as string == SelectedImage;
        }
    }
}
