// Stand-in for Xamarin.Forms.GoogleMaps.Map: the map view, its region and its markers, shown by the device screen.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Xamarin.Forms.GoogleMaps
{
    /// <summary>
    /// A map showing <see cref="VisibleRegion"/> with its <see cref="Pins"/>. The device screen
    /// draws it and taps markers through <see cref="SendPinClicked"/>.
    /// </summary>
    public class Map : View
    {
        public static readonly BindableProperty MyLocationEnabledProperty =
            BindableProperty.Create(nameof(MyLocationEnabled), typeof(bool), typeof(Map), false);

        public static readonly BindableProperty SelectedPinProperty =
            BindableProperty.Create(nameof(SelectedPin), typeof(Pin), typeof(Map), null, BindingMode.TwoWay);

        private readonly ObservableCollection<Pin> _pins = new ObservableCollection<Pin>();

        // A new map shows the whole world, centred where the equator meets the prime meridian.
        private MapSpan _visibleRegion = MapSpan.FromCenterAndRadius(new Position(0, 0), Distance.FromKilometers(10000));

        /// <summary>The markers on the map.</summary>
        public IList<Pin> Pins => _pins;

        /// <summary>Whether the phone's own position is drawn on the map.</summary>
        public bool MyLocationEnabled
        {
            get { return (bool)GetValue(MyLocationEnabledProperty); }
            set { SetValue(MyLocationEnabledProperty, value); }
        }

        /// <summary>The marker whose label is open, or null.</summary>
        public Pin SelectedPin
        {
            get { return (Pin)GetValue(SelectedPinProperty); }
            set { SetValue(SelectedPinProperty, value); }
        }

        /// <summary>The region on show.</summary>
        public MapSpan VisibleRegion
        {
            get { return _visibleRegion; }
            private set
            {
                _visibleRegion = value;
                OnPropertyChanged();
            }
        }

        /// <summary>Raised when the user taps a marker.</summary>
        public event EventHandler<PinClickedEventArgs> PinClicked;

        /// <summary>Shows the region.</summary>
        public void MoveToRegion(MapSpan mapSpan, bool animate = true)
        {
            if (mapSpan == null)
                throw new ArgumentNullException(nameof(mapSpan));
            VisibleRegion = mapSpan;
        }

        /// <summary>
        /// A tap on a marker of this map, sent by the device screen. Raises
        /// <see cref="PinClicked"/>; unless a handler marks it handled, the map then opens the
        /// marker's label and centres on it, as a tap does.
        /// </summary>
        public void SendPinClicked(Pin pin)
        {
            if (pin == null || !_pins.Contains(pin))
                throw new ArgumentException("The pin is not on this map.", nameof(pin));

            var args = new PinClickedEventArgs(pin);
            PinClicked?.Invoke(this, args);
            if (args.Handled)
                return;

            SelectedPin = pin;
            VisibleRegion = MapSpan.FromCenterAndRadius(pin.Position, VisibleRegion.Radius);
        }
    }
}
