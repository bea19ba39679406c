using Newtonsoft.Json;

namespace ZalreRen.Library.Dtos
{
    /// <summary>
    /// A workshop advisor; a code containing "undefined" stands for any advisor.
    /// </summary>
    public class Assessor
    {
        [JsonProperty(PropertyName = "code")]
        public string Code { get; set; }

        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; }
    }
}
