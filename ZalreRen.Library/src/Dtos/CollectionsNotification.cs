using System.Collections.Generic;
using Newtonsoft.Json;

namespace ZalreRen.Library.Dtos
{
    /// <summary>
    /// The customer's notifications; Collection stays null when the answer has none.
    /// </summary>
    public class CollectionsNotification
    {
        [JsonProperty(PropertyName = "collection")]
        public List<Notification> Collection { get; set; }
    }
}
