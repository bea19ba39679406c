/*
 * Describes a dealer as carried in JSON, with address, contact details, schedules and customer
 * manager.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace ZalreRen.Library.Dtos
{
    public class Dealer
    {

        /// <summary>
        /// JsonIgnore keeps this public field out of JSON in both directions, so it only ever holds
        /// what the app sets.
        /// </summary>
        [JsonIgnore]
        public bool IsDeprecated;

        [JsonProperty(PropertyName = "address")]
        public Address Address { get; set; }

        [JsonProperty(PropertyName = "code")]
        public string Code { get; set; }

        [JsonProperty(PropertyName = "id")]
        public string Id { get; set; }

        [JsonProperty(PropertyName = "kvps")]
        public string Kvps { get; set; }

        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; }

        [JsonProperty(PropertyName = "phone")]
        public string Phone { get; set; }

        [JsonProperty(PropertyName = "dmsRecommended")]
        public bool DmsRecommended { get; set; }

        [JsonProperty(PropertyName = "schedule")]
        public List<DealerSchedule> Schedule { get; set; }

        [JsonProperty(PropertyName = "customerManager")]
        public CustomerManager CustomerManager { get; set; }

        /// <summary>
        /// Has no JsonProperty attribute, so its JSON name comes from the serializer settings in
        /// use; under camel-casing that is activeSlots.
        /// </summary>
        public bool ActiveSlots { get; set; }
    }
}
