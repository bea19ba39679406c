using System;
using Android.App;
using Android.Runtime;
using Plugin.FirebasePushNotification;

namespace ZalreRen.Droid
{
    /// <summary>
    /// The application Android creates before any activity: it starts the push notifications.
    /// </summary>
    public class MainApplication : Application
    {
        public MainApplication(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer)
        {
        }

        public override void OnCreate()
        {
            base.OnCreate();
            FirebasePushNotificationManager.Initialize(this, false);
        }
    }
}
