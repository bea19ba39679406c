// Stand-in for Xamarin.Forms.GoogleMaps.Pin, PinType and PinClickedEventArgs: markers on the map.
using System;

namespace Xamarin.Forms.GoogleMaps
{
    /// <summary>
    /// A marker on the map.
    /// </summary>
    public class Pin
    {
        public PinType Type { get; set; }
        public string Label { get; set; }
        public string Address { get; set; }
        public Position Position { get; set; }
        public BitmapDescriptor Icon { get; set; }
        public int ZIndex { get; set; }
    }

    /// <summary>
    /// Kind of marker.
    /// </summary>
    public enum PinType
    {
        Place
    }

    /// <summary>
    /// A tap on a marker; a handler sets <see cref="Handled"/> to stop the map's own response.
    /// </summary>
    public class PinClickedEventArgs : EventArgs
    {
        internal PinClickedEventArgs(Pin pin)
        {
            Pin = pin;
        }

        public Pin Pin { get; }

        public bool Handled { get; set; }
    }
}
