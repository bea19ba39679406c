using System.Collections.Generic;
using Newtonsoft.Json;

namespace ZalreRen.Library.Dtos
{
    /// <summary>
    /// A customer with its vehicles, devices and preferences in one answer.
    /// </summary>
    public class CompleteCustomer
    {
        [JsonProperty(PropertyName = "customer")]
        public Customer Customer { get; set; }

        [JsonProperty(PropertyName = "vehicles")]
        public List<CustomerVehicle> Vehicles { get; set; }

        [JsonProperty(PropertyName = "devices")]
        public List<Device> Devices { get; set; }

        [JsonProperty(PropertyName = "customerPreferences")]
        public List<CustomerPreference> CustomerPreferences { get; set; }
    }
}
