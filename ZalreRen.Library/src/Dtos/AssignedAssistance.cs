using Newtonsoft.Json;

namespace ZalreRen.Library.Dtos
{
    /// <summary>
    /// State of a road-assistance request, e.g. Status "Pendiente" or "Cancelado", and where the
    /// help is.
    /// </summary>
    public class AssignedAssistance
    {
        [JsonProperty(PropertyName = "assistanceAssignedId")]
        public string AssistanceAssignedId { get; set; }

        [JsonProperty(PropertyName = "status")]
        public string Status { get; set; }

        [JsonProperty(PropertyName = "statusDescription")]
        public string StatusDescription { get; set; }

        [JsonProperty(PropertyName = "estimatedTime")]
        public string EstimatedTime { get; set; }

        [JsonProperty(PropertyName = "assistenceLocation")]
        public Address AssistenceLocation { get; set; }
    }
}
