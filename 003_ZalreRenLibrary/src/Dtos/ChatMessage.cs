namespace ZalreRen.Library.Dtos
{
    /// <summary>
    /// Payload of the socket event "ChatMessage"; no member is set by the app.
    /// </summary>
    public class ChatMessage
    {
    }
}
