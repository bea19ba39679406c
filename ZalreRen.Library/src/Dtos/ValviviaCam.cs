using System.Collections.Generic;
using Newtonsoft.Json;

namespace ZalreRen.Library.Dtos
{
    /// <summary>
    /// The camera service's answer: the vehicle's videos, null when there are none.
    /// </summary>
    public class ValviviaCam
    {
        [JsonProperty(PropertyName = "data")]
        public List<ValviviaCamVideo> Data { get; set; }
    }
}
