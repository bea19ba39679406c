using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using ScrollView = Xamarin.Forms.ScrollView;
using ZalreRen.ViewModels;

namespace ZalreRen.Views
{
    public partial class LegalWarningPage : ContentPageBase
    {
        public LegalWarningPage(int legalWarningState) : base(string.Empty)
        {
            InitializeComponent();

            On<iOS>().SetUseSafeArea(true);

            ((LegalWarningViewModel)BindingContext).LegalWarningState = legalWarningState;

            // Hidden until OnScroll reveals them.
            StackOfButtons.IsVisible = false;
        }

        void OnScroll(object sender, ScrolledEventArgs e)
        {
            MyScrollView = sender as ScrollView;

            // Buttons appear once the scroll offset reaches the viewport height, i.e. after
            // scrolling one screen, or at the end of a shorter text; they are never hidden again.
            if (MyScrollView.Height <= e.ScrollY || MyScrollView.ContentSize.Height - MyScrollView.Height <= e.ScrollY)
            {
                StackOfButtons.IsVisible = true;
            }
        }
    }
}
