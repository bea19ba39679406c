using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using CommonServiceLocator;
using Xunit;
using ZalreRen.DI;
using ZalreRen.Library.Contracts;

namespace ZalreRen.Tests
{
    /// <summary>
    /// Starts the backend stand-in (stubs/backend) on its default port for the tests that talk to
    /// it, with its outbox in a file of the test run, and builds the app's container once.
    /// </summary>
    public class Backend : IDisposable
    {
        public const int Port = 5080;
        private readonly Process _server;

        public Backend()
        {
            // The GUID in the file name gives each fixture instance an outbox of its own in the
            // temp folder.
            Outbox = Path.Combine(Path.GetTempPath(), "zalreren-outbox-" + Guid.NewGuid().ToString("N") + ".log");
            var start = new ProcessStartInfo("node", Path.Combine(RepositoryRoot, "stubs", "backend", "server.js"))
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            start.Environment["PORT"] = Port.ToString();
            start.Environment["OUTBOX"] = Outbox;
            _server = Process.Start(start);
            // Both streams are read asynchronously and the lines are dropped, so the child never
            // stalls on a full output pipe.
            _server.OutputDataReceived += (s, e) => { };
            _server.ErrorDataReceived += (s, e) => { };
            _server.BeginOutputReadLine();
            _server.BeginErrorReadLine();
            WaitForPort();
            // Any listener on the port satisfies WaitForPort. A server that already quit, for
            // example because the port was taken, is caught by this exit check.
            if (_server.HasExited)
                throw new InvalidOperationException("The backend stand-in could not start: is port " + Port + " in use?");

            // The container is built only after the server is reachable, once for the whole
            // collection.
            AutofacBootstrap.Initialize();
        }

        public string Outbox { get; }

        public static string RepositoryRoot
        {
            get
            {
                var dir = new DirectoryInfo(AppContext.BaseDirectory);
                // Walks up from the test output folder to the one holding the solution file. If no
                // such folder exists, dir becomes null past the root and the loop throws.
                while (!File.Exists(Path.Combine(dir.FullName, "ZalreRen.sln")))
                    dir = dir.Parent;
                return dir.FullName;
            }
        }

        public static T Get<T>() => ServiceLocator.Current.GetInstance<T>();

        /// <summary>Registers an account through the app's service and opens its activation link.</summary>
        public async Task<string> NewActiveAccount(string password = "secreta1")
        {
            var email = "cliente" + Guid.NewGuid().ToString("N").Substring(0, 8) + "@example.com";
            var authentication = Get<IAuthenticationService>();
            await authentication.Authenticate();
            await authentication.RegisterQuickSignIn(email, password, new ZalreRen.Library.Dtos.Device());
            using (var http = new HttpClient())
                (await http.GetAsync(LinkFor(email))).EnsureSuccessStatusCode();
            return email;
        }

        /// <summary>The link of the newest mail sent to the address.</summary>
        public string LinkFor(string email)
        {
            // Mails in the outbox are separated by "=== ". Last picks the newest one addressed to
            // the email and throws InvalidOperationException when there is none.
            var mail = File.ReadAllText(Outbox).Split("=== ").Last(m => m.Contains("Para: " + email));
            return Regex.Match(mail, @"http://\S+").Value;
        }

        private static void WaitForPort()
        {
            var until = DateTime.UtcNow.AddSeconds(20);
            while (true)
            {
                try
                {
                    using (new TcpClient("127.0.0.1", Port)) return;
                }
                catch (SocketException) when (DateTime.UtcNow < until)
                {
                    Thread.Sleep(100);
                }
            }
        }

        public void Dispose()
        {
            if (!_server.HasExited)
                _server.Kill(true);
            File.Delete(Outbox);
        }
    }

    /// <summary>
    /// All classes in this collection share one Backend and one TestPhone, and xUnit runs tests
    /// within a collection one at a time.
    /// </summary>
    [CollectionDefinition("Backend")]
    public class BackendCollection : ICollectionFixture<Backend>, ICollectionFixture<TestPhone>
    {
    }
}
