// Part of the Android stand-in: the runtime permissions of the stand-in phone, kept in Phone.Permissions and asked on its screen.
using System;
using System.Collections.Generic;
using System.Linq;
using DeviceStandIn;

namespace Android.Content.PM
{
    /// <summary>
    /// Android grants a permission group at once: the calendar permissions are kept together under
    /// "Calendar", the name the permissions plugin gives the same group. A group never answered is
    /// asked on the screen (kind "permission", options "Permitir"/"Denegar"); a dismissed question
    /// leaves it unanswered.
    /// </summary>
    internal static class PermissionsOfPhone
    {
        private const string Allow = "Permitir";
        private const string Deny = "Denegar";

        private static readonly HashSet<string> Asking = new HashSet<string>();

        public static Permission Check(string permission)
        {
            lock (Phone.Permissions)
                return Phone.Permissions.TryGetValue(GroupOf(permission), out var granted) && granted ? Permission.Granted : Permission.Denied;
        }

        /// <summary>Asks for the groups not answered yet and returns at once, as Android does.</summary>
        public static void Request(IEnumerable<string> permissions)
        {
            foreach (var group in permissions.Select(GroupOf).Distinct())
            {
                lock (Phone.Permissions)
                {
                    if (Phone.Permissions.ContainsKey(group) || !Asking.Add(group))
                        continue;
                }
                Phone.Screen.Ask("permission", TitleOf(group), "¿Permitir que la aplicación " + UseOf(group) + "?", Allow, Deny)
                    .ContinueWith(answer =>
                    {
                        lock (Phone.Permissions)
                        {
                            Asking.Remove(group);
                            if (answer.Result != null)
                                Phone.Permissions[group] = string.Equals(answer.Result.Trim(), Allow, StringComparison.OrdinalIgnoreCase);
                        }
                    }, System.Threading.Tasks.TaskContinuationOptions.ExecuteSynchronously);
            }
        }

        private static string GroupOf(string permission)
        {
            return permission == Manifest.Permission.ReadCalendar || permission == Manifest.Permission.WriteCalendar ? "Calendar" : permission;
        }

        private static string TitleOf(string group) => group == "Calendar" ? "Calendario" : group;

        private static string UseOf(string group) => group == "Calendar" ? "acceda al calendario" : "use " + group;
    }
}
