// Stand-in for Plugin.Geolocator's geocoding service (not served): the addresses the stand-in knows and their positions.
namespace Plugin.Geolocator
{
    internal static class AddressTable
    {
        /// <summary>
        /// The fallback addresses the app passes to its location service (all one street of the
        /// example city, placed at Plaza Mayor, Madrid) and the seed dealers' addresses.
        /// </summary>
        public static readonly (string Address, double Latitude, double Longitude)[] Addresses =
        {
            ("Calle Ejemplo 1, 00000 Ciudad Ejemplo", 40.4155, -3.7074),
            ("Parque Empresarial Ejemplo, Calle Ejemplo 1, 00000 Ciudad Ejemplo", 40.4155, -3.7074),
            ("1 Example Street, 00000 Example City", 40.4155, -3.7074),
            ("Puerta del Sol 1, 28013 Madrid", 40.4169, -3.7035),
            ("Plaça de Catalunya 1, 08002 Barcelona", 41.3870, 2.1701),
            ("Plaza del Ayuntamiento 1, 46002 Valencia", 39.4699, -0.3763),
            ("Plaza Nueva 1, 41001 Sevilla", 37.3891, -5.9953),
        };
    }
}
