/*
 * A time window for one assessor code, with the bounds sent as numbers and offered again as
 * DateTime values.
 */
using ZalreRen.Library.Utils;
using Newtonsoft.Json;
using System;

namespace ZalreRen.Library.Dtos
{
    public class DmsDealerAvailability
    {
        [JsonProperty(PropertyName = "assessorCode")]
        public string AssessorCode { get; set; }

        [JsonProperty(PropertyName = "from")]
        public long FromDate { get; set; }

        [JsonProperty(PropertyName = "to")]
        public long ToDate { get; set; }

        /// <summary>
        /// Computed on every read by passing FromDate to DateTimeUtils.FromUnixTime; JsonIgnore
        /// keeps it out of the JSON so only the numeric bounds travel.
        /// </summary>
        [JsonIgnore]
        public DateTime FromDateTime
        {
            get
            {
                return DateTimeUtils.FromUnixTime(this.FromDate);
            }
        }

        [JsonIgnore]
        public DateTime ToDateTime
        {
            get
            {
                return DateTimeUtils.FromUnixTime(this.ToDate);
            }
        }
    }
}
