namespace ZalreRen.Library.Dtos
{
    /// <summary>
    /// One entry of the customer's preference profile; no member is read by the app.
    /// </summary>
    public class CustomerPreference
    {
    }
}
