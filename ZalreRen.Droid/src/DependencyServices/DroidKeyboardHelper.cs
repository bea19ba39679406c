/*
 * Hides the on-screen keyboard for the current Xamarin.Forms activity and clears focus from its
 * window; it is registered with the dependency service.
 */
using ZalreRen.DependencyServices;
using Android.Content;
using Android.Views.InputMethods;
using Xamarin.Forms;
using Android.App;

[assembly: Dependency(typeof(ZalreRen.Droid.DependencyServices.DroidKeyboardHelper))]
namespace ZalreRen.Droid.DependencyServices
{
    public class DroidKeyboardHelper : IKeyboardHelper
    {
        public void HideKeyboard()
        {
            var context = global::Xamarin.Forms.Forms.Context;
            var inputMethodManager = context.GetSystemService(Context.InputMethodService) as InputMethodManager;

            // The window token and decor view belong to an Activity, so nothing is done for any
            // other kind of context.
            if (inputMethodManager != null && context is Activity)
            {
                var activity = context as Activity;
                // With no focused view the token is null, and HideSoftInputFromWindow is still
                // called with it.
                var token = activity.CurrentFocus?.WindowToken;
                inputMethodManager.HideSoftInputFromWindow(token, HideSoftInputFlags.None);

                activity.Window.DecorView.ClearFocus();
            }
        }
    }
}
