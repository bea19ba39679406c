namespace ZalreRen.Library.Dtos
{
    /// <summary>
    /// Entry of DealerBook.AvailableSlots; no member is read by the app.
    /// </summary>
    public class BookPage
    {
    }
}
