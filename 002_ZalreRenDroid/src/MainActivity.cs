using Android.App;
using Android.OS;
using Xamarin.Forms.Platform.Android;

namespace ZalreRen.Droid
{
    /// <summary>
    /// The activity Android starts: it initialises Forms and loads the shared app.
    /// </summary>
    public class MainActivity : FormsAppCompatActivity
    {
        /// <summary>
        /// The running activity, for the services that ask the user for permissions.
        /// </summary>
        public static Activity CurrentActivity { get; private set; }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            CurrentActivity = this;
            global::Xamarin.Forms.Forms.Init(this, savedInstanceState);
            LoadApplication(new App());
        }
    }
}
