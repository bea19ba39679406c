using System;
using System.Linq;
using System.Collections.ObjectModel;
using CommonServiceLocator;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.GoogleMaps;
using Xamarin.Essentials;
using ZalreRen.DependencyServices;
using ZalreRen.Models;
using ZalreRen.ViewModels;
using ZalreRen.Views.Appointment;
using ZalreRen.Library.Logging;

namespace ZalreRen.Views
{
    public partial class DealersMapPage : ContentPageBase
    {
        private Location _userLocation;
        private readonly DealerViewModel _dealerViewModel;

        /// <summary>
        /// Página para la visualización del mapa con los puntos de venta
        /// </summary>
        /// <param name="Dealers">Puntos de venta a mostrar</param>
        /// <param name="dealersMapState">0 desde la ficha del model, 1 desde el onboard</param>
        /// <param name="location">Ubicación del usuario</param>
        public DealersMapPage(ObservableCollection<DealerModel> Dealers, int dealersMapState, Location location) : base("")
        {
            InitializeComponent();

            // On iOS the page content is kept within the safe area.
            Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SetUseSafeArea(On<iOS>(), true);

            _userLocation = location;
            _dealerViewModel = (DealerViewModel)BindingContext;
            _dealerViewModel.DealersMapState = dealersMapState;
            _dealerViewModel.Dealers = Dealers;
            if (_userLocation != null)
            {
                map.MyLocationEnabled = true;
                // The 200 km region around the user applies only when a location was supplied;
                // otherwise the map keeps its initial region.
                map.MoveToRegion(MapSpan.FromCenterAndRadius(new Position(_userLocation.Latitude, _userLocation.Longitude), Distance.FromKilometers(200)));
            }

            foreach (DealerModel d in Dealers)
            {
                Pin pin = CreatePin(d);
                if (pin != null)
                    this.map.Pins.Add(pin);
            }

            map.PinClicked += (object sender, PinClickedEventArgs e) =>
            {
                _dealerViewModel.IsMapInfo = true;
                // Clearing the search text resets the list filter whenever a dealer is picked from
                // a pin or from the list.
                _dealerViewModel.Search = "";

                // Shrinks the visible radius to 5/6 of its current value while centring on the
                // pin, so each tap zooms in one step: a 120 km radius becomes 100 km.
                map.MoveToRegion(MapSpan.FromCenterAndRadius(
                    e.Pin.Position, Distance.FromKilometers(map.VisibleRegion.Radius.Kilometers * 0.8333333333333334)));

                // Pins are matched back to dealers by address text, so exactly one dealer must
                // have the pin's address; Single throws on no match or on duplicates.
                DealerModel dealer = Dealers.Single(x => x.Address.Address == e.Pin.Address);
                _dealerViewModel.LoadSelected(dealer, this);

                // Marking the event handled stops the map control's default pin-tap behaviour, so
                // only this page's card and camera move apply.
                e.Handled = true;
            };
        }

        /// <summary>
        /// Se lanza al pulsar un punto de venta de la lista
        ///
        /// Centra el mapa en el punto de venta y lo selecciona
        /// </summary>
        void Handle_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            System.Console.WriteLine("ItemTapped");
            _dealerViewModel.IsMapInfo = true;
            _dealerViewModel.Search = "";

            // The dealer is read from the list's SelectedItem, not from the event arguments.
            var dealer = (DealerModel)((ListView)sender).SelectedItem;

            Position position = new Position(dealer.Address.Latitude, dealer.Address.Longitude);
            map.MoveToRegion(MapSpan.FromCenterAndRadius(
                position, Distance.FromKilometers(map.VisibleRegion.Radius.Kilometers * 0.8333333333333334)));

            _dealerViewModel.LoadSelected(dealer, this);
        }

        /// <summary>
        /// Crea un pin del model para añadirlo al mapa
        /// </summary>
        /// <param name="dealer">Punto de venta del model</param>
        /// <returns cref="Pin">Pin creado</returns>
        private Pin CreatePin(DealerModel dealer)
        {
            try
            {
                var deviceInfo = ServiceLocator.Current.GetInstance<IDeviceInfo>();
                // Android pins use the default marker; every other platform uses the bundled
                // "ic_poi" image.
                if (deviceInfo.GetPlatform() == Device.Android)
                {
                    return new Pin
                    {
                        Type = PinType.Place,
                        Label = dealer.Name,
                        Address = dealer.Address.Address,
                        Position = new Position(dealer.Address.Latitude, dealer.Address.Longitude),
                        ZIndex = 5
                    };
                }
                else
                {
                    return new Pin
                    {
                        Icon = BitmapDescriptorFactory.FromBundle("ic_poi"),
                        Type = PinType.Place,
                        Label = dealer.Name,
                        Address = dealer.Address.Address,
                        Position = new Position(dealer.Address.Latitude, dealer.Address.Longitude),
                        ZIndex = 5
                    };
                }
            }
            catch (Exception e)
            {
                // Failures are logged and null is returned, so a dealer whose pin cannot be built
                // yields no Pin object.
                Log.Error(GetType().Name, "Error creating PIN.", e, false);
            }
            return null;
        }

        /// <summary>
        /// Cuando se cierra la página busca en la pila de navegación, la página 
        /// superior es la del model o el OnBoard, para así lanzar un evento con el 
        /// id del dealer seleccionado
        /// </summary>
        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            var dealer = ((DealerViewModel)BindingContext).DealerSelected;

            // The dealer's Id is passed to an OnBoardDealerPage or DealerSelectionPage found on
            // top of the stack or just below it. Checking both positions covers the case where
            // this page is still on the stack and the case where it is not.
            var pages = ((NavigationPage)Application.Current.MainPage).Navigation.NavigationStack;
            var lastIndex = pages.Count - 1;
            OnBoardDealerPage onBoardDealerPage = pages[lastIndex] as OnBoardDealerPage;
            DealerSelectionPage dealerSelectionPage = pages[lastIndex] as DealerSelectionPage;
            if (onBoardDealerPage == null)
                onBoardDealerPage = pages[lastIndex - 1] as OnBoardDealerPage;

            // Only the page type actually found is notified; the other stays null and is skipped.
            onBoardDealerPage?.DealerInformationReady(dealer.Id);

            if (dealerSelectionPage == null)
                dealerSelectionPage = pages[lastIndex - 1] as DealerSelectionPage;

            dealerSelectionPage?.DealerInformationReady(dealer.Id);
        }

        /// <summary>
        /// Evento que se lanza al cambiar alguna propiedad del tamaño de la vista
        ///
        /// Handle orientation change
        /// </summary>
        /// <param name="height">alto de la vista</param>
        /// <param name="width">ancho de la vista</param>
        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);

            // change Thickness depending on Width > Height
            var dealersListView = (ListView) FindByName("dealersListView");
            // The list margins depend on orientation. In portrait the 350 bottom margin keeps the
            // lower part of the map uncovered; in landscape the margin shrinks to 35.
            if (width > height)
            {
                dealersListView.Margin = new Thickness(30, 50, 30, 35);
            }
            else
            {
                dealersListView.Margin = new Thickness(30, 50, 30, 350);
            }
        }
    }
}
