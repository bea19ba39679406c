namespace ZalreRen.Library.Dtos
{
    /// <summary>
    /// Payload of the socket event "RoomHistory"; no member is set by the app.
    /// </summary>
    public class ChatRoomHistory
    {
    }
}
