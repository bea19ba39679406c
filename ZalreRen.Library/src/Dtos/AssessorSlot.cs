/*
 * Ties an advisor code to a time span running From to To.
 */
using Newtonsoft.Json;

namespace ZalreRen.Library.Dtos
{
    public class AssessorSlot
    {
        [JsonProperty("assessorCode")]
        public string AssessorCode { get; set; }

        [JsonProperty("from")]
        public long From { get; set; }

        [JsonProperty("to")]
        public long To { get; set; }
    }
}
