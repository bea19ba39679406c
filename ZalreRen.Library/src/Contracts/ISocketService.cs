/*
 * Declares a chat socket client: callers assign handler delegates for connection, errors,
 * reconnects and room or message events, start the client through InitializeSocketClient or Open,
 * and send room and message payloads through the Emit methods.
 */
using ZalreRen.Library.Dtos;
using System;
using System.Threading.Tasks;

namespace ZalreRen.Library.Contracts
{
    public interface ISocketService
    {
        bool IsConnected { get; }
        /// <summary>
        /// Handlers are settable delegate properties rather than events, so assigning one replaces
        /// the previous handler instead of adding another.
        /// </summary>
        Action<object, EventArgs> OnConnect { get; set; }
        Action<object, EventArgs> OnConnectError { get; set; }
        Action<object, EventArgs> OnError { get; set; }
        Action<object, EventArgs> OnRoomActivity { get; set; }
        Action<object, EventArgs> OnRoomHistory { get; set; }
        Action<object, EventArgs> OnSwitchRoom { get; set; }
        Action<object, EventArgs> OnChatMessage { get; set; }
        Action<object, EventArgs> OnUserJoined { get; set; }
        Action<object, EventArgs> OnReconnecting { get; set; }
        Action<object, EventArgs> OnReconnectAttempt { get; set; }
        Task InitializeSocketClient();
        void EmitSwitchRoom(ChatSwitchRoom chatSwitchRoom);
        void EmitRoomHistory(ChatRoomHistory chatRoomHistory);
        void EmitChatMessage(ChatMessage chatMessage);
        void EmitRoomActivity(ChatRoomActivity chatRoomActivity);
        void Close();
        Task Open();
    }
}
