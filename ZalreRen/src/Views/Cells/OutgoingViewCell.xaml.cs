/*
 * ViewCell whose layout is declared in XAML compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZalreRen.Views.Cells
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OutgoingViewCell : ViewCell
    {
        public OutgoingViewCell ()
		{
			// Builds the XAML-declared views; without this the cell is empty.
			InitializeComponent ();
		}
	}
}
