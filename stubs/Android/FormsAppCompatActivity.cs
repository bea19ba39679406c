// Stand-in for Xamarin.Forms.Platform.Android.FormsAppCompatActivity: the activity that shows a Forms application and passes its life cycle on.

namespace Xamarin.Forms.Platform.Android
{
    /// <summary>
    /// Shows the application's pages on the phone's screen once loaded; started, it starts the
    /// application, paused it sends it to sleep, and resumed after a pause it wakes it up.
    /// </summary>
    public class FormsAppCompatActivity : global::Android.App.Activity
    {
        private Application _application;
        private bool _started;
        private bool _paused;

        protected void LoadApplication(Application application)
        {
            _application = application ?? throw new System.ArgumentNullException(nameof(application));
            Forms.RegisterDependencies(application.GetType().Assembly);
            PageScreen.Of(application).Show();
        }

        protected override void OnStart()
        {
            base.OnStart();
            if (_application != null && !_started)
            {
                _started = true;
                _application.SendStart();
            }
        }

        protected override void OnResume()
        {
            base.OnResume();
            if (_application != null && _paused)
            {
                _paused = false;
                _application.SendResume();
            }
        }

        protected override void OnPause()
        {
            base.OnPause();
            if (_application != null)
            {
                _paused = true;
                _application.SendSleep();
            }
        }
    }
}
