namespace ZalreRen.Library.Utils
{
    /// <summary>
    /// The JSON serializer contract; it adds nothing to ISerializer.
    /// </summary>
    public interface IJsonSerializer : ISerializer
    {
    }
}
