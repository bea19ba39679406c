using Newtonsoft.Json;

namespace ZalreRen.Library.Dtos
{
    /// <summary>
    /// Records a view being shown (Loaded) or hidden (Unloaded).
    /// </summary>
    public class AnalyticsViewLog
    {
        /// <summary>
        /// Local time as "yyyy-MM-dd@HH:mm:ss".
        /// </summary>
        [JsonProperty(PropertyName = "createdDate")]
        public string CreatedDate { get; set; }

        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; }

        [JsonProperty(PropertyName = "deviceId")]
        public string DeviceId { get; set; }

        [JsonProperty(PropertyName = "loaded")]
        public bool Loaded { get; set; }

        [JsonProperty(PropertyName = "unloaded")]
        public bool Unloaded { get; set; }
    }
}
