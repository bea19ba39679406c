/*
 * Shows a map page that either offers to save the current position or, when a position was saved
 * before, pins it and offers to finish. The constructor takes the view model from the XAML binding
 * context, so InitializeComponent has to run first. It then centres the map and picks the vehicle
 * image from application properties. Each time the page appears, the address of the current
 * location, not the saved one, is fetched and shown.
 */
using System;
using ZalreRen.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZalreRen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LocalizationPage : ContentPageBase
    {
        private readonly Location _currentLocation;
        private readonly LocalizationViewModel _localizationViewModel;

        public Models.LocationModel LocationSave { get; set; }

        public LocalizationPage(Location currentLocation) : base("")
        {
            InitializeComponent();

            Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SetUseSafeArea(On<Xamarin.Forms.PlatformConfiguration.iOS>(), true);

            LocationSave = new Models.LocationModel();
            _currentLocation = currentLocation;
            map.MyLocationEnabled = true;
            // The binding context set by the XAML must be a LocalizationViewModel, or this cast
            // throws.
            _localizationViewModel = (LocalizationViewModel)BindingContext;
            HandleSavedLocation();
            HandleImageVehicle();
        }
        protected override async void OnAppearing()
        {
            // async void, so an exception from the address lookup is not returned to the caller of
            // OnAppearing.
            AddressLabel.Text = await _localizationViewModel.GetAddressTextAsync(_currentLocation.Latitude, _currentLocation.Longitude);
        }

        private void HandleImageVehicle()
        {
            // The stored value is turned into a string and used as the image source; without it a
            // placeholder camera image is shown.
            if (Application.Current.Properties.ContainsKey("photoVehicleStoped"))
            {
                imageVehicle.Source = Application.Current.Properties["photoVehicleStoped"].ToString();
            }
            else
            {
                imageVehicle.Source = ZalreRen.Resources.ImageStore.CameraPhoto;
            }
        }

        private void HandleSavedLocation()
        { 
            (string latitude, string longitude) = _localizationViewModel.GetLocationSaved();

            // A missing latitude or longitude counts as no saved location.
            if (String.IsNullOrEmpty(latitude) || String.IsNullOrEmpty(longitude))
            {
                MainAction.ActionText = "Guardar localización";
                MoveToPosition(_currentLocation.Latitude, _currentLocation.Longitude);

            }
            else
            {

                var savedLatitude = Double.Parse(latitude);
                var savedLongitude = Double.Parse(longitude);

                Xamarin.Forms.GoogleMaps.Pin pin = _localizationViewModel.CreatePin(savedLatitude, savedLongitude);

                map.Pins.Add(pin);

                MainAction.ActionText = "Finalizar";

                MoveToPosition(savedLatitude, savedLongitude);
            }

        }

        /// <summary>
        /// Centres on the point with a 100 metre radius, animated.
        /// </summary>
        void MoveToPosition(double latitude, double longitude)
        {
            map.MoveToRegion(Xamarin.Forms.GoogleMaps.MapSpan.FromCenterAndRadius(
                new Xamarin.Forms.GoogleMaps.Position(latitude, longitude), Xamarin.Forms.GoogleMaps.Distance.FromMeters(100)), true);
        }
    }
}
