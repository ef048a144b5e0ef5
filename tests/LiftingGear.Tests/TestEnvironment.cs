/*
 * Prepares the test run. A module initializer points HOME at a fresh temporary folder containing a
 * Documents directory before any test runs. ServerStandIn starts the server project as a child
 * process on a loopback port and waits until it accepts connections. ServerCollection shares one
 * ServerStandIn across every class in the "server" collection and disposes it afterwards. Test
 * parallelism is off for the whole assembly, so classes that share the local database and static
 * settings run one at a time.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Threading;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace LiftingGear.Tests
{
    /// <summary>
    /// Points the program's Documents folder (its database, settings and logs) at a new temporary
    /// HOME before any of its paths are read.
    /// </summary>
    internal static class TestEnvironment
    {
        /// <summary>
        /// A module initializer runs once, before any other code in this assembly, so HOME is set
        /// before any test reads a path.
        /// </summary>
        [ModuleInitializer]
        internal static void Init()
        {
            // A GUID-named folder keeps each run's database, settings and logs apart from those of
            // earlier runs.
            var home = Path.Combine(Path.GetTempPath(), "liftinggear-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(home, "Documents"));
            Environment.SetEnvironmentVariable("HOME", home);
        }
    }

    /// <summary>
    /// Runs the server stand-in (stubs/ServerStandIn) as a child process on a free loopback port.
    /// </summary>
    public sealed class ServerStandIn : IDisposable
    {
        private readonly Process _process;

        public string Url { get; }

        public ServerStandIn()
        {
            // Binding port 0 lets the operating system choose a free port. The listener is stopped
            // at once so the server process can bind that port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            Url = "http://127.0.0.1:" + port;

            var here = Path.GetDirectoryName(typeof(ServerStandIn).Assembly.Location);
            var framework = Path.GetFileName(here);
            var configuration = Path.GetFileName(Path.GetDirectoryName(here));
            // The server's build output is found from this assembly's folder: the parent folder's
            // name gives the configuration, and five levels up is where the stubs folder is looked
            // for.
            var dll = Path.GetFullPath(Path.Combine(here, "..", "..", "..", "..", "..", "stubs", "ServerStandIn", "bin", configuration, "net10.0", "ServerStandIn.dll"));
            _process = Process.Start(new ProcessStartInfo("dotnet", $"\"{dll}\" --urls {Url}")
            {
                WorkingDirectory = Path.GetDirectoryName(dll),
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            });
            // Both output streams are redirected and drained into empty handlers, so the child
            // never stalls writing to a full pipe.
            _process.OutputDataReceived += (s, e) => { };
            _process.ErrorDataReceived += (s, e) => { };
            _process.BeginOutputReadLine();
            _process.BeginErrorReadLine();

            // A TCP connect is retried every 200 ms. The catch filter swallows the error only
            // while the 30 seconds remain and the process is alive, so on timeout or exit the
            // SocketException escapes and creating the fixture fails.
            var deadline = DateTime.UtcNow.AddSeconds(30);
            while (true)
            {
                try
                {
                    using (var client = new TcpClient())
                    {
                        client.Connect(IPAddress.Loopback, port);
                        return;
                    }
                }
                catch (SocketException) when (DateTime.UtcNow < deadline && !_process.HasExited)
                {
                    Thread.Sleep(200);
                }
            }
        }

        public void Dispose()
        {
            // Kill(true) also ends any processes the child has started.
            if (!_process.HasExited)
                _process.Kill(true);
            _process.Dispose();
        }
    }

    /// <summary>
    /// Classes marked [Collection("server")] receive this one shared instance through their
    /// constructors.
    /// </summary>
    [CollectionDefinition("server")]
    public class ServerCollection : ICollectionFixture<ServerStandIn>
    {
    }
}
