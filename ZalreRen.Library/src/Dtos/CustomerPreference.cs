using Newtonsoft.Json;

namespace ZalreRen.Library.Dtos
{
    /// <summary>
    /// One entry of the customer's preference profile, e.g. type "favoriteDrink" with the chosen
    /// option as value.
    /// </summary>
    public class CustomerPreference
    {
        [JsonProperty(PropertyName = "type")]
        public string Type { get; set; }

        [JsonProperty(PropertyName = "value")]
        public string Value { get; set; }
    }
}
