/*
 * A list cell whose layout is defined in its XAML, which is compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZalreRen.Views.Cells
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class IncomingImageViewCell : ViewCell
    {
        public IncomingImageViewCell()
        {
            // Builds the controls declared in the XAML; without it the cell has no content.
            this.InitializeComponent();
        }
    }
}
