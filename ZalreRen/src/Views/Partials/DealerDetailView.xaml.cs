/*
 * Code-behind for a content view whose XAML layout is compiled at build time.
 */
using Xamarin.Forms.Xaml;
using Xamarin.Forms;
using ZalreRen.Resources;

namespace ZalreRen.Views.Partials
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DealerDetailView : ContentView
    {
        public DealerDetailView()
        {
            // Builds the child elements declared in the view's XAML markup.
            InitializeComponent();
        }
    }
}
