using System;
using System.IO;
using Screen = DeviceScreen.Screen;
using DeviceStandIn;

namespace ZalreRen.Tests
{
    /// <summary>
    /// Starts the app on the device screen as Android does, on a phone with a new data folder
    /// or on the one in use (a restart).
    /// </summary>
    public static class Phones
    {
        /// <summary>A phone as new: empty storage, GPS on, network on.</summary>
        public static void New()
        {
            Phone.DataFolder = Path.Combine(Path.GetTempPath(), "zalreren-phone-" + Guid.NewGuid().ToString("N"));
            Phone.Permissions.Clear();
            Phone.NetworkOn = true;
        }

        /// <summary>Launches the app, from a tapped notification when its key=value data is given.</summary>
        public static Screen Start(params string[] notification)
        {
            // The apps of earlier tests are not killed as a phone kills a process: let their
            // pending work (delayed popups, answers on their way) finish before this one starts.
            Phone.MainThread.WaitIdle(TimeSpan.FromSeconds(2.5));
            var screen = new Screen();
            screen.Start(notification);
            return screen;
        }

        /// <summary>Renders until the screen shows the text (the app may still be waiting on the backend).</summary>
        public static string WaitFor(this Screen screen, string text, int seconds = 20)
        {
            var until = DateTime.UtcNow.AddSeconds(seconds);
            var shown = screen.Render();
            while (!shown.Contains(text) && DateTime.UtcNow < until)
            {
                System.Threading.Thread.Sleep(200);
                shown = screen.Render();
            }
            return shown;
        }

        public static Screen StartNew()
        {
            New();
            return Start();
        }
    }
}
