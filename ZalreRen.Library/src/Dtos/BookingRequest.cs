namespace ZalreRen.Library.Dtos
{
    /// <summary>
    /// Body of DealerService.PostBookingAsync; no member is set by any caller.
    /// </summary>
    public class BookingRequest
    {
    }
}
