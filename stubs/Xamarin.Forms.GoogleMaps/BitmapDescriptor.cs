// Stand-in for Xamarin.Forms.GoogleMaps.BitmapDescriptor and BitmapDescriptorFactory: marker images.
namespace Xamarin.Forms.GoogleMaps
{
    /// <summary>
    /// The image of a marker: a bundled image by name, the default marker in a colour, or a
    /// view drawn as the marker. The device screen reads what it is.
    /// </summary>
    public sealed class BitmapDescriptor
    {
        internal BitmapDescriptor(string bundleName, Color? color, View view)
        {
            BundleName = bundleName;
            Color = color;
            View = view;
        }

        /// <summary>Name of the bundled image, or null.</summary>
        public string BundleName { get; }

        /// <summary>Colour of the default marker, or null.</summary>
        public Color? Color { get; }

        /// <summary>The view drawn as the marker, or null.</summary>
        public View View { get; }
    }

    /// <summary>
    /// Makes marker images.
    /// </summary>
    public static class BitmapDescriptorFactory
    {
        public static BitmapDescriptor DefaultMarker(Color color) => new BitmapDescriptor(null, color, null);

        public static BitmapDescriptor FromBundle(string bundleName) => new BitmapDescriptor(bundleName, null, null);

        public static BitmapDescriptor FromView(View view) => new BitmapDescriptor(null, null, view);
    }
}
