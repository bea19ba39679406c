using Newtonsoft.Json;

namespace ZalreRen.Library.Dtos
{
    /// <summary>
    /// Records an event raised on a view, with free-form data.
    /// </summary>
    public class AnalyticsEventLog
    {
        /// <summary>
        /// Local time as "yyyy-MM-dd@HH:mm:ss".
        /// </summary>
        [JsonProperty(PropertyName = "createdDate")]
        public string CreatedDate { get; set; }

        [JsonProperty(PropertyName = "viewName")]
        public string ViewName { get; set; }

        [JsonProperty(PropertyName = "eventName")]
        public string EventName { get; set; }

        [JsonProperty(PropertyName = "eventData")]
        public string EventData { get; set; }
    }
}
