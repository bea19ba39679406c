/*
 * Contract for a platform service that dismisses the on-screen keyboard.
 */
namespace ZalreRen.DependencyServices
{
    public interface IKeyboardHelper
    {
        void HideKeyboard();
    }
}
