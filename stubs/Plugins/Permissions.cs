// Stand-in for Plugin.Permissions (CrossPermissions): answers from the phone stand-in, asking on its screen.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using DeviceStandIn;
using Plugin.Permissions.Abstractions;

namespace Plugin.Permissions
{
    /// <summary>
    /// Entry point of the permissions plugin.
    /// </summary>
    public static class CrossPermissions
    {
        /// <summary>The permissions of the phone.</summary>
        public static IPermissions Current => PermissionsImplementation.Current;
    }

    /// <summary>
    /// The phone's permission answers, kept in <see cref="Phone.Permissions"/> by permission name.
    /// A permission never answered is asked on the screen (kind "permission", options
    /// "Permitir"/"Denegar") and the answer kept, as the phone remembers it.
    /// </summary>
    public class PermissionsImplementation : IPermissions
    {
        internal const string Allow = "Permitir";
        internal const string Deny = "Denegar";

        private readonly Dictionary<Permission, Task<PermissionStatus>> _asking = new Dictionary<Permission, Task<PermissionStatus>>();

        internal PermissionsImplementation()
        {
        }

        /// <summary>The permissions of the phone, as the head hands them the answers.</summary>
        public static PermissionsImplementation Current { get; } = new PermissionsImplementation();

        /// <summary>Nothing to take: each answer is kept as the user gives it on the screen.</summary>
        public void OnRequestPermissionsResult(int requestCode, string[] permissions, Android.Content.PM.Permission[] grantResults)
        {
        }

        public Task<PermissionStatus> CheckPermissionStatusAsync(Permission permission)
        {
            return Task.FromResult(StatusOf(permission));
        }

        public Task<bool> ShouldShowRequestPermissionRationaleAsync(Permission permission)
        {
            // The phone suggests explaining a permission the user has already refused.
            return Task.FromResult(StatusOf(permission) == PermissionStatus.Denied);
        }

        public async Task<Dictionary<Permission, PermissionStatus>> RequestPermissionsAsync(params Permission[] permissions)
        {
            var results = new Dictionary<Permission, PermissionStatus>();
            foreach (var permission in permissions)
            {
                var status = StatusOf(permission);
                results[permission] = status == PermissionStatus.Unknown ? await AskAsync(permission, false) : status;
            }
            return results;
        }

        public bool OpenAppSettings()
        {
            // The settings page lets the user change each permission refused before.
            var refused = new List<Permission>();
            foreach (Permission permission in Enum.GetValues(typeof(Permission)))
            {
                if (StatusOf(permission) == PermissionStatus.Denied)
                    refused.Add(permission);
            }
            AskAllAsync(refused);
            return true;
        }

        private async void AskAllAsync(List<Permission> permissions)
        {
            foreach (var permission in permissions)
                await AskAsync(permission, true);
        }

        private static PermissionStatus StatusOf(Permission permission)
        {
            lock (Phone.Permissions)
            {
                if (!Phone.Permissions.TryGetValue(permission.ToString(), out var granted))
                    return PermissionStatus.Unknown;
                return granted ? PermissionStatus.Granted : PermissionStatus.Denied;
            }
        }

        /// <summary>One question per permission at a time; callers asking meanwhile share its answer.</summary>
        private Task<PermissionStatus> AskAsync(Permission permission, bool fromSettings)
        {
            lock (_asking)
            {
                if (!_asking.TryGetValue(permission, out var asking))
                {
                    asking = AskScreenAsync(permission, fromSettings);
                    _asking[permission] = asking;
                }
                return asking;
            }
        }

        private async Task<PermissionStatus> AskScreenAsync(Permission permission, bool fromSettings)
        {
            try
            {
                var title = fromSettings ? "Ajustes - " + NameOf(permission) : NameOf(permission);
                var answer = await Phone.Screen.Ask("permission", title, "¿Permitir que la aplicación " + UseOf(permission) + "?", Allow, Deny);
                // A dismissed question refuses this request only and leaves the permission unanswered.
                if (answer == null)
                    return fromSettings ? StatusOf(permission) : PermissionStatus.Denied;
                var granted = string.Equals(answer.Trim(), Allow, StringComparison.OrdinalIgnoreCase);
                lock (Phone.Permissions)
                    Phone.Permissions[permission.ToString()] = granted;
                return StatusOf(permission);
            }
            finally
            {
                lock (_asking)
                    _asking.Remove(permission);
            }
        }

        private static string NameOf(Permission permission)
        {
            switch (permission)
            {
                case Permission.Camera: return "Cámara";
                case Permission.Storage: return "Almacenamiento";
                default: return "Ubicación";
            }
        }

        private static string UseOf(Permission permission)
        {
            switch (permission)
            {
                case Permission.Camera: return "haga fotos";
                case Permission.Storage: return "acceda a las fotos y archivos del teléfono";
                default: return "acceda a la ubicación del teléfono mientras se usa";
            }
        }
    }
}

namespace Plugin.Permissions.Abstractions
{
    /// <summary>
    /// Permission checks and requests.
    /// </summary>
    public interface IPermissions
    {
        /// <summary>The current status of the permission, without asking.</summary>
        Task<PermissionStatus> CheckPermissionStatusAsync(Permission permission);

        /// <summary>Whether the app should explain why it needs the permission before asking.</summary>
        Task<bool> ShouldShowRequestPermissionRationaleAsync(Permission permission);

        /// <summary>Asks the user for the permissions not answered yet; the status of each.</summary>
        Task<Dictionary<Permission, PermissionStatus>> RequestPermissionsAsync(params Permission[] permissions);

        /// <summary>Opens the app's settings page on the phone.</summary>
        bool OpenAppSettings();
    }

    /// <summary>
    /// A permission of the phone.
    /// </summary>
    public enum Permission
    {
        Camera,
        LocationWhenInUse,
        Storage
    }

    /// <summary>
    /// Status of a permission.
    /// </summary>
    public enum PermissionStatus
    {
        Denied,
        Granted,
        Unknown
    }
}
