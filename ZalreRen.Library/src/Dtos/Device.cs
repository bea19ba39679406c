using Newtonsoft.Json;

namespace ZalreRen.Library.Dtos
{
    /// <summary>
    /// Device record sent inside QuickSignIn. Every member is a string, so version and build are
    /// passed on as given and never compared numerically here. Null members are written as null
    /// unless the caller serializes with DefaultJsonSerializerSettings, which drops them.
    /// </summary>
    public class Device
    {
        /// <summary>
        /// Mobile System
        /// </summary>
        /// <value>System</value>
        [JsonProperty(PropertyName = "system")]
        public string System { get; set; }

        /// <summary>
        /// Gets or sets the identifier.
        /// </summary>
        /// <value>The identifier.</value>
        [JsonProperty(PropertyName = "id")]
        public string Id { get; set; }

        /// <summary>
        /// Gets or sets the model.
        /// </summary>
        /// <value>The model.</value>
        [JsonProperty(PropertyName = "model")]
        public string Model { get; set; }

        /// <summary>
        /// Gets or sets the inner identifier.
        /// </summary>
        /// <value>The inner identifier.</value>
        [JsonProperty(PropertyName = "innerId")]
        public string InnerId { get; set; }

        /// <summary>
        /// Gets or sets the push token.
        /// </summary>
        /// <value>The push token.</value>
        [JsonProperty(PropertyName = "pushServiceToken")]
        public string PushServiceToken { get; set; }

        /// <summary>
        /// Gets or sets the versions.
        /// </summary>
        /// <value>The versions.</value>
        [JsonProperty(PropertyName = "version")]
        public string Version { get; set; }

        /// <summary>
        /// Gets or sets the build.
        /// </summary>
        /// <value>The build.</value>
        [JsonProperty(PropertyName = "build")]
        public string Build { get; set; }
    }
}
