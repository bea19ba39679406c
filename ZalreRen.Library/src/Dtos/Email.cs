/*
 * Wraps an address under the key email, as TheEmail, since C# forbids a member named like its
 * class.
 */
using Newtonsoft.Json;

namespace ZalreRen.Library.Dtos
{
    public class Email
    {
        [JsonProperty(PropertyName = "email")]
        public string TheEmail { get; set; }
    }
}
