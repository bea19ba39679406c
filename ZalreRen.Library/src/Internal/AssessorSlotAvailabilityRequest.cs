/*
 * Plain request shape naming one date, an assessor code and a dealer.
 */
namespace ZalreRen.Library.Internal
{
    public class AssessorSlotAvailabilityRequest
    {
        public long ForDate { get; set; }
        public string AssessorCode { get; set; }
        public string DealerId { get; set; }
    }
}
