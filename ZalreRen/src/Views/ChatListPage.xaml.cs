using ZalreRen.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;
using ListView = Xamarin.Forms.ListView;

namespace ZalreRen.Views
{
    /// <summary>
    /// Chat tab: the rooms with the dealers' customer managers. Pulling the list reloads it and a
    /// tap opens the room's chat.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChatListPage : ContentPageBase
    {
        public ChatListPage() : base("")
        {
            InitializeComponent();
            On<iOS>().SetUseSafeArea(true);
            // A tab has nothing to go back to.
            NavigationHeader.HideIcon();
        }

        private async void OnChatTapped(object sender, ItemTappedEventArgs args)
        {
            ((ListView)sender).SelectedItem = null;
            await Navigation.PushAsync(new ChatPage((ChatViewModel)args.Item, string.Empty));
        }
    }
}
