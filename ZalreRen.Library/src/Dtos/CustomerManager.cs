using Newtonsoft.Json;

namespace ZalreRen.Library.Dtos
{
    /// <summary>
    /// The dealer's contact person for the customer.
    /// </summary>
    public class CustomerManager
    {
        [JsonProperty(PropertyName = "id")]
        public string Id { get; set; }

        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; }

        [JsonProperty(PropertyName = "email")]
        public string Email { get; set; }

        /// <summary>
        /// Path of the photo, relative to the profile media base URL.
        /// </summary>
        [JsonProperty(PropertyName = "srcPhoto")]
        public string SrcPhoto { get; set; }
    }
}
