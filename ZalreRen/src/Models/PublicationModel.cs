/*
 * Data holder for a dealer publication with title, subtitle, text, photo and date; its plain
 * auto-properties announce no later changes to the view.
 */
using System;
using ZalreRen.ViewModels;
using ZalreRen.Resources;

namespace ZalreRen.Models
{
    public class PublicationModel : BaseViewModel
    {
		public string IconSrc { get; set; }
		public string DealerId { get; set; }
		public DateTime PublicationDate { get; set; }
		public string Subtitle { get; set; }
		public string Text { get; set; }
		public string Title { get; set; }
		public string Type { get; set; }
		public string PhotoSrc { get; set; }
		public string PhoneDealer { get; set; }

	}
}
