/*
 * Shows a single image, loaded from a path supplied by the caller, full screen inside the iOS safe
 * area, and leaves the page when the back control is tapped.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.Xaml;

namespace ZalreRen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FullImagePage : ContentPageBase
    {
        private string _imagePath;

        public FullImagePage(string path) : base("")
        {
            InitializeComponent();
            Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SetUseSafeArea(On<iOS>(), true);
            _imagePath = path;
            fullImage.Source = _imagePath;
            ResizePhoto();
        }

        private async void OnBackTapped(object sender, EventArgs args)
        {
            // Pops the main page's navigation stack rather than this page's own, so this page must
            // have been pushed onto that stack.
            await Application.Current.MainPage.Navigation.PopAsync();
        }

        private void ResizePhoto()
        {
        }
    }
}
