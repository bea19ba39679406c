/*
 * Describes one service offered on a card. It has display text for the name, description, icon and
 * price, plus a type string that places it in a group.
 */
using Newtonsoft.Json;

namespace ZalreRen.Library.Dtos
{
    public class CardService
    {
        [JsonProperty(PropertyName = "cardId")]
        public string CardId { get; set; }

        [JsonProperty(PropertyName = "serviceId")]
        public string ServiceId { get; set; }

        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; }

        [JsonProperty(PropertyName = "description")]
        public string Description { get; set; }

        /// <summary>
        /// IconSrc is kept as sent and is not resolved to an image here.
        /// </summary>
        [JsonProperty(PropertyName = "iconSrc")]
        public string IconSrc { get; set; }

        /// <summary>
        /// Price as shown, e.g. "0 €".
        /// </summary>
        [JsonProperty(PropertyName = "price")]
        public string Price { get; set; }

        /// <summary>
        /// "MOBILITY" or "PRESTIGE".
        /// </summary>
        [JsonProperty(PropertyName = "type")]
        public string Type { get; set; }
    }
}
