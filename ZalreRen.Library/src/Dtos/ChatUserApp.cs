namespace ZalreRen.Library.Dtos
{
    /// <summary>
    /// Entry of the chat user list that ChatService.GetChatUsers reads; no member is read by the
    /// app.
    /// </summary>
    public class ChatUserApp
    {
    }
}
