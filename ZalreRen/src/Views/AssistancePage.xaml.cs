using ZalreRen.ViewModels;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace ZalreRen.Views
{
    /// <summary>
    /// Road assistance: call, start the followed assistance, send photos of the damage or ask
    /// for an accident appointment. The view model comes from the locator in XAML.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AssistancePage : ContentPageBase
    {
        public AssistancePage() : base("")
        {
            InitializeComponent();
            On<iOS>().SetUseSafeArea(true);
        }

        /// <summary>
        /// Loads the favourite vehicle and the open assistance on every appearance. The vehicle
        /// fields raise no change, so the label is filled here once the load ends.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();

            var assistanceViewModel = (AssistanceViewModel)BindingContext;
            await assistanceViewModel.LoadVehicles();

            VehicleLabel.Text = string.Format("{0} - {1} - {2}", assistanceViewModel.vehicleName, assistanceViewModel.vehiclePlate, assistanceViewModel.vehicleModelName);
        }
    }
}
