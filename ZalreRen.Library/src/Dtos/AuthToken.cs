using System;
using Newtonsoft.Json;

namespace ZalreRen.Library.Dtos
{
    public class AuthToken
    {
        [JsonProperty(PropertyName = "accessToken")]
        public string AccessToken { get; set; }

        /// <summary>
        /// Unix time in seconds at which the token expires.
        /// </summary>
        [JsonProperty(PropertyName = "expiresIn")]
        public long ExpiresIn { get; set; }

        /// <summary>
        /// Set on the device when the token arrives.
        /// </summary>
        [JsonIgnore]
        public DateTime CreationDate { get; set; }
    }
}
