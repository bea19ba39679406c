// Stand-in for Xamarin.Forms.Forms of the Forms Android platform: Init puts the stand-in phone's platform under Xamarin.Forms.
using System;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Android.Content;
using Android.OS;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;

namespace Xamarin.Forms
{
    public static class Forms
    {
        private static readonly MethodInfo RegisterDependency = typeof(DependencyService).GetMethods()
            .Single(m => m.Name == nameof(DependencyService.Register) && m.GetGenericArguments().Length == 1);

        /// <summary>The activity Forms was started with.</summary>
        [Obsolete("Use a local context.")]
        public static Context Context { get; private set; }

        /// <summary>
        /// Starts Forms on the phone: the platform services (UI thread, timers, storage, sizes),
        /// the device's screen, the system resources, the app properties' storage, the alerts and
        /// action sheets of pages, and the [assembly: Dependency] services of the activity's and
        /// the caller's assemblies.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Init(Context activity, Bundle bundle)
        {
#pragma warning disable CS0618 // the head reads it; it is only set here
            Context = activity;
#pragma warning restore CS0618
            Device.PlatformServices = new PhonePlatformServices();
            Device.Info = new PhoneDeviceInfo();
            Device.SetIdiom(TargetIdiom.Phone);
            DependencyService.Register<ISystemResourcesProvider, PhoneSystemResources>();
            DependencyService.Register<IDeserializer, PhoneProperties>();
            PageScreen.ListenForDialogs();
            RegisterDependencies(activity.GetType().Assembly);
            RegisterDependencies(Assembly.GetCallingAssembly());
        }

        /// <summary>Registers the services an assembly names with [assembly: Dependency(typeof(...))].</summary>
        internal static void RegisterDependencies(Assembly assembly)
        {
            foreach (var attribute in assembly.GetCustomAttributesData().Where(a => a.AttributeType == typeof(DependencyAttribute)))
            {
                if (attribute.ConstructorArguments.Count == 1 && attribute.ConstructorArguments[0].Value is Type implementor)
                    RegisterDependency.MakeGenericMethod(implementor).Invoke(null, null);
            }
        }
    }
}
