// The device screen stand-in (the host's part: no Android device exists here): the console loop.
using System;
using System.IO;
using System.Text;

namespace DeviceScreen
{
    /// <summary>
    /// Starts the app (from a tapped notification when its key=value data is given as arguments),
    /// prints the screen, then reads one command a line and prints the screen after it, until
    /// "quit" or the end of the input. What the app itself writes to the console
    /// is the phone's log: it goes to standard error, off the screen.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            var shown = new StreamWriter(Console.OpenStandardOutput(), new UTF8Encoding(false)) { AutoFlush = true };
            Console.SetOut(Console.Error);
            var screen = new Screen();
            screen.Start(args);
            shown.WriteLine(screen.Render());
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                var output = screen.Execute(line);
                if (screen.Quit)
                    break;
                shown.WriteLine(output);
            }
        }
    }
}
