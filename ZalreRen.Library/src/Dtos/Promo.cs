/*
 * A promotion with title, text, icon, type, price, discount and a start and end date.
 */
using Newtonsoft.Json;

namespace ZalreRen.Library.Dtos
{
    public class Promo
    {
        /// <summary>
        /// Discount and price arrive as strings and are not parsed into numbers here.
        /// </summary>
        [JsonProperty(PropertyName = "discount")]
        public string Discount { get; set; }

        /// <summary>
        /// The dates are longs; this class converts neither to DateTime.
        /// </summary>
        [JsonProperty(PropertyName = "endDate")]
        public long EndDate { get; set; }

        [JsonProperty(PropertyName = "id")]
        public string Id { get; set; }

        [JsonProperty(PropertyName = "price")]
        public string Price { get; set; }

        [JsonProperty(PropertyName = "startDate")]
        public long StartDate { get; set; }

        [JsonProperty(PropertyName = "text")]
        public string Text { get; set; }

        [JsonProperty(PropertyName = "title")]
        public string Title { get; set; }

        [JsonProperty(PropertyName = "type")]
        public string Type { get; set; }

        [JsonProperty(PropertyName = "iconSrc")]
        public string IconSrc { get; set; }
    }
}
