using System.Collections.Generic;
using Newtonsoft.Json;

namespace ZalreRen.Library.Dtos
{
    /// <summary>
    /// Reply that only carries messages; a non-empty list tells why a request was refused.
    /// </summary>
    public class BasicResponse
    {
        [JsonProperty(PropertyName = "messages")]
        public List<string> Messages { get; set; }
    }
}
