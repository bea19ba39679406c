// Stand-in for Xamarin.Essentials NetworkAccess (the served 1.8.1 netstandard build throws here for Connectivity).
namespace Xamarin.Essentials
{
    public enum NetworkAccess
    {
        None,
        Internet
    }
}
