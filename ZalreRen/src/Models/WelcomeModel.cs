/*
 * Plain data for a welcome view: title, subtitle, image and background color.
 */
namespace ZalreRen.Models
{
	public class WelcomeModel
	{
		public string Title { get; set; }
		public string Subtitle { get; set; }
		public string Image { get; set; }
		public Xamarin.Forms.Color BackgroundColor { get; set; }
	}
}
