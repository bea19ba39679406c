/*
 * Sign-in payload carrying credentials and email as Login does, plus a nested Device under key
 * device.
 */
using Newtonsoft.Json;

namespace ZalreRen.Library.Dtos
{
    public class QuickSignIn
    {
        /// <summary>
        /// API GateWay Bearer Token.
        /// </summary>
        /// <value>Credentials</value>
        [JsonProperty(PropertyName = "credentials")]
        public string Credentials { get; set; }

        [JsonProperty(PropertyName = "email")]
        public string Email { get; set; }

        [JsonProperty(PropertyName = "device")]
        public Device Device { get; set; }
    }
}
