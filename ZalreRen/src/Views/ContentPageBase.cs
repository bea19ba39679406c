using CommonServiceLocator;
using Xamarin.Forms;
using ZalreRen.Library.Contracts;

namespace ZalreRen.Views
{
    /// <summary>
    /// Base of the app's pages: every registered IAnalytics is told when the page is shown and
    /// when it is hidden, under the view name the page passes in.
    /// </summary>
    public class ContentPageBase : ContentPage
    {
        private readonly string _viewName;

        public ContentPageBase(string viewName)
        {
            _viewName = viewName;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            foreach (var analytics in ServiceLocator.Current.GetAllInstances<IAnalytics>())
            {
                analytics.LogViewDisplayed(_viewName);
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            foreach (var analytics in ServiceLocator.Current.GetAllInstances<IAnalytics>())
            {
                analytics.LogViewHidden(_viewName);
            }
        }
    }
}
