/*
 * Reports for an id and customer id whether onboarding is complete; a missing flag reads as false.
 */
using Newtonsoft.Json;

namespace ZalreRen.Library.Dtos
{
    public class OnBoardingComplete
    {
        [JsonProperty(PropertyName = "id")]
        public string Id { get; set; }

        [JsonProperty(PropertyName = "customerId")]
        public string CustomerId { get; set; }

        [JsonProperty(PropertyName = "onboardingComplete")]
        public bool OnboardingComplete { get; set; }
    }
}
