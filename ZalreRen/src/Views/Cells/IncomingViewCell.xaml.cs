/*
 * List cell whose layout is loaded from XAML by InitializeComponent.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZalreRen.Views.Cells
{	
	public partial class IncomingViewCell : ViewCell
	{
		public IncomingViewCell ()
		{
			InitializeComponent ();
		}
	}
}
