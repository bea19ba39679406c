using System.Collections.Generic;
using Newtonsoft.Json;

namespace ZalreRen.Library.Dtos
{
    /// <summary>
    /// A dealer with its customer manager, publications and service cards in one answer.
    /// </summary>
    public class CompleteDealer
    {
        [JsonProperty(PropertyName = "dealer")]
        public Dealer Dealer { get; set; }

        [JsonProperty(PropertyName = "customerManager")]
        public CustomerManager CustomerManager { get; set; }

        [JsonProperty(PropertyName = "publications")]
        public List<Publication> Publications { get; set; }

        [JsonProperty(PropertyName = "services")]
        public List<CardService> Services { get; set; }
    }
}
