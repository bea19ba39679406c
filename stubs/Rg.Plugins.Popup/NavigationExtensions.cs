// Stand-in for the Rg.Plugins.Popup.Extensions namespace, which the app imports but calls nothing from.
namespace Rg.Plugins.Popup.Extensions
{
    /// <summary>
    /// Holds the namespace; none of its members is called.
    /// </summary>
    public static class NavigationExtensions
    {
    }
}
