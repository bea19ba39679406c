/*
 * Plain request shape with a dealer and a start and end date pair.
 */
namespace ZalreRen.Library.Internal
{
    public class AvailabilityRequest
    {
        public string DealerId { get; set; }
        public long StartDate { get; set; }
        public long EndDate { get; set; }
    }
}
