/*
 * Carries a customer's profile as the backend stores it: identity, contact details, birth date,
 * consent flag, favorite dealer and vehicle ids, family counts and a nested address.
 * CustomerViewModel reads it into the form and also builds a new one from it to send back.
 */
using Newtonsoft.Json;

namespace ZalreRen.Library.Dtos
{
    public class Customer
    {
        [JsonProperty(PropertyName = "id")]
        public string Id { get; set; }

        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; }

        [JsonProperty(PropertyName = "surnames")]
        public string Surnames { get; set; }

        [JsonProperty(PropertyName = "email")]
        public string Email { get; set; }

        /// <summary>
        /// The profile form never edits the prefix. It is copied from the stored customer when the
        /// form is saved.
        /// </summary>
        [JsonProperty(PropertyName = "prefixMobilePhone")]
        public string PrefixMobilePhone { get; set; }

        [JsonProperty(PropertyName = "mobilePhone")]
        public string MobilePhone { get; set; }

        [JsonProperty(PropertyName = "fixedPhone")]
        public string FixedPhone { get; set; }

        [JsonProperty(PropertyName = "documentId")]
        public string DocumentId { get; set; }

        /// <summary>
        /// "H", "M" or null.
        /// </summary>
        [JsonProperty(PropertyName = "gender")]
        public string Gender { get; set; }

        /// <summary>
        /// Unix time in milliseconds.
        /// </summary>
        [JsonProperty(PropertyName = "birthDate")]
        public long BirthDate { get; set; }

        [JsonProperty(PropertyName = "photoSrc")]
        public string PhotoSrc { get; set; }

        /// <summary>
        /// Rgpd and the favorite ids are likewise carried over unchanged on a profile save.
        /// </summary>
        [JsonProperty(PropertyName = "rgpd")]
        public bool Rgpd { get; set; }

        [JsonProperty(PropertyName = "favoriteDealerId")]
        public string FavoriteDealerId { get; set; }

        [JsonProperty(PropertyName = "favoriteVehicleId")]
        public string FavoriteVehicleId { get; set; }

        [JsonProperty(PropertyName = "numberOfAdultChildren")]
        public int NumberOfAdultChildren { get; set; }

        [JsonProperty(PropertyName = "numberOfBabies")]
        public int NumberOfBabies { get; set; }

        [JsonProperty(PropertyName = "numberOfChildren")]
        public int NumberOfChildren { get; set; }

        /// <summary>
        /// May be null. In that case the view model sends a new Address with only the form's street
        /// line set.
        /// </summary>
        [JsonProperty(PropertyName = "address")]
        public Address Address { get; set; }
    }
}
