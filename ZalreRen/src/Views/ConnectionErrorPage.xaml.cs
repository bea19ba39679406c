using System;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace ZalreRen.Views
{
    /// <summary>
    /// Shown when there is no Internet connection. The page that pushes it decides what a retry
    /// does through OnRetry.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ConnectionErrorPage : ContentPageBase
    {
        /// <summary>
        /// Runs when the user taps retry; with none set the tap does nothing.
        /// </summary>
        public Action OnRetry { get; set; }

        public ConnectionErrorPage() : base("")
        {
            InitializeComponent();
            On<iOS>().SetUseSafeArea(true);
        }

        void OnRetryTapped(object sender, EventArgs args)
        {
            OnRetry?.Invoke();
        }
    }
}
