/*
 * Picks the chat cell for each message in a list. Messages whose UserId equals App.UserId get the
 * outgoing cells and all others get the incoming ones. On each side, the image cell is used when
 * Type equals ChatViewModel.ImageMessageType. The four templates are built once in the constructor
 * and reused for every item.
 */
using System;
using ZalreRen.Models;
using ZalreRen.Views.Cells;
using Xamarin.Forms;
namespace ZalreRen.Helpers
{
    public class ChatTemplateSelector : DataTemplateSelector
    {
        DataTemplate incomingDataTemplate;
        DataTemplate outgoingDataTemplate;
        DataTemplate incomingImageDataTemplate;
        DataTemplate outgoingImageDataTemplate;

        public ChatTemplateSelector()
        {
            incomingDataTemplate = new DataTemplate(typeof(IncomingViewCell));
            outgoingDataTemplate = new DataTemplate(typeof(OutgoingViewCell));
            incomingImageDataTemplate = new DataTemplate(typeof(IncomingImageViewCell));
            outgoingImageDataTemplate = new DataTemplate(typeof(OutgoingImageViewCell));
        }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            var messageVm = item as MessageModel;

            // Items that are not a MessageModel, null included, get no template.
            if (messageVm == null)
                return null;

			if (messageVm.UserId == App.UserId )
            {
                if (messageVm.Type == ViewModels.ChatViewModel.ImageMessageType)
				{
					return outgoingImageDataTemplate;
				}
				else
				{
					return outgoingDataTemplate;
				}
                
                
            }
            else {
                if (messageVm.Type == ViewModels.ChatViewModel.ImageMessageType)
				{
					return incomingImageDataTemplate;
				}
				else
				{
					return incomingDataTemplate;
				}
            }
        }
    }
}
