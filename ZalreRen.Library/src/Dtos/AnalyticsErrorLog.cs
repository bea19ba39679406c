/*
 * Carries one error report as a flat set of strings: what failed (title, message, stack trace),
 * when it failed, and the device's manufacturer, model, version and platform. Each string is
 * written under the JSON name given in its attribute.
 */
using Newtonsoft.Json;

namespace ZalreRen.Library.Dtos
{
    /// <summary>
    /// Records an error with the device it happened on.
    /// </summary>
    public class AnalyticsErrorLog
    {
        /// <summary>
        /// Local time as "yyyy-MM-dd@HH:mm:ss".
        /// </summary>
        [JsonProperty(PropertyName = "createdDate")]
        public string CreatedDate { get; set; }

        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; }

        /// <summary>
        /// No field is checked or filled in here. Any field left null is written as JSON null by
        /// default.
        /// </summary>
        [JsonProperty(PropertyName = "deviceId")]
        public string DeviceId { get; set; }

        [JsonProperty(PropertyName = "title")]
        public string Title { get; set; }

        [JsonProperty(PropertyName = "message")]
        public string Message { get; set; }

        [JsonProperty(PropertyName = "stackTrace")]
        public string StackTrace { get; set; }

        [JsonProperty(PropertyName = "manufacturer")]
        public string Manufacturer { get; set; }

        [JsonProperty(PropertyName = "model")]
        public string Model { get; set; }

        [JsonProperty(PropertyName = "version")]
        public string Version { get; set; }

        [JsonProperty(PropertyName = "platform")]
        public string Platform { get; set; }
    }
}
