using System;
using ZalreRen.Library.Logging;
using ZalreRen.Resources;
using ZalreRen.ViewModels;
using ZalreRen.Views.Polls;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;
using Application = Xamarin.Forms.Application;
using NavigationPage = Xamarin.Forms.NavigationPage;

namespace ZalreRen.Views
{
    /// <summary>
    /// Profile tab: the customer's name and the menu to the profile edit page, the preference
    /// polls, notifications, legal notice, about and closing the session.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProfilePage : ContentPageBase
    {
        public ProfilePage() : base("")
        {
            InitializeComponent();
            On<iOS>().SetUseSafeArea(true);
            // A tab has nothing to go back to.
            NavigationHeader.HideIcon();
        }

        /// <summary>
        /// Shows the signed-in customer again on every appearance, so edits that were not saved
        /// are dropped.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            try
            {
                var viewModel = (CustomerViewModel)BindingContext;
                await viewModel.Load();
                // The stored photo as the edit page shows it, else the bundled default.
                ProfilePhoto.Source = viewModel.CurrentCustomer.PhotoSrc != null
                    ? viewModel.PrestigeConfiguration.PrestigeBaseUrl + viewModel.PrestigeConfiguration.MediaAppImageEndpoint + viewModel.CurrentCustomer.PhotoSrc
                    : "default_profile";
            }
            catch (Exception ex)
            {
                Log.Error(GetType().Name, "Error loading the customer.", ex, false);
            }
        }

        private async void OnCustomizeProfileTapped(object sender, EventArgs args)
        {
            await Navigation.PushAsync(new CustomerEditPage());
        }

        /// <summary>
        /// Starts the questionnaire at its first poll; the last poll saves all of them.
        /// </summary>
        private async void OnPrefAndLikesTapped(object sender, EventArgs args)
        {
            await Navigation.PushAsync(new WaitingPollPage(false));
        }

        private async void OnNotificationsTapped(object sender, EventArgs args)
        {
            await Navigation.PushAsync(new NotificationsPage());
        }

        /// <summary>
        /// State 2 only shows the text and goes back on accept.
        /// </summary>
        private async void OnLegalAdviceTapped(object sender, EventArgs args)
        {
            await Navigation.PushAsync(new LegalWarningPage(2));
        }

        private async void OnAboutTapped(object sender, EventArgs args)
        {
            await Navigation.PushAsync(new AboutPage());
        }

        /// <summary>
        /// State 1 replays the welcome slides and goes back on skip.
        /// </summary>
        private async void OnWelcomeTapped(object sender, EventArgs args)
        {
            await Navigation.PushAsync(new WelcomePage(1));
        }

        /// <summary>
        /// After the confirmation, forgets the stored credentials and preferences as the other
        /// logouts do, keeping only the onboarding-seen flag, and opens the login page.
        /// </summary>
        private async void OnExitSessionTapped(object sender, EventArgs args)
        {
            if (!await DisplayAlert(Literals.ExitSession, Literals.ExitSessionConfirmationQuestion, Literals.Yes, Literals.No))
            {
                return;
            }

            SecureStorage.RemoveAll();
            Preferences.Clear();
            Preferences.Set("OnBoardSeen", true);

            Application.Current.MainPage = new NavigationPage(new LoginPage());
        }
    }
}
