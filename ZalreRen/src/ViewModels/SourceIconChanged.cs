/*
 * Declares a callback signature that receives a tab index and an icon name and returns nothing.
 */
namespace ZalreRen.ViewModels
{
    public delegate void SourceIconChanged(int tabIndex, string iconName);
}
