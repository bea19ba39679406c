/*
 * Code-behind that only loads this content view's XAML layout.
 */
using Xamarin.Forms;

namespace ZalreRen.Components
{
    public partial class NoConnectivityView : ContentView
    {
        public NoConnectivityView()
        {
            InitializeComponent();
        }
    }
}
