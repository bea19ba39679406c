// Stand-in for Rg.Plugins.Popup.Pages.PopupPage: a page shown over the current page.
using System.Threading.Tasks;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Pages
{
    /// <summary>
    /// A page shown by <see cref="PopupNavigation"/> on top of the current page.
    /// </summary>
    public class PopupPage : ContentPage
    {
        public static readonly BindableProperty CloseWhenBackgroundIsClickedProperty =
            BindableProperty.Create(nameof(CloseWhenBackgroundIsClicked), typeof(bool), typeof(PopupPage), true);

        /// <summary>Whether a tap outside the popup closes it.</summary>
        public bool CloseWhenBackgroundIsClicked
        {
            get { return (bool)GetValue(CloseWhenBackgroundIsClickedProperty); }
            set { SetValue(CloseWhenBackgroundIsClickedProperty, value); }
        }

        /// <summary>
        /// A tap outside the popup, sent by the device screen: closes the popup when
        /// <see cref="CloseWhenBackgroundIsClicked"/> is set. True when it closed.
        /// </summary>
        public async Task<bool> SendBackgroundClick()
        {
            if (!CloseWhenBackgroundIsClicked)
                return false;
            return await ((PopupNavigationImpl)PopupNavigation.Instance).RemoveAsync(this);
        }
    }
}
