namespace ZalreRen.Library.Dtos
{
    /// <summary>
    /// Answer to a chat file upload; no member is read by the app.
    /// </summary>
    public class ChatFilePath
    {
    }
}
