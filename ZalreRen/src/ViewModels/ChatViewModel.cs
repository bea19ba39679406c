using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using CommonServiceLocator;
using Newtonsoft.Json.Linq;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using Xamarin.Forms;
using ZalreRen.Library.Configuration;
using ZalreRen.Library.Contracts;
using ZalreRen.Library.Dtos;
using ZalreRen.Library.Logging;
using ZalreRen.Library.Utils;
using ZalreRen.Models;
using ZalreRen.Resources;
using Device = Xamarin.Forms.Device;

namespace ZalreRen.ViewModels
{
    /// <summary>
    /// One chat room with a dealer's customer manager. The chat page connects it when it appears
    /// and disconnects it when it goes; while connected the room's history and new messages arrive
    /// over the socket and are shown in ChatHistory.
    /// </summary>
    public class ChatViewModel : BaseViewModel
    {
        /// <summary>
        /// Message type of a picture; any other type is text.
        /// </summary>
        public const int ImageMessageType = 101;
        public const int TextMessageType = 0;

        private readonly ISocketService _socketService;
        private readonly IChatService _chatService;
        private readonly IPrestigeConfiguration _prestigeConfiguration;
        private ObservableCollection<MessageModel> _chatHistory = new ObservableCollection<MessageModel>();
        private string _chatStatus;
        private int _pendingMessageCount;
        private string _textToSend;

        public ChatViewModel(ISocketService socketService, IChatService chatService, IAuthenticationService authenticationService,
            ChatSwitchRoom chatSwitchRoom, IPrestigeConfiguration prestigeConfiguration, bool isMyFavoriteDealer)
        {
            _socketService = socketService;
            _chatService = chatService;
            _prestigeConfiguration = prestigeConfiguration;
            ChatSwitchRoom = chatSwitchRoom;
            ChatEnabled = isMyFavoriteDealer;
        }

        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string DealerName { get; set; }
        public string DealerId { get; set; }
        public AddressModel DealerAddress { get; set; }
        public string ProfilePhotoUrl { get; set; }
        public string LastConnection { get; set; }

        /// <summary>
        /// The room this chat joins; CurrentRoom.Room names it.
        /// </summary>
        public ChatSwitchRoom ChatSwitchRoom { get; }

        /// <summary>
        /// Only the favourite dealer's room takes messages; the others can be read.
        /// </summary>
        public bool ChatEnabled { get; }

        public string ChatStatus
        {
            get => _chatStatus;
            set { _chatStatus = value; OnPropertyChanged(); }
        }

        public int PendingMessageCount
        {
            get => _pendingMessageCount;
            set { _pendingMessageCount = value; OnPropertyChanged(); }
        }

        /// <summary>
        /// The messages shown, oldest first. A list assigned here is copied into an observable
        /// collection, so messages added later reach the page.
        /// </summary>
        public IList<MessageModel> ChatHistory
        {
            get => _chatHistory;
            set
            {
                _chatHistory = new ObservableCollection<MessageModel>(value ?? new List<MessageModel>());
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// The text being written; the page may start it with a prefilled question.
        /// </summary>
        public string TextToSend
        {
            get => _textToSend;
            set { _textToSend = value; OnPropertyChanged(); }
        }

        private string Room => ChatSwitchRoom.CurrentRoom.Room;

        /// <summary>
        /// Opens the socket, joins the room and asks for its history, which arrives through
        /// OnRoomHistory. The room is then marked as read.
        /// </summary>
        public async Task Connect()
        {
            _socketService.OnConnect = (sender, args) => Device.BeginInvokeOnMainThread(() => ChatStatus = "Conectado");
            _socketService.OnReconnecting = (sender, args) => Device.BeginInvokeOnMainThread(() => ChatStatus = Literals.ChatOffline);
            _socketService.OnRoomHistory = (data, args) => OnRoomHistory(data);
            _socketService.OnChatMessage = (data, args) => OnChatMessage(data);

            try
            {
                await _socketService.InitializeSocketClient();
                await _socketService.Open();
                _socketService.EmitSwitchRoom(ChatSwitchRoom);
                _socketService.EmitRoomHistory(new ChatRoomHistory { Room = Room, UserId = ChatSwitchRoom.User.Id });
                MarkRoomAsRead();
            }
            catch (Exception ex)
            {
                Log.Error(GetType().Name, "Error connecting to the chat room.", ex, false);
                ChatStatus = Literals.ChatOffline;
            }
        }

        /// <summary>
        /// Closes the socket; Connect opens a new one.
        /// </summary>
        public void Disconnect()
        {
            _socketService.Close();
        }

        /// <summary>
        /// The socket has joined this room only, so what arrives on it belongs to this room. The
        /// history comes as a list of messages.
        /// </summary>
        private void OnRoomHistory(object data)
        {
            var messages = ((JToken)data).ToObject<List<ChatMessage>>().Select(MapMessage).ToList();
            Device.BeginInvokeOnMainThread(() => ChatHistory = messages);
        }

        private void OnChatMessage(object data)
        {
            var message = ((JToken)data).ToObject<ChatMessage>();
            Device.BeginInvokeOnMainThread(() =>
            {
                _chatHistory.Add(MapMessage(message));
                MarkRoomAsRead();
            });
        }

        private MessageModel MapMessage(ChatMessage message)
        {
            var spanish = new CultureInfo("es-ES", true);
            var date = message.Timestamp.FromUnixTime().ToLocalTime();

            return new MessageModel
            {
                Text = message.Msg,
                User = message.UserName,
                UserId = message.UserId,
                Date = date.ToString(spanish.DateTimeFormat.ShortDatePattern, spanish) + ", " + date.ToString("HH:mm"),
                Type = message.Type,
                // The server names the picture by its media path; it is served under ChatMediaPath.
                MediaPath = string.IsNullOrEmpty(message.MediaPath) ? null : _prestigeConfiguration.PrestigeBaseUrl + _prestigeConfiguration.ChatMediaPath + message.MediaPath
            };
        }

        /// <summary>
        /// Tells the server that everything in the room has been read and clears the unread badges.
        /// </summary>
        private void MarkRoomAsRead()
        {
            _socketService.EmitRoomActivity(new ChatRoomActivity { Room = Room, UserId = ChatSwitchRoom.User.Id });
            PendingMessageCount = 0;

            var chatRooms = ServiceLocator.Current.GetInstance<ChatRoomViewModel>().ChatUsers;
            ServiceLocator.Current.GetInstance<TabMenuViewModel>().HasUnreadMessages(chatRooms.Any(x => x.PendingMessageCount > 0));
        }

        /// <summary>
        /// Sends TextToSend to the room. The server passes the message to everyone in the room,
        /// this user included, and it is shown when it comes back.
        /// </summary>
        public ICommand SendMessageCommand => new Command(async () =>
        {
            if (!await CheckChatEnabled() || string.IsNullOrWhiteSpace(TextToSend))
            {
                return;
            }

            try
            {
                _socketService.EmitChatMessage(new ChatMessage
                {
                    Room = Room,
                    UserId = ChatSwitchRoom.User.Id,
                    UserName = ChatSwitchRoom.User.Name,
                    Type = TextMessageType,
                    Msg = TextToSend,
                    Timestamp = DateTime.UtcNow.ToUnixTime()
                });
                TextToSend = string.Empty;
            }
            catch (Exception ex)
            {
                Log.Error(GetType().Name, "Error sending a chat message.", ex, false);
                await Application.Current.MainPage.DisplayAlert(Literals.Chat, Literals.ChatOffline, Literals.Accept);
            }
        });

        /// <summary>
        /// Takes or picks a picture and uploads it with TextToSend as its caption; the server sends
        /// it to the room as a picture message.
        /// </summary>
        public ICommand SendPictureCommand => new Command(async () =>
        {
            if (!await CheckChatEnabled())
            {
                return;
            }

            var origin = await Application.Current.MainPage.DisplayActionSheet(Literals.PhotoOriginQuestion, Literals.Cancel, null, Literals.Camera, Literals.PhoneGallery);
            MediaFile file = null;
            if (origin == Literals.Camera)
            {
                file = await TakePhoto();
            }
            else if (origin == Literals.PhoneGallery)
            {
                file = await PickPhoto();
            }

            if (file == null)
            {
                return;
            }

            try
            {
                byte[] image;
                using (var stream = new MemoryStream())
                {
                    file.GetStream().CopyTo(stream);
                    image = stream.ToArray();
                }
                file.Dispose();

                await _chatService.PostChatFileUploadAsync(image, new ChatFileUpload
                {
                    user_name = ChatSwitchRoom.User.Name ?? string.Empty,
                    user_id = ChatSwitchRoom.User.Id,
                    room = Room,
                    type = ImageMessageType.ToString(),
                    msg = TextToSend ?? string.Empty,
                    timestamp = DateTime.UtcNow.ToUnixTime()
                });
                TextToSend = string.Empty;
            }
            catch (Exception ex)
            {
                Log.Error(GetType().Name, "Error uploading a chat picture.", ex, false);
                await Application.Current.MainPage.DisplayAlert(Literals.Chat, Literals.Unexpected, Literals.Accept);
            }
        });

        private async Task<bool> CheckChatEnabled()
        {
            if (!ChatEnabled)
            {
                await Application.Current.MainPage.DisplayAlert(Literals.Chat, Literals.SessionOnlyAvailableWithOfficialValvivia, Literals.Accept);
            }
            return ChatEnabled;
        }

        private async Task<MediaFile> TakePhoto()
        {
            await CrossMedia.Current.Initialize();
            if (!await HasPermission(Permission.Camera, "Permisos de la Camera denegados.") ||
                !await HasPermission(Permission.Storage, "Permisos de Storage denegados."))
            {
                return null;
            }

            if (!(CrossMedia.Current.IsCameraAvailable && CrossMedia.Current.IsTakePhotoSupported))
            {
                await Application.Current.MainPage.DisplayAlert("No Camera", "No disponible.", Literals.Ok);
                return null;
            }

            return await CrossMedia.Current.TakePhotoAsync(new StoreCameraMediaOptions
            {
                Directory = "VALVIVIA",
                Name = "chat.jpg",
                PhotoSize = PhotoSize.Medium,
                CompressionQuality = 50
            });
        }

        private async Task<MediaFile> PickPhoto()
        {
            await CrossMedia.Current.Initialize();
            if (!await HasPermission(Permission.Storage, "Permisos de Biblioteca denegados."))
            {
                return null;
            }

            return await CrossMedia.Current.PickPhotoAsync(new PickMediaOptions
            {
                PhotoSize = PhotoSize.Medium,
                CompressionQuality = 50
            });
        }

        /// <summary>
        /// Asks for the permission when it is missing; on a refusal offers the app settings.
        /// </summary>
        private async Task<bool> HasPermission(Permission permission, string deniedTitle)
        {
            if (await CrossPermissions.Current.CheckPermissionStatusAsync(permission) == PermissionStatus.Granted)
            {
                return true;
            }

            var results = await CrossPermissions.Current.RequestPermissionsAsync(permission);
            if (results[permission] == PermissionStatus.Granted)
            {
                return true;
            }

            if (await Application.Current.MainPage.DisplayAlert(deniedTitle, "¿Deseas acceder a la Configuración para permitir el acceso?", Literals.Yes, Literals.No))
            {
                CrossPermissions.Current.OpenAppSettings();
            }
            return false;
        }
    }
}
