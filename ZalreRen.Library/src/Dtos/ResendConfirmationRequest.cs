/*
 * Holds the single email sent under key email.
 */
using Newtonsoft.Json;

namespace ZalreRen.Library.Dtos
{
    public class ResendConfirmationRequest
    {
        [JsonProperty("email")]
        public string Email { get; set; }
    }
}
