using System;
using System.ComponentModel;
using CommonServiceLocator;
using ZalreRen.Library.Logging;
using ZalreRen.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZalreRen.Views
{
    /// <summary>
    /// Main tabs: home, vehicles, dealer, chat and profile. It follows the chat tab's icon from
    /// TabMenuViewModel and, when opened from a chat notification, opens that room.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TabMenuPage : TabbedPage
    {
        private string _room;
        private bool _appeared;

        public TabMenuPage()
        {
            InitializeComponent();
            ((TabMenuViewModel)BindingContext).IconChanged += OnIconChanged;
        }

        /// <summary>
        /// Opens on the given tab and, once shown, pushes the chat of the given room.
        /// </summary>
        public TabMenuPage(int tab, string room) : this()
        {
            CurrentPage = Children[tab];
            _room = room;
        }

        /// <summary>
        /// The vehicles are loaded here because their load needs the vehicle tab to exist; the
        /// home data and the chat rooms are loaded by AutofacBootstrap.InitializeServicesData.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();

            if (_appeared)
            {
                return;
            }

            _appeared = true;
            if (!string.IsNullOrEmpty(_room))
            {
                OpenRoom();
            }

            try
            {
                await ServiceLocator.Current.GetInstance<VehicleViewModel>().LoadCustomerVehicles();
            }
            catch (Exception ex)
            {
                Log.Error(GetType().Name, "Error loading the customer vehicles.", ex, false);
            }
        }

        private void OnIconChanged(int tabIndex, string iconName)
        {
            Device.BeginInvokeOnMainThread(() => Children[tabIndex].IconImageSource = iconName);
        }

        /// <summary>
        /// Opens the room the same way the appointment summary does, once the chat rooms that are
        /// loading have been listed, so the room is found in the list when it is there.
        /// </summary>
        private void OpenRoom()
        {
            var chatRoomViewModel = ServiceLocator.Current.GetInstance<ChatRoomViewModel>();
            if (chatRoomViewModel.IsLoading)
            {
                chatRoomViewModel.PropertyChanged += OnChatRoomsLoaded;
                return;
            }

            chatRoomViewModel.OpenPageDeepLink(_room);
            chatRoomViewModel.OnCollectionChangedDeepLink(this, null);
            _room = null;
        }

        /// <summary>
        /// The loaded change can be raised again while it is being raised (the list's refresh
        /// binding sets IsLoading back), so the room is opened only while it is still pending.
        /// </summary>
        private void OnChatRoomsLoaded(object sender, PropertyChangedEventArgs args)
        {
            var chatRoomViewModel = (ChatRoomViewModel)sender;
            if (args.PropertyName == nameof(ChatRoomViewModel.IsLoading) && !chatRoomViewModel.IsLoading && _room != null)
            {
                chatRoomViewModel.PropertyChanged -= OnChatRoomsLoaded;
                OpenRoom();
            }
        }
    }
}
