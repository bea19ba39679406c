namespace ZalreRen.Library.Dtos
{
    /// <summary>
    /// Payload of the socket event "RoomActivity"; no member is set by the app.
    /// </summary>
    public class ChatRoomActivity
    {
    }
}
