/*
 * Describes one of a customer's vehicles: model code and name, its own name, plate, VIN, an
 * optional photo path, and whether it is the favorite.
 */
using Newtonsoft.Json;

namespace ZalreRen.Library.Dtos
{
    public class CustomerVehicle
    {
        [JsonProperty(PropertyName = "id")]
        public string Id { get; set; }

        [JsonProperty(PropertyName = "modelCode")]
        public string ModelCode { get; set; }

        [JsonProperty(PropertyName = "modelName")]
        public string ModelName { get; set; }

        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; }

        [JsonProperty(PropertyName = "plate")]
        public string Plate { get; set; }

        [JsonProperty(PropertyName = "vin")]
        public string Vin { get; set; }

        /// <summary>
        /// Path of the photo, put into ImageContentEndpoint to load it; null when there is none.
        /// </summary>
        [JsonProperty(PropertyName = "photoSrc")]
        public string PhotoSrc { get; set; }

        /// <summary>
        /// A missing isFavorite field reads as false, because the property is a plain bool.
        /// </summary>
        [JsonProperty(PropertyName = "isFavorite")]
        public bool IsFavorite { get; set; }
    }
}
