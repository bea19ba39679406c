/*
 * Builds the list of chat conversations and opens single chats, including chats reached from a
 * deep link. Load fetches room activities and splits each room name on underscores to get the user
 * id and the dealer id. For each room it looks up the dealer and that dealer's customer manager,
 * and wraps every room that has a manager in a ChatViewModel with its own SocketService. Results
 * are staged in ChatUsersTemp and copied into ChatUsers at the end, together with a chat for the
 * customer's favorite dealer when none of the rooms belongs to it. OpenPageDeepLink stores a room
 * name and acts on the next change to ChatUsers.
 */
using ZalreRen.Library.Configuration;
using ZalreRen.Library.Contracts;
using ZalreRen.Library.Dtos;
using ZalreRen.Library.Services;
using ZalreRen.Library.Utils;
using ZalreRen.Models;
using ZalreRen.Resources;
using ZalreRen.Views;
using Plugin.Connectivity;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using Device = Xamarin.Forms.Device;
using System.Globalization;
using ZalreRen.Library.Logging;

namespace ZalreRen.ViewModels
{
    public class ChatRoomViewModel : BaseViewModel
    {
        private readonly IChatService _chatService;
        private readonly IDealerService _dealerService;
        private readonly ICustomerService _customerService;
        private readonly IAuthenticationService _authenticationService;
        private readonly IPrestigeConfiguration _prestigeConfiguration;
        /// <summary>
        /// Room name stored by OpenPageDeepLink. It is read later by the collection-changed
        /// handler, including inside its main-thread callbacks.
        /// </summary>
        private string _roomToOpen;

        /// <summary>
        /// The bound list of chats. Other view models, such as CardServiceViewModel, also read it
        /// to find a dealer's chat.
        /// </summary>
        public ObservableCollection<ChatViewModel> ChatUsers { get; set; }

        /// <summary>
        /// Staging list that Load rebuilds completely before the bound ChatUsers is touched. Until
        /// the final copy, the UI keeps showing the previous chats.
        /// </summary>
        public List<ChatViewModel> ChatUsersTemp { get; set; }
        public ChatSwitchRoom ChatSwitchRoom { get; set; }
        public ChatRoomViewModel(IChatService chatService, IDealerService dealerService,
            ICustomerService customerService, IAuthenticationService authenticationService, IPrestigeConfiguration prestigeConfiguration)
        {
            _chatService = chatService;
            _dealerService = dealerService;
            _customerService = customerService;
            _authenticationService = authenticationService;
            _prestigeConfiguration = prestigeConfiguration;
            ChatUsers = new ObservableCollection<ChatViewModel>();
            ChatUsersTemp = new List<ChatViewModel>();
            // Connectivity is sampled once, at construction, and is not updated here.
            IsConnected = CrossConnectivity.Current.IsConnected;
        }

        /// <summary>
        /// Computed from ChatUsers. Load raises its change notification by hand after refilling the
        /// list.
        /// </summary>
        public bool ChatUsersHasElements => ChatUsers.Count > 0;

        public async Task Load()
        {
            BeginLoad();

            List<RoomActivity> res = await _chatService.GetChatRoomActivitiesAsync();
            ChatUsersTemp.Clear();
            // A null activity list skips straight to the favorite-dealer step, so that chat can
            // still appear.
            if (res != null)
            {
                foreach (RoomActivity roomActivity in res)
                {
                    // Room names have the form room_<user>_<dealer>, as also built below. For
                    // example, "room_42_7" splits into ["room", "42", "7"], giving user id "42"
                    // and dealer id "7".
                    var roomString = roomActivity.Room.TheRoom.Split('_');
                    var customerManager = await _dealerService.GetCustomerManagerByIdAsync(roomString[2]);
                    var dealer = await _dealerService.GetDealerByIdAsync(roomString[2]);

                    // Spanish culture whose long date pattern formats LastConnection.
                    CultureInfo provider = new CultureInfo("es-ES", true);
                    ChatSwitchRoom chatRoom = new ChatSwitchRoom()
                    {
                        User = new ChatUser()
                        {
                            Id = roomString[1],
                            Name = App.User
                        },
                        CurrentRoom = new ChatRoom()
                        {
                            Room = roomActivity.Room.TheRoom
                        },
                        NextRoom = new ChatRoom()
                        {
                            Room = roomActivity.Room.TheRoom
                        }
                    };

                    bool isMyFavoriteDealer = dealer.Id == _customerService.Customer.FavoriteDealerId;

                    // Rooms whose dealer has no customer manager are left out of the list
                    // entirely.
                    if (customerManager != null)
                    {
                        // LastConnection converts the Unix timestamp to local time, writes the
                        // date in the Spanish long date pattern, then appends ", " and the time as
                        // HH:mm. The favorite flag comes from comparing the dealer id with the
                        // customer's FavoriteDealerId.
                        var chatUser = new ChatViewModel(new SocketService(_authenticationService, _prestigeConfiguration),
                            _chatService, _authenticationService, chatRoom, _prestigeConfiguration, isMyFavoriteDealer)
                        {
                            FirstName = customerManager.Name,
                            LastName = string.Empty,
                            DealerName = dealer.Name,
                            DealerId = dealer.Id,
                            DealerAddress = new AddressModel()
                            {
                                Address = dealer.Address.TheAddress,
                                City = dealer.Address.City,
                                Country = string.Empty,
                                Latitude = 0,
                                Longitude = 0,
                                Province = string.Empty,
                                ZipCode = string.Empty
                            },
                            ChatStatus = "Conectado",
                            ProfilePhotoUrl = ImageStore.ProfileMediaBaseUrl + customerManager.SrcPhoto,
                            ChatHistory = new List<MessageModel>(),
                            LastConnection = DateTimeUtils.FromUnixTime(roomActivity.Timestamp).ToLocalTime().ToString(provider.DateTimeFormat.LongDatePattern, provider) + ", "
                                + DateTimeUtils.FromUnixTime(roomActivity.Timestamp).ToLocalTime().ToString("HH:mm"),
                            PendingMessageCount = roomActivity.PendingMsgCount
                        };

                        // Called for every room; the tab's unread flag stays on once any room
                        // listed so far has pending messages.
                        CommonServiceLocator.ServiceLocator.Current.GetInstance<TabMenuViewModel>().HasUnreadMessages(roomActivity.PendingMsgCount > 0 || ChatUsersTemp.Any(x => x.PendingMessageCount > 0));

                        ChatUsersTemp.Add(chatUser);
                    }
                }
            }

            // Checks whether any loaded room already belongs to the customer's favorite dealer.
            var dealerFound = false;
            foreach (var chat in ChatUsersTemp)
            {
                if (chat.DealerId == _customerService.Customer.FavoriteDealerId)
                {
                    dealerFound = true;
                }
            }

            if (!dealerFound)
            {
                // The customer manager is fetched with the dealer id. If there is no manager, no
                // favorite chat is added.
                var favDealer = await _dealerService.GetDealerByIdAsync(_customerService.Customer.FavoriteDealerId);
                var custManager = await _dealerService.GetCustomerManagerByIdAsync(_customerService.Customer.FavoriteDealerId);

                if (custManager != null)
                {
                    // The room name is built in the same room_<customer>_<dealer> form that the
                    // split above expects.
                    var chatRoom = new ChatSwitchRoom()
                    {
                        User = new ChatUser()
                        {
                            Id = _customerService.Customer.Id,
                            Name = App.User
                        },
                        CurrentRoom = new ChatRoom()
                        {
                            Room = "room_" + _customerService.Customer.Id + "_" + _customerService.Customer.FavoriteDealerId
                        },
                        NextRoom = new ChatRoom()
                        {
                            Room = "room_" + _customerService.Customer.Id + "_" + _customerService.Customer.FavoriteDealerId
                        }
                    };
                    // Only building and adding this chat is guarded. A failure is logged, and the
                    // list is published without it.
                    try
                    {
                        var chatUser = new ChatViewModel(new SocketService(_authenticationService, _prestigeConfiguration),
                            _chatService, _authenticationService, chatRoom, _prestigeConfiguration, true)
                        {
                            FirstName = custManager.Name,
                            LastName = string.Empty,
                            DealerId = favDealer.Id,
                            DealerName = favDealer.Name,
                            DealerAddress = new AddressModel
                            {
                                Address = favDealer.Address.TheAddress,
                                City = favDealer.Address.City,
                                Country = string.Empty,
                                Latitude = 0,
                                Longitude = 0,
                                Province = string.Empty,
                                ZipCode = string.Empty
                            },
                            ChatStatus = "Conectado",
                            ProfilePhotoUrl = ImageStore.ProfileMediaBaseUrl + custManager.SrcPhoto,
                            ChatHistory = new List<MessageModel>(),
                            LastConnection = "-"
                        };

                        // This favorite-dealer chat is also added to the app-level _chatUsers
                        // list, besides the staging list.
                        App._chatUsers.Add(chatUser);
                        ChatUsersTemp.Add(chatUser);
                    }
                    catch (Exception ex)
                    {
                        Log.Error(GetType().Name, "Error initializing ChatViewModel() -> SocketService", ex, true);
                    }
                }
            }

            // Clear and each Add raise CollectionChanged on the bound list. A pending deep-link
            // handler reacts to those events.
            ChatUsers.Clear();
            ChatUsersTemp.ForEach(x => ChatUsers.Add(x));
            OnPropertyChanged("ChatUsersHasElements");
            EndLoad();
        }

        /// <summary>
        /// Pull-to-refresh simply reruns the whole Load.
        /// </summary>
        public ICommand RefreshChatUsersCommand => new Command(async () =>
        {
            await Load();
        });

        /// <summary>
        /// Pushes a ChatPage for every chat whose current room equals the given name. With no
        /// match, nothing happens.
        /// </summary>
        public async Task OpenPage(string room)
        {
            foreach (ChatViewModel chat in ChatUsers)
            {
                if (chat.ChatSwitchRoom.CurrentRoom.Room.Equals(room))
                {
                    await Application.Current.MainPage.Navigation.PushAsync(new ChatPage(chat, string.Empty));
                }
            }
        }

        /// <summary>
        /// Opens nothing right away. It records the room and subscribes, so the room is handled on
        /// the next ChatUsers change, such as the next Load. Each call adds another subscription.
        /// </summary>
        public void OpenPageDeepLink(string room)
        {
            _roomToOpen = room;
            ChatUsers.CollectionChanged += OnCollectionChangedDeepLink;

        }

        /// <summary>
        /// Both branches unsubscribe, so the link is handled once. The first branch opens the first
        /// listed chat whose current room matches.
        /// </summary>
        public void OnCollectionChangedDeepLink(object sender, NotifyCollectionChangedEventArgs args)
        {
            if (_roomToOpen != null && ChatUsers.Any(x => x.ChatSwitchRoom.CurrentRoom.Room.Equals(_roomToOpen)))
            {
                // Navigation is posted to the main thread because the collection event may arrive
                // from a background continuation of Load.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await Application.Current.MainPage.Navigation.PushAsync(new ChatPage(
                        ChatUsers.FirstOrDefault(x => x.ChatSwitchRoom.CurrentRoom.Room.Equals(_roomToOpen)), string.Empty));
                });
                ChatUsers.CollectionChanged -= OnCollectionChangedDeepLink;
            }
            else
            {
                // Otherwise builds a standalone room from the link and opens it without adding it
                // to ChatUsers. The handler detaches here too, so a later reload of the list does
                // not open the room or show the alert again.
                ChatUsers.CollectionChanged -= OnCollectionChangedDeepLink;
                Device.BeginInvokeOnMainThread(async () =>
                {
                    // The stored room name is split in the same room_<user>_<dealer> form to find
                    // the dealer id.
                    var roomString = _roomToOpen.Split('_');
                    var currentDealer = await _dealerService.GetDealerByIdAsync(roomString[2]);

                    var custManager = await _dealerService.GetCustomerManagerByIdAsync(roomString[2]);

                    // A dealer without a customer manager gets an alert instead of a chat.
                    if (custManager != null)
                    {
                        ChatSwitchRoom chatRoom = new ChatSwitchRoom()
                        {
                            User = new ChatUser()
                            {
                                Id = roomString[1],
                                Name = App.User
                            },
                            CurrentRoom = new ChatRoom()
                            {
                                Room = _roomToOpen
                            },
                            NextRoom = new ChatRoom()
                            {
                                Room = _roomToOpen
                            }
                        };
                        // This chat is always marked as the favorite dealer, whatever the
                        // customer's actual favorite is. It has no pending count or activity time.
                        var chatUser = new ChatViewModel(new SocketService(_authenticationService, _prestigeConfiguration),
                            _chatService, _authenticationService, chatRoom, _prestigeConfiguration, true)
                        {
                            FirstName = custManager.Name,
                            LastName = string.Empty,
                            DealerName = currentDealer.Name,
                            DealerId = currentDealer.Id,
                            DealerAddress = new AddressModel()
                            {
                                Address = currentDealer.Address.TheAddress,
                                City = currentDealer.Address.City,
                                Country = string.Empty,
                                Latitude = 0,
                                Longitude = 0,
                                Province = string.Empty,
                                ZipCode = string.Empty
                            },
                            ChatStatus = "Conectado",
                            ProfilePhotoUrl = ImageStore.ProfileMediaBaseUrl + custManager.SrcPhoto,
                            ChatHistory = new List<MessageModel>(),
                            LastConnection = "-"
                        };
                        await Application.Current.MainPage.Navigation.PushAsync(new ChatPage(
                            chatUser, string.Empty));
                    }
                    else
                    {
                        await Application.Current.MainPage.DisplayAlert("Concesionario", "Lo sentimos. En estos momentos no existe ningún asesor que te pueda atender", "Aceptar");
                    }
                });
            }
        }
    }
}
