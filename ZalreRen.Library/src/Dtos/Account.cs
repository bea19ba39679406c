/*
 * Carries one account as LoginService deserializes it from login and quick sign-in replies. The
 * JsonProperty attributes map each property to its camelCase JSON key for Newtonsoft.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace ZalreRen.Library.Dtos
{
    public class Account
    {
        [JsonProperty(PropertyName = "customerId")]
        public string CustomerId { get; set; }
        [JsonProperty(PropertyName = "id")]
        public string Id { get; set; }
        [JsonProperty(PropertyName = "onboardingComplete")]
        public bool OnboardingComplete { get; set; }
        [JsonProperty(PropertyName = "rgpd")]
        public bool Rgpd { get; set; }
        [JsonProperty(PropertyName = "messages")]
        public List<string> Messages { get; set; }
    }
}
