/*
 * A code paired with its description, read from keys code and description.
 */
using Newtonsoft.Json;

namespace ZalreRen.Library.Dtos
{
    public class Mihsaps
    {
        [JsonProperty(PropertyName = "code")]
        public string Code { get; set; }

        [JsonProperty(PropertyName = "description")]
        public string Description { get; set; }
    }
}
