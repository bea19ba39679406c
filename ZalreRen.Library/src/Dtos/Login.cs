/*
 * Login payload of credentials and email, both written under lower-case JSON keys.
 */
using Newtonsoft.Json;

namespace ZalreRen.Library.Dtos
{
    public class Login
    {
        /// <summary>
        /// API GateWay Bearer Token.
        /// </summary>
        /// <value>Credentials</value>
        [JsonProperty(PropertyName = "credentials")]
        public string Credentials { get; set; }

        [JsonProperty(PropertyName = "email")]
        public string Email { get; set; }
    }
}
