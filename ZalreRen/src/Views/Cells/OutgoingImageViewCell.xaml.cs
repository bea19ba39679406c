/*
 * Code-behind for a Xamarin.Forms ViewCell whose content is defined in XAML.
 */
using Xamarin.Forms;

namespace ZalreRen.Views.Cells
{
	public partial class OutgoingImageViewCell : ViewCell
	{
		public OutgoingImageViewCell()
		{
			// Loads the paired XAML markup to build this cell's views.
			InitializeComponent();
		}
	}
}
