namespace ZalreRen.Models
{
    /// <summary>
    /// A road-assistance request in progress: its id, state (e.g. "Pendiente"), the estimated
    /// arrival time as the backend sends it, and where the help is. Plain data.
    /// </summary>
    public class AssignedAssistanceModel
    {
        public string AssistanceAssignedId { get; set; }

        public string EstimatedTime { get; set; }

        public string Status { get; set; }

        public string StatusDescription { get; set; }

        public AddressModel AssistanceLocation { get; set; }
    }
}
