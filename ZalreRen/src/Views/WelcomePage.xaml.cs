/*
 * Code-behind for a welcome page that hands a state number to its view model and keeps the
 * indicators in step with the carousel.
 */
using ZalreRen.Components;
using System;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace ZalreRen.Views
{
    public partial class WelcomePage : ContentPageBase
    {
        public WelcomePage(int welcomeState) : base("")
        {
            InitializeComponent();

            // The cast below needs the XAML to set a WelcomeViewModel as BindingContext, or it
            // throws.
            Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SetUseSafeArea(this.On<iOS>(), true);
            ((ViewModels.WelcomeViewModel)BindingContext).WelcomeState = welcomeState;
        }
        private void OnPositionSelected(object sender, EventArgs args)
        {
            // Copies the carousel's current position onto the indicators.
            this.indicators.Position = this.Carousel.Position;
        }
    }
}
