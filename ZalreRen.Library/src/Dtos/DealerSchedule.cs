/*
 * One schedule entry of four strings; none is parsed into a date or time here.
 */
using Newtonsoft.Json;

namespace ZalreRen.Library.Dtos
{
    public class DealerSchedule
    {
        [JsonProperty(PropertyName = "closing")]
        public string Closing { get; set; }

        [JsonProperty(PropertyName = "from")]
        public string From { get; set; }

        /// <summary>
        /// The key openning is matched exactly as written.
        /// </summary>
        [JsonProperty(PropertyName = "openning")]
        public string Openning { get; set; }

        [JsonProperty(PropertyName = "to")]
        public string To { get; set; }
    }
}
