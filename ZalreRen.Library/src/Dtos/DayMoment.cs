/*
 * Pairs a code with a name, mapped to the JSON keys code and name.
 */
using Newtonsoft.Json;

namespace ZalreRen.Library.Dtos
{
    public class DayMoment
    {
        [JsonProperty("code")]
        public string Code { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }
    }
}
