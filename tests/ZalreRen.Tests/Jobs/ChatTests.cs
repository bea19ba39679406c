/*
 * Runs end-to-end chat scenarios. Each test onboards a customer against the shared backend, can
 * have a second socket.io client post into that customer's room, starts the app on the device
 * screen, and asserts on the rendered text, the chat tab icon and backend state. The screen is
 * driven by text commands such as "tab", "tap", "type", "answer" and "push". WaitFor returns the
 * rendered screen once the awaited text shows up, and Until polls any other condition instead of
 * sleeping for a fixed time. The push tests set the App's static flags _onSleep and
 * _openByNotification directly. Those flags are process-wide, so every test in the Backend
 * collection sees the same values.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using DeviceStandIn;
using Newtonsoft.Json.Linq;
using Quobject.SocketIoClientDotNet.Client;
using Xamarin.Forms;
using Xunit;
using ZalreRen.Library.Configuration;
using ZalreRen.Library.Contracts;
using ZalreRen.Library.Dtos;
using ZalreRen.Resources;
using ZalreRen.ViewModels;
using ZalreRen.Views;
using Screen = DeviceScreen.Screen;
using Socket = Quobject.SocketIoClientDotNet.Client.Socket;

namespace ZalreRen.Tests.Jobs
{
    /// <summary>
    /// Chat with the dealer (tab 3) and the chat push notification, on the device screen against
    /// the backend stand-in; a second socket.io client plays the dealer's customer manager.
    /// </summary>
    [Collection("Backend")]
    public class ChatTests
    {
        /// <summary>
        /// The name the manager client joins with; list rows, the room header and message items all
        /// show it.
        /// </summary>
        private const string Manager = "Lucía Fernández";
        /// <summary>
        /// The chat list row of the favourite dealer's room: the manager's name, then the dealer's
        /// name, separated by " | ".
        /// </summary>
        private const string ManagerRow = "Lucía Fernández | Valvivia Madrid Norte";
        /// <summary>
        /// Prefix of the picture URLs the app renders for chat messages. With "chat-" removed and a
        /// message's media_path appended, it becomes the URL from which H4 downloads the stored
        /// bytes.
        /// </summary>
        private const string MediaUrl = "http://127.0.0.1:5080/api/media/app/chat-";
        /// <summary>
        /// The Backend collection fixture handed in by xUnit, shared by every test class in the
        /// collection.
        /// </summary>
        private readonly Backend _backend;

        public ChatTests(Backend backend)
        {
            _backend = backend;
        }

        [Fact]
        public async Task H1_the_chat_tab_lists_the_room_with_its_unread_count_and_marks_the_tab()
        {
            // The manager's message is sent and echoed back, and the manager then leaves, all
            // before the app starts, so the list loads the room with one unread message.
            var customer = await ChatCustomer();
            using (var manager = await ChatMember.Join(customer, "dlr-1", "mgr-1", Manager))
                manager.Say("Su coche está listo.");

            var screen = await StartOnTabs(customer);
            var shown = OpenChatTab(screen, ManagerRow);

            // A row reads: names, then a date text and an HH:mm time, then the unread count 1,
            // then the manager's photo URL in angle brackets.
            Assert.Matches(Regex.Escape(ManagerRow) + @" \| [^|]+, \d\d:\d\d \| 1 <http://127\.0\.0\.1:5080/media/gestores/mgr-1\.jpg>", shown);
            // The icon is updated asynchronously after the list loads, so it is polled. The
            // "_pendings" variant is expected while any message is unread.
            Assert.True(Until(() => ChatTabIcon() == "ic_navbar_chat_selected_pendings"), ChatTabIcon());
        }

        [Fact]
        public async Task The_tab_icon_shows_pending_messages_of_any_room_not_only_the_last_listed()
        {
            var customer = await ChatCustomer();
            // The customer's own message leaves nothing unread in the first room. Only the second
            // dealer's room, entered and left by its manager, holds a pending message.
            using (var own = await ChatMember.Join(customer, "dlr-1", customer.Id, "Ana"))
                own.Say("Hola, Lucía.");
            using (var manager = await ChatMember.Join(customer, "dlr-2", "mgr-2", "Jordi Puig"))
                manager.Say("Gracias por su visita.");

            var screen = await StartOnTabs(customer);
            var shown = OpenChatTab(screen, ManagerRow);

            Assert.Contains("Jordi Puig | Valvivia Barcelona Diagonal | ", shown);
            Assert.True(Until(() => ChatTabIcon() == "ic_navbar_chat_selected_pendings"), ChatTabIcon());
        }

        [Fact]
        public async Task H2_opening_a_room_shows_its_history_and_marks_it_read()
        {
            var customer = await ChatCustomer();
            using (var manager = await ChatMember.Join(customer, "dlr-1", "mgr-1", Manager))
                manager.Say("Su coche está listo.");
            var screen = await StartOnTabs(customer);
            OpenChatTab(screen, ManagerRow);

            // Tapping the row opens the room, whose history lists the message under the manager's
            // name.
            screen.Execute("tap " + ManagerRow);
            Assert.Contains("item: " + Manager + " | ", screen.WaitFor("| Su coche está listo."));

            // Reading the room clears the pending state: the icon falls back to the plain selected
            // one, and the backend reports 0 pending for the single room.
            Assert.True(Until(() => ChatTabIcon() == "ic_navbar_chat_selected"), ChatTabIcon());
            var rooms = await Backend.Get<IChatService>().GetChatRoomActivitiesAsync();
            Assert.Equal(0, rooms.Single().PendingMsgCount);
            screen.Execute("tap ic_onboarding_arrow_left_black");
            // Back on the list, the row no longer carries an unread count before the photo URL.
            Assert.DoesNotContain("| 1 <", screen.WaitFor("(ChatListPage)"));
        }

        [Fact]
        public async Task H3_a_sent_message_reaches_the_manager_and_the_answer_is_shown()
        {
            var customer = await ChatCustomer();
            var screen = await StartOnTabs(customer);
            OpenChatTab(screen, ManagerRow);
            // The manager joins only after the list is loaded. OpenRoom can then tell the app's
            // own join apart through the manager's UserJoined count.
            using (var manager = await ChatMember.Join(customer, "dlr-1", "mgr-1", Manager))
            {
                OpenRoom(screen, ManagerRow, manager);

                Type(screen, "Quiero pedir cita para el lunes");
                screen.Execute("tap ic_send");
                // The sent message appears at once under the customer's name.
                Assert.Contains("item: Ana | ", screen.WaitFor("| Quiero pedir cita para el lunes"));
                // The manager's copy carries the customer's id and name in the user_id and
                // user_name fields.
                Assert.True(Until(() => manager.Messages.Any(m => (string)m["msg"] == "Quiero pedir cita para el lunes"
                    && (string)m["user_id"] == customer.Id && (string)m["user_name"] == "Ana")));

                manager.Say("El lunes a las 9 tiene hueco.");
                Assert.Contains("item: " + Manager + " | ", screen.WaitFor("| El lunes a las 9 tiene hueco."));
            }
        }

        [Fact]
        public async Task H4_a_photo_is_uploaded_and_shown_as_a_picture_message()
        {
            var customer = await ChatCustomer();
            var picture = Customers.Picture();
            // The file the phone hands back as the chosen photo. The same file is later compared
            // byte for byte with the stored picture.
            Phone.PhotoFile = picture;
            var screen = await StartOnTabs(customer);
            OpenChatTab(screen, ManagerRow);
            using (var manager = await ChatMember.Join(customer, "dlr-1", "mgr-1", Manager))
            {
                OpenRoom(screen, ManagerRow, manager);
                Type(screen, "Mire la rueda");
                screen.Execute("tap ic_camera_photo");
                // The camera button first asks where the photo comes from; choosing the gallery
                // leads to the photo prompt, which is confirmed with "ok".
                screen.WaitFor(Literals.PhotoOriginQuestion);
                screen.Execute("answer " + Literals.PhoneGallery);
                screen.WaitFor("? photo");
                screen.Execute("answer ok");

                // The typed caption travels with the picture: the item shows it followed by the
                // picture URL.
                Assert.Matches(@"item: Ana \| [^|]+ \| Mire la rueda <" + Regex.Escape(MediaUrl), screen.WaitFor(MediaUrl));
                Assert.True(Until(() => manager.Messages.Any(m => (string)m["type"] == "101")));
                // Single also asserts that exactly one message of type "101" reached the manager.
                var sent = manager.Messages.Single(m => (string)m["type"] == "101");
                using (var http = new HttpClient())
                    Assert.Equal(File.ReadAllBytes(picture), await http.GetByteArrayAsync(MediaUrl.Replace("chat-", string.Empty) + (string)sent["media_path"]));
            }
        }

        [Fact]
        public async Task H5_a_picture_message_opens_full_screen()
        {
            var customer = await ChatCustomer();
            // The picture message is posted through the upload endpoint before the app starts, so
            // it is part of the room's history.
            await UploadAsManager(customer, "dlr-1", "mgr-1", Manager, "Así quedó");
            var screen = await StartOnTabs(customer);
            OpenChatTab(screen, ManagerRow);
            screen.Execute("tap " + ManagerRow);
            var shown = screen.WaitFor(MediaUrl);

            // Takes the element number of the first "[n] item:" under the manager's name and taps
            // it; that item is the picture message.
            screen.Execute("tap " + Regex.Match(shown, @"\[(\d+)\] item: " + Manager).Groups[1].Value);
            Assert.Contains("image " + MediaUrl, screen.WaitFor("(FullImagePage)"));
            screen.Execute("tap ic_onboarding_arrow_left");
            // The back arrow returns from the full-screen picture to the room.
            Assert.Contains("(ChatPage)", screen.WaitFor("(ChatPage)"));
        }

        [Fact]
        public async Task M1_a_chat_push_in_the_background_opens_that_room()
        {
            var customer = await ChatCustomer();
            var screen = await StartOnTabs(customer);

            // "sleep" sends the app to the background. The push that follows is then handled as a
            // tapped notification and opens the room at once.
            screen.Execute("sleep");
            screen.Execute("push TYPE=CHAT room=room_" + customer.Id + "_dlr-1");

            var shown = screen.WaitFor("(ChatPage)");
            Assert.Contains("label: " + Manager, shown);
            screen.Execute("tap ic_onboarding_arrow_left_black");
            // Back from the room lands on the chat list with the chat tab shown.
            Assert.Contains("*3 Chat", screen.WaitFor("(ChatListPage)"));
        }

        [Fact]
        public async Task M1_a_chat_push_in_the_foreground_opens_the_room_after_the_start_flow()
        {
            var customer = await ChatCustomer();
            var screen = await StartOnTabs(customer);
            // Marks the app as running in the foreground, so the push is only recorded and no page
            // opens yet.
            global::ZalreRen.App._onSleep = false;

            screen.Execute("push TYPE=CHAT room=room_" + customer.Id + "_dlr-1");
            Assert.DoesNotContain("(ChatPage)", screen.Render());

            // The app's process lives on and its activity starts again: the flow opens the room.
            screen = Phones.Start();
            Assert.Contains("label: " + Manager, screen.WaitFor("(ChatPage)"));
            // Once the start flow has opened the room, it resets the notification flag so the room
            // is not opened a second time.
            Assert.False(global::ZalreRen.App._openByNotification);
        }

        [Fact]
        public async Task M1_a_chat_push_that_starts_the_app_opens_the_room_after_the_automatic_sign_in()
        {
            var customer = await ChatCustomer();
            // Signs the customer in beforehand so that the new process can sign in automatically.
            await Customers.SignIn(customer.Email);
            // A new process: the app was not in the background.
            global::ZalreRen.App._onSleep = false;

            // The push data arrive as start arguments of the new process rather than through a
            // "push" command.
            var screen = Phones.Start("TYPE=CHAT", "room=room_" + customer.Id + "_dlr-1");

            // Waits up to 40 seconds because the whole start flow and the automatic sign-in come
            // first.
            Assert.Contains("label: " + Manager, screen.WaitFor("(ChatPage)", 40));
            Assert.False(global::ZalreRen.App._openByNotification);
            // The room was opened once: one back arrow shows the chat tab.
            screen.Execute("tap ic_onboarding_arrow_left_black");
            Assert.Contains("*3 Chat", screen.WaitFor("(ChatListPage)"));
        }

        [Fact]
        public async Task A_push_for_a_dealer_without_a_manager_shows_that_nobody_can_attend()
        {
            var customer = await ChatCustomer();
            var screen = await StartOnTabs(customer);

            screen.Execute("sleep");
            // No manager attends dealer dlr-5, so the push cannot open a room.
            screen.Execute("push TYPE=CHAT room=room_" + customer.Id + "_dlr-5");

            // The alert is titled "Concesionario" and carries the message that nobody can attend.
            Assert.Contains("? alert \"Concesionario\"", screen.WaitFor("no existe ningún asesor que te pueda atender"));
            screen.Execute("answer Aceptar");
            // A reload of the list does not run the link again.
            screen.Execute("refresh " + Regex.Match(screen.Render(), @"\[(\d+)\] list").Groups[1].Value);
            // After the reload, WaitFor is expected to run out its 2 seconds and return the screen
            // as it stands. That screen must show neither the room nor the alert again.
            Assert.True(Until(() => !Backend.Get<ChatRoomViewModel>().IsLoading));
            var shown = screen.WaitFor("no existe ningún asesor", 2);
            Assert.DoesNotContain("(ChatPage)", shown);
            Assert.DoesNotContain("no existe ningún asesor", shown);
        }

        [Fact]
        public async Task A_room_of_another_dealer_can_be_read_but_takes_no_messages()
        {
            var customer = await ChatCustomer();
            // The message lands in the room of dlr-2, which is not the customer's favourite
            // dealer.
            using (var manager = await ChatMember.Join(customer, "dlr-2", "mgr-2", "Jordi Puig"))
                manager.Say("Gracias por su visita.");
            var screen = await StartOnTabs(customer);
            OpenChatTab(screen, "Jordi Puig | Valvivia Barcelona Diagonal");

            screen.Execute("tap Jordi Puig | Valvivia Barcelona Diagonal");
            screen.WaitFor("| Gracias por su visita.");
            Type(screen, "Hola");
            screen.Execute("tap ic_send");

            // Sending in another dealer's room raises an alert instead of posting. Once it is
            // accepted, no "Hola" item is shown.
            Assert.Contains(Literals.SessionOnlyAvailableWithOfficialValvivia, screen.WaitFor(Literals.SessionOnlyAvailableWithOfficialValvivia));
            screen.Execute("answer " + Literals.Accept);
            Assert.DoesNotContain("| Hola", screen.Render());
        }

        [Fact]
        public async Task After_the_connection_drops_the_chat_reconnects_and_rejoins_its_room()
        {
            var customer = await ChatCustomer();
            var screen = await StartOnTabs(customer);
            OpenChatTab(screen, ManagerRow);
            // The manager connects before SocketUrl is redirected, so it talks to the backend
            // directly. Only the app's socket, opened afterwards, runs through the proxy, and Cut
            // drops only that one.
            using (var proxy = new ChatCutProxy())
            using (var manager = await ChatMember.Join(customer, "dlr-1", "mgr-1", Manager))
            {
                var configuration = (PrestigeConfiguration)Backend.Get<IPrestigeConfiguration>();
                var socketUrl = configuration.SocketUrl;
                // The URL must point at the proxy before OpenRoom, when the room's socket
                // connects. The finally block restores it because the configuration object is
                // shared with later tests.
                configuration.SocketUrl = proxy.Url;
                try
                {
                    // The list holds exactly one chat. Status changes may be raised on socket
                    // threads, so they are collected under a lock.
                    var chat = Backend.Get<ChatRoomViewModel>().ChatUsers.Single();
                    var statuses = new List<string>();
                    chat.PropertyChanged += (s, e) => { if (e.PropertyName == nameof(ChatViewModel.ChatStatus)) lock (statuses) statuses.Add(chat.ChatStatus); };
                    OpenRoom(screen, ManagerRow, manager);

                    // Closing both ends of every relayed connection makes the app's socket see a
                    // dropped network.
                    proxy.Cut();

                    // The first join happened in OpenRoom, so a count of 2 or more means the app
                    // reconnected and joined the room again within 30 seconds.
                    Assert.True(Until(() => manager.Joins >= 2, 30), "the chat did not rejoin its room");
                    lock (statuses)
                        Assert.Contains(Literals.ChatOffline, statuses);
                    // A message sent after the rejoin still reaches the open room.
                    manager.Say("¿Sigue ahí?");
                    Assert.Contains("item: " + Manager + " | ", screen.WaitFor("| ¿Sigue ahí?"));
                }
                finally
                {
                    configuration.SocketUrl = socketUrl;
                }
            }
        }

        /// <summary>
        /// A customer who finished the onboarding with Madrid Norte (manager Lucía) as favourite and
        /// accepted the terms.
        /// </summary>
        private Task<Customers.Onboarded> ChatCustomer() => Customers.Onboard(_backend, withVehicle: false);

        /// <summary>Starts the app on a new phone that keeps the customer's credentials, as after a first login, at the home tab.</summary>
        private static Task<Screen> StartOnTabs(Customers.Onboarded customer)
        {
            // Clears the static flag, which a previous test's push may have left set, so the start
            // does not jump to a room.
            global::ZalreRen.App._openByNotification = false;
            return Customers.StartAtHome(customer);
        }

        private static string OpenChatTab(Screen screen, string row)
        {
            // Tab 3 is the chat tab. Waiting for the row ensures the room list has loaded, not
            // just the page.
            screen.Execute("tab 3");
            var shown = screen.WaitFor(row);
            Assert.Contains("(ChatListPage)", shown);
            return shown;
        }

        /// <summary>Opens the room and waits until its socket has joined (the manager hears of it).</summary>
        private static void OpenRoom(Screen screen, string row, ChatMember manager)
        {
            // Takes the count before the tap, so only a join caused by opening the room satisfies
            // the wait.
            var joins = manager.Joins;
            screen.Execute("tap " + row);
            Assert.True(Until(() => manager.Joins > joins), "the chat did not join its room");
        }

        private static void Type(Screen screen, string text)
        {
            // Finds the element number in the first "[n] entry" of the rendered screen and types
            // into it.
            var entry = Regex.Match(screen.Render(), @"\[(\d+)\] entry").Groups[1].Value;
            screen.Execute("type " + entry + " " + text);
        }

        private static string ChatTabIcon()
        {
            // Reads the file name of the fourth tab's icon. The result is null when the root page
            // is not a TabMenuPage or the icon is not a file image, and the cast throws if
            // MainPage is not a NavigationPage.
            var tabs = ((NavigationPage)Application.Current.MainPage).RootPage as TabMenuPage;
            return (tabs?.Children[3].IconImageSource as FileImageSource)?.File;
        }

        private static bool Until(Func<bool> condition, int seconds = 15)
        {
            // Checks every 100 ms until the condition holds or the deadline passes; the default of
            // 15 seconds gives about 150 checks. The final call reports the condition's state at
            // the deadline rather than a stale result.
            var until = DateTime.UtcNow.AddSeconds(seconds);
            while (!condition() && DateTime.UtcNow < until)
                Thread.Sleep(100);
            return condition();
        }

        /// <summary>A token from the token endpoint, with the app's credentials.</summary>
        private static async Task<string> ChatToken()
        {
            var configuration = Backend.Get<IPrestigeConfiguration>();
            using (var http = new HttpClient())
            {
                // An OAuth password grant posted as a form. The token is read from the
                // "accessToken" field of the JSON reply and is null if that field is missing.
                var response = await http.PostAsync(configuration.AuthEndpointUrl, new FormUrlEncodedContent(new Dictionary<string, string>
                {
                    { "grant_type", "password" },
                    { "username", "<api-username>" },
                    { "password", "<api-password>" },
                    { "client_id", "<client-id>" },
                }));
                return (string)JObject.Parse(await response.Content.ReadAsStringAsync())["accessToken"];
            }
        }

        /// <summary>The manager sends a picture to the room through the chat upload.</summary>
        private static async Task UploadAsManager(Customers.Onboarded customer, string dealerId, string managerId, string name, string caption)
        {
            // The upload takes the message's fields as form parts. The room name follows the
            // room_{customer}_{dealer} form, and the type is ChatViewModel.ImageMessageType.
            var form = new MultipartFormDataContent();
            foreach (var field in new Dictionary<string, string>
            {
                { "user_name", name }, { "user_id", managerId }, { "room", "room_" + customer.Id + "_" + dealerId },
                { "type", ChatViewModel.ImageMessageType.ToString() }, { "msg", caption }, { "timestamp", "0" },
            })
                form.Add(new StringContent(field.Value), field.Key);
            // The picture goes in the "sampleFile" part.
            form.Add(new ByteArrayContent(File.ReadAllBytes(Customers.Picture())), "sampleFile", "foto.jpg");
            var token = await ChatToken();
            using (var http = new HttpClient())
            {
                // The token is sent both as a Bearer header and as the "token" query value.
                // EnsureSuccessStatusCode makes any non-success reply fail the test.
                http.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", token);
                (await http.PostAsync("http://127.0.0.1:" + Backend.Port + "/chat/api/upload?token=" + token, form)).EnsureSuccessStatusCode();
            }
        }

        /// <summary>
        /// A second client of the chat server, mostly the dealer's customer manager: a socket.io
        /// client of its own that has joined the customer's room, counts who joins it and keeps
        /// the messages sent to it.
        /// </summary>
        private sealed class ChatMember : IDisposable
        {
            private readonly Socket _socket;
            private readonly ChatSwitchRoom _room;
            private readonly List<JObject> _messages = new List<JObject>();
            /// <summary>
            /// Incremented on socket threads through Interlocked and read through Volatile.
            /// </summary>
            private int _joins;

            private ChatMember(string token, ChatSwitchRoom room)
            {
                _room = room;
                // ForceNew gives this client a connection of its own. With AutoConnect off, every
                // handler below is registered before Connect runs, so no event is missed. Only the
                // WebSocket transport is used.
                _socket = IO.Socket(Backend.Get<IPrestigeConfiguration>().SocketUrl, new IO.Options
                {
                    Path = "/chat/socket.io",
                    Query = new Dictionary<string, string> { { "token", token } },
                    ForceNew = true,
                    AutoConnect = false,
                    Transports = ImmutableList.Create(Quobject.EngineIoClientDotNet.Client.Transports.WebSocket.NAME),
                });
                // On every connect, including a reconnect, the client asks to switch into its
                // room. The server's "SwitchRoom" reply sets Joined.
                _socket.On(Socket.EVENT_CONNECT, () => _socket.Emit("SwitchRoom", JObject.FromObject(_room)));
                _socket.On("SwitchRoom", () => Joined.Set());
                // Counts every UserJoined event the room sends; the tests read the count to see
                // the app's socket arrive.
                _socket.On("UserJoined", () => Interlocked.Increment(ref _joins));
                // Every message relayed to the room, including this client's own, is kept for the
                // assertions.
                _socket.On("ChatMessage", data => { lock (_messages) _messages.Add((JObject)data); });
                _socket.Connect();
            }

            /// <summary>
            /// Set by the first "SwitchRoom" reply. Join waits on it for up to 15 seconds.
            /// </summary>
            private ManualResetEventSlim Joined { get; } = new ManualResetEventSlim();

            public int Joins => Volatile.Read(ref _joins);

            public List<JObject> Messages
            {
                // Returns a copy taken under the lock, so callers can enumerate while new messages
                // keep arriving.
                get { lock (_messages) return _messages.ToList(); }
            }

            public static async Task<ChatMember> Join(Customers.Onboarded customer, string dealerId, string managerId, string name)
            {
                var room = new ChatRoom { Room = "room_" + customer.Id + "_" + dealerId };
                // CurrentRoom and NextRoom are the same room, so the switch only enters it.
                var manager = new ChatMember(await ChatToken(), new ChatSwitchRoom { User = new ChatUser { Id = managerId, Name = name }, CurrentRoom = room, NextRoom = room });
                Assert.True(manager.Joined.Wait(TimeSpan.FromSeconds(15)), "the manager could not join " + room.Room);
                return manager;
            }

            /// <summary>Sends a text and waits until the server has passed it back.</summary>
            public void Say(string text)
            {
                // A text message in the manager's room under the manager's id and name.
                _socket.Emit("ChatMessage", JObject.FromObject(new ChatMessage
                {
                    Room = _room.NextRoom.Room, UserId = _room.User.Id, UserName = _room.User.Name, Type = ChatViewModel.TextMessageType, Msg = text,
                }));
                // Waits for the server's echo, so the message has been passed on before the test
                // goes on.
                Assert.True(Until(() => Messages.Any(m => (string)m["msg"] == text)), "the server did not pass on " + text);
            }

            public void Dispose()
            {
                _socket.Close();
            }
        }

        /// <summary>A TCP relay to the backend whose open connections can be dropped, as a lost network does.</summary>
        private sealed class ChatCutProxy : IDisposable
        {
            /// <summary>
            /// Port 0 lets the system pick a free port; Url reads it back after Start.
            /// </summary>
            private readonly TcpListener _listener = new TcpListener(IPAddress.Loopback, 0);
            private readonly List<TcpClient> _open = new List<TcpClient>();

            public ChatCutProxy()
            {
                _listener.Start();
                // The accept loop runs unobserved for the proxy's lifetime.
                _ = Accept();
            }

            public string Url => "http://localhost:" + ((IPEndPoint)_listener.LocalEndpoint).Port;

            public void Cut()
            {
                // Closes both sides of every relayed pair. The Relay tasks then fail and end.
                lock (_open)
                {
                    foreach (var connection in _open)
                        connection.Close();
                    _open.Clear();
                }
            }

            private async Task Accept()
            {
                while (true)
                {
                    TcpClient client;
                    try
                    {
                        // Throws once Dispose has stopped the listener, which ends the loop.
                        client = await _listener.AcceptTcpClientAsync();
                    }
                    catch (Exception)
                    {
                        return;
                    }
                    // Each accepted connection gets a fresh connection to the backend. Both are
                    // recorded so that Cut can drop them.
                    var server = new TcpClient();
                    await server.ConnectAsync(IPAddress.Loopback, Backend.Port);
                    lock (_open)
                        _open.AddRange(new[] { client, server });
                    // One relay for each direction.
                    _ = Relay(client, server);
                    _ = Relay(server, client);
                }
            }

            private static async Task Relay(TcpClient from, TcpClient to)
            {
                try
                {
                    // The copy ends at end of stream or throws when either side is closed. In both
                    // cases both clients are closed, which also ends the opposite relay.
                    await from.GetStream().CopyToAsync(to.GetStream());
                }
                catch (Exception)
                {
                }
                from.Close();
                to.Close();
            }

            public void Dispose()
            {
                // Stopping the listener ends the accept loop; Cut then drops whatever is still
                // open.
                _listener.Stop();
                Cut();
            }
        }
    }
}
