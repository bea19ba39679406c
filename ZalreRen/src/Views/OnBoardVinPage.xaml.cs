using System;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace ZalreRen.Views
{
    /// <summary>
    /// Help on where to find the VIN. Four different view models push it, so it has no view model
    /// of its own and goes back by itself.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OnBoardVinPage : ContentPageBase
    {
        public OnBoardVinPage() : base("")
        {
            InitializeComponent();
            On<iOS>().SetUseSafeArea(true);
        }

        private async void OnBackTapped(object sender, EventArgs args)
        {
            await Navigation.PopAsync();
        }
    }
}
