/*
 * Tracks which chat tab icon to show and raises IconChanged with tab index 3 and the icon name
 * each time the unread-message state is reported.
 */
namespace ZalreRen.ViewModels
{
  public class TabMenuViewModel : BaseViewModel
  {
    public const int ChatTabIndex = 3;

    public event SourceIconChanged IconChanged;
    
    public string ChatIcon { get; set; }

    public void HasUnreadMessages(bool hasUnreadMessages)
    {
      if (hasUnreadMessages)
      {
        ChatIcon = "ic_navbar_chat_selected_pendings";
      }
      else
      {
        ChatIcon = "ic_navbar_chat_selected";
      }
      IconChanged?.Invoke(ChatTabIndex, ChatIcon);
    }

    public TabMenuViewModel()
    {
    }
  }
}
