/*
 * Wraps a Socket.IO chat client. It builds the socket with a fresh access token, attaches handlers
 * that log each lifecycle or chat event and forward its raw payload to the matching public Action
 * callback, and sends outgoing chat objects as JObjects. InitializeSocketClient must run before
 * Open or any Emit method, because Socket stays null until then. After a reconnect, the connect
 * handler tears the socket down, rebuilds and reopens it, then replays the last room switch. Close
 * detaches the handlers and drops the socket, and Dispose also clears the subscriber callbacks.
 */
using ZalreRen.Library.Configuration;
using ZalreRen.Library.Contracts;
using ZalreRen.Library.Dtos;
using ZalreRen.Library.Logging;
using CommonServiceLocator;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Quobject.SocketIoClientDotNet.Client;
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Threading;
using System.Threading.Tasks;

namespace ZalreRen.Library.Services
{
    public class SocketService : ISocketService, IDisposable
    {
        private readonly IAuthenticationService _authenticationService;
        private readonly IPrestigeConfiguration _prestigeConfiguration;

        public Action<object, EventArgs> OnConnect { get; set; }
        public Action<object, EventArgs> OnConnectError { get; set; }
        public Action<object, EventArgs> OnError { get; set; }

        public Action<object, EventArgs> OnRoomActivity { get; set; }
        public Action<object, EventArgs> OnRoomHistory { get; set; }
        public Action<object, EventArgs> OnSwitchRoom { get; set; }

        public Action<object, EventArgs> OnChatMessage { get; set; }
        public Action<object, EventArgs> OnUserJoined { get; set; }

        public Action<object, EventArgs> OnReconnecting { get; set; }
        public Action<object, EventArgs> OnReconnectAttempt { get; set; }

        public ChatSwitchRoom ChatSwitchRoom { get; set; }
        public bool ReBind { get; set; }

        private Quobject.SocketIoClientDotNet.Client.Socket Socket { get; set; }
        /// <summary>
        /// False before the socket is created and after Close nulls it; otherwise it reads the
        /// manager's ready state, so a socket that is still opening counts as not connected.
        /// </summary>
        public bool IsConnected => Socket != null && Socket.Io().ReadyState == Manager.ReadyStateEnum.OPEN;

        /// <summary>
        /// Set by the reconnecting handler and read and cleared by the connect handler, which is
        /// how a reconnect is told apart from the first connect.
        /// </summary>
        private bool IsReconnecting { get; set; }

        public SocketService(IAuthenticationService authenticationService, IPrestigeConfiguration prestigeConfiguration)
        {
            _authenticationService = authenticationService;
            _prestigeConfiguration = prestigeConfiguration;
        }

        /// <summary>
        /// The token is requested on every call, so a socket rebuilt after a reconnect carries the
        /// current access token rather than the one from start-up.
        /// </summary>
        public async Task CreateSocket()
        {
            Console.WriteLine("Starting...");

            var opts = new Quobject.SocketIoClientDotNet.Client.IO.Options
            {
                Path = "/chat/socket.io",
                Query = new Dictionary<string, string>
                {
                    { "token", (await _authenticationService?.Token()).AccessToken }
                },
                AutoConnect = false,
                Reconnection = true,
                Transports = ImmutableList.Create(Quobject.EngineIoClientDotNet.Client.Transports.WebSocket.NAME,
                                                  Quobject.EngineIoClientDotNet.Client.Transports.Polling.NAME),
            };

            Socket = Quobject.SocketIoClientDotNet.Client.IO.Socket(_prestigeConfiguration.SocketUrl, opts);
        }

        /// <summary>
        /// Creation has to come before both registrations, because the handlers are attached to
        /// whichever instance Socket holds at that moment.
        /// </summary>
        public async Task InitializeSocketClient()
        {
            await CreateSocket();

            InitializeInternalSocketEvents();
            InitializeSocketEvents();
        }

        private void InitializeInternalSocketEvents()
        {
            Socket.On(Quobject.SocketIoClientDotNet.Client.Socket.EVENT_RECONNECT_ATTEMPT, (data) =>
            {
                Console.WriteLine("CHAT_EVENT_RECONNECT_ATTEMPT");
                OnReconnectAttempt?.Invoke(data, new EventArgs());
            });

            Socket.On(Quobject.SocketIoClientDotNet.Client.Socket.EVENT_RECONNECTING, (data) =>
            {
                Console.WriteLine("CHAT_EVENT_RECONNECTING");
                OnReconnecting?.Invoke(data, new EventArgs());
                IsReconnecting = true;
            });

            // On a plain first connect only OnConnect runs. The rebuild below happens only when a
            // reconnecting event came before this connect and the manager reports OPEN.
            Socket.On(Quobject.SocketIoClientDotNet.Client.Socket.EVENT_CONNECT, async (data) =>
            {
                Console.WriteLine("CHAT_Connected");
                OnConnect?.Invoke(data, new EventArgs());

                if (IsReconnecting && Socket?.Io().ReadyState == Manager.ReadyStateEnum.OPEN)
                {
                    try
                    {
                        // Clearing the flag before the rebuild means the new socket's own connect
                        // event finds it false and does not start another rebuild.
                        IsReconnecting = false;

                        // Close removes every handler and nulls Socket, so the old instance raises
                        // no further events into this service.
                        Close();

                        await InitializeSocketClient();
                        await Open();

                        // Replays the room stored by the most recent EmitSwitchRoom, so the server
                        // puts the fresh connection back into that room.
                        Socket.Emit("SwitchRoom", JObject.FromObject(ChatSwitchRoom));
                    }
                    catch (Exception e)
                    {
                        // Any failure during the rebuild is only written to the console and is not
                        // reported through OnError.
                        Console.Write(e);
                    }
                }
            });

            Socket.On(Quobject.SocketIoClientDotNet.Client.Socket.EVENT_CONNECT_ERROR, (data) =>
            {
                Console.WriteLine("CHAT_EVENT_CONNECT_ERROR");
                OnConnectError?.Invoke(data, new EventArgs());
            });

            Socket.On(Quobject.SocketIoClientDotNet.Client.Socket.EVENT_ERROR, (data) =>
            {
                Console.Write("CHAT_EVENT_ERROR." + data?.ToString());
                OnError?.Invoke(data, new EventArgs());
            });
        }

        /// <summary>
        /// Each handler passes the payload through unchanged as the sender argument, together with
        /// an empty EventArgs.
        /// </summary>
        private void InitializeSocketEvents()
        {
            Socket.On("RoomActivity", (data) =>
            {
                Console.WriteLine("RoomActivity {0}", JsonConvert.SerializeObject(data));
                OnRoomActivity?.Invoke(data, new EventArgs());
            });

            Socket.On("RoomHistory", (data) =>
            {
                Console.WriteLine("RoomHistory {0}", JsonConvert.SerializeObject(data));
                OnRoomHistory?.Invoke(data, new EventArgs());
            });

            Socket.On("SwitchRoom", (data) =>
            {
                Console.WriteLine("SwitchRoom");
                OnSwitchRoom?.Invoke(data, new EventArgs());
            });

            Socket.On("ChatMessage", (data) =>
            {
                Console.WriteLine("ChatMessage");
                OnChatMessage?.Invoke(data, new EventArgs());
            });

            Socket.On("UserJoined", (data) =>
            {
                Console.WriteLine("UserJoined");
                OnUserJoined?.Invoke(data, new EventArgs());
            });
        }

        public void EmitSwitchRoom(ChatSwitchRoom chatSwitchRoom)
        {
            Console.WriteLine("EmitSwitchRoom");

            // Kept so that the reconnect path can re-emit the same room switch on the rebuilt
            // socket.
            ChatSwitchRoom = chatSwitchRoom;

            Socket.Emit("SwitchRoom", JObject.FromObject(chatSwitchRoom));
        }

        public void EmitRoomHistory(ChatRoomHistory chatRoomHistory)
        {
            try
            {
                // This is the only emitter that catches its exceptions and logs them. In the other
                // emitters a failure reaches the caller.
                Socket.Emit("RoomHistory", JObject.FromObject(chatRoomHistory));
            }
            catch (Exception e)
            {
                Log.Error(GetType().Name, "Error on exit history", e, false);
            }
        }

        public void EmitChatMessage(ChatMessage chatMessage)
        {
            Socket.Emit("ChatMessage", JObject.FromObject(chatMessage));
        }

        public void EmitRoomActivity(ChatRoomActivity chatRoomActivity)
        {
            Socket.Emit("RoomActivity", JObject.FromObject(chatRoomActivity));
        }

        /// <summary>
        /// Clears the callback properties, so later events still reach the handlers but nothing is
        /// forwarded to subscribers.
        /// </summary>
        private void DisposeSocketEventSubscriptions()
        {
            OnConnect = null;
            OnConnectError = null;
            OnError = null;
            OnRoomActivity = null;
            OnRoomHistory = null;
            OnSwitchRoom = null;
            OnChatMessage = null;
            OnUserJoined = null;
        }

        /// <summary>
        /// The handlers are detached before the socket is disconnected and closed, and the property
        /// is nulled last. Every step uses a null check, so calling Close with no socket does
        /// nothing.
        /// </summary>
        public void Close()
        {
            CloseExternalSocketEvents();
            CloseInternalSocketEvents();
            CloseSocket();
        }

        private void CloseInternalSocketEvents()
        {
            Socket?.Off(Quobject.SocketIoClientDotNet.Client.Socket.EVENT_RECONNECT_ATTEMPT);
            Socket?.Off(Quobject.SocketIoClientDotNet.Client.Socket.EVENT_RECONNECTING);
            Socket?.Off(Quobject.SocketIoClientDotNet.Client.Socket.EVENT_CONNECT);
            Socket?.Off(Quobject.SocketIoClientDotNet.Client.Socket.EVENT_CONNECT_ERROR);
            Socket?.Off(Quobject.SocketIoClientDotNet.Client.Socket.EVENT_ERROR);
        }

        private void CloseExternalSocketEvents()
        {
            Socket?.Off("RoomActivity");
            Socket?.Off("RoomHistory");
            Socket?.Off("SwitchRoom");
            Socket?.Off("ChatMessage");
            Socket?.Off("UserJoined");
        }

        private void CloseSocket()
        {
            Socket?.Disconnect();
            Socket?.Close();
            Socket = null;
        }

        /// <summary>
        /// Connect is called only when the manager is CLOSED, so Open returns at once if the socket
        /// is already open or opening. After connecting it sleeps for one second on a pool thread
        /// instead of waiting for the connect event, which means the caller resumes once that
        /// second has passed whether or not the connection is up.
        /// </summary>
        public async Task Open()
        {
            await Task.Run(() =>
            {
                if (Socket.Io().ReadyState == Manager.ReadyStateEnum.CLOSED)
                {
                    Socket.Connect();
                    Console.WriteLine("Chat Socket not connected. Waiting to be connected to initialize events");
                    Thread.Sleep(1000);
                }
            });
        }

        #region IDisposable Support
        private bool disposedValue;

        /// <summary>
        /// disposedValue makes a second call a no-op. The callbacks are cleared only when disposing
        /// is true, while Close runs in both cases.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    DisposeSocketEventSubscriptions();
                }

                Close();

                disposedValue = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
