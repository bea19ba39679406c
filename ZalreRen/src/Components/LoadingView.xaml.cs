/*
 * Loading view with no code beyond loading its XAML layout.
 */
using Xamarin.Forms;

namespace ZalreRen.Components
{
    public partial class LoadingView : ContentView
    {
        public LoadingView()
        {
            InitializeComponent();
        }
    }
}
