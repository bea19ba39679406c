/*
 * Code-behind for a Xamarin.Forms page that builds its XAML, keeps iOS content inside the safe
 * area, gives its VehicleViewModel a reference back to the page, and refreshes the indicators
 * element on request.
 */
using ZalreRen.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;

namespace ZalreRen.Views
{
    public partial class VehiclePage : ContentPageBase
    {
        public VehiclePage() : base("")
        {
            InitializeComponent();

            On<iOS>().SetUseSafeArea(true);

            ((VehicleViewModel)BindingContext).VehiclePage = this;
        }

        public void RefreshIndicators()
        {
            // Only redraws the indicators element.
            indicators.Refresh();
        }
    }
}
