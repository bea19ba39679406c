/*
 * Tells the client whether an update is forced and which URL to use, read from forceUpdate and
 * updateURL.
 */
using Newtonsoft.Json;

namespace ZalreRen.Library.Dtos
{
    public class ForceUpdateResponse
    {
        [JsonProperty(PropertyName = "forceUpdate")]
        public bool ForceUpdate { get; set; }

        [JsonProperty(PropertyName = "updateURL")]
        public string UpdateURL { get; set; }
    }
}
