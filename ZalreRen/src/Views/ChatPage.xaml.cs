using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using ZalreRen.Models;
using ZalreRen.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace ZalreRen.Views
{
    /// <summary>
    /// Chat with a dealer's customer manager. The room is connected while the page is shown.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChatPage : ContentPageBase
    {
        private readonly ChatViewModel _chatViewModel;

        /// <summary>
        /// ChatHistory in reverse, newest first, for the list that is turned upside down.
        /// </summary>
        private readonly ObservableCollection<MessageModel> _messages = new ObservableCollection<MessageModel>();
        private INotifyCollectionChanged _shownHistory;

        /// <summary>
        /// A non-empty initialText is put in the box to send, e.g. a question about a promotion.
        /// </summary>
        public ChatPage(ChatViewModel chat, string initialText = "") : base("")
        {
            InitializeComponent();
            On<iOS>().SetUseSafeArea(true);

            _chatViewModel = chat;
            BindingContext = chat;
            MessagesList.ItemsSource = _messages;

            if (!string.IsNullOrEmpty(initialText))
            {
                chat.TextToSend = initialText;
            }
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            _chatViewModel.PropertyChanged += OnChatPropertyChanged;
            ShowHistory();
            await _chatViewModel.Connect();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            _chatViewModel.PropertyChanged -= OnChatPropertyChanged;
            if (_shownHistory != null)
            {
                _shownHistory.CollectionChanged -= OnHistoryChanged;
                _shownHistory = null;
            }
            _chatViewModel.Disconnect();
        }

        /// <summary>
        /// A new history list replaces everything shown.
        /// </summary>
        private void OnChatPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            if (args.PropertyName == nameof(ChatViewModel.ChatHistory))
            {
                ShowHistory();
            }
        }

        private void ShowHistory()
        {
            if (_shownHistory != null)
            {
                _shownHistory.CollectionChanged -= OnHistoryChanged;
            }

            _messages.Clear();
            foreach (var message in _chatViewModel.ChatHistory.Reverse())
            {
                _messages.Add(message);
            }

            _shownHistory = _chatViewModel.ChatHistory as INotifyCollectionChanged;
            if (_shownHistory != null)
            {
                _shownHistory.CollectionChanged += OnHistoryChanged;
            }
        }

        /// <summary>
        /// Messages added at the end of the history go first in the list; any other change shows
        /// the history again.
        /// </summary>
        private void OnHistoryChanged(object sender, NotifyCollectionChangedEventArgs args)
        {
            if (args.Action == NotifyCollectionChangedAction.Add && args.NewStartingIndex == _messages.Count)
            {
                foreach (MessageModel message in args.NewItems)
                {
                    _messages.Insert(0, message);
                }
            }
            else
            {
                ShowHistory();
            }
        }

        /// <summary>
        /// A picture message opens its picture full screen.
        /// </summary>
        private async void OnMessageTapped(object sender, ItemTappedEventArgs args)
        {
            var message = args.Item as MessageModel;
            if (message != null && message.Type == ChatViewModel.ImageMessageType && !string.IsNullOrEmpty(message.MediaPath))
            {
                await Navigation.PushAsync(new FullImagePage(message.MediaPath));
            }
        }

        private async void OnBackTapped(object sender, EventArgs args)
        {
            await Navigation.PopAsync();
        }
    }
}
