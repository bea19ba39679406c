/*
 * Plain holder for a map point: coordinates, an address string and an image reference.
 */
namespace ZalreRen.Models
{
    public class LocationModel
    {
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public string Address { get; set; }
        public string LocationImage { get; set; }
    }
}
