// Stand-in for Xamarin.Essentials BrowserLaunchMode (the served 1.8.1 netstandard build throws here for Browser).
namespace Xamarin.Essentials
{
    public enum BrowserLaunchMode
    {
        External
    }
}
