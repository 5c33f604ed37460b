/*
 * Starts a python3 HTTP server on a loopback port and records its address in
 * LaunchConfig.Instance.UpdateServer, so code under test talks to it. By default the server serves
 * Folder, which is found once by walking up from the application's base directory until a
 * stubs/update-server folder appears. The constructor returns only after a TCP connection to the
 * port succeeds. Dispose kills the process and waits for it to exit, and the constructor also
 * calls it when the server never comes up.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace QuateVia.Tests.Updater
{
    /// <summary>
    /// Serves the update-server stand-in (stubs/update-server) on a free 127.0.0.1 port while it
    /// lives, and points LaunchConfig at it.
    /// </summary>
    sealed class UpdateServer : IDisposable
    {
        public static readonly string Folder = FindFolder();

        readonly Process process;
        public readonly string Address;

        /// <summary>
        /// arguments: python3's, {0} standing for the port (by default it serves the folder).
        /// </summary>
        public UpdateServer(string arguments = null)
        {
            // Binding to port 0 makes the OS pick a free port. The listener is stopped right away
            // so python3 can bind that same port.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            LaunchConfig.Instance.UpdateServer = Address = "127.0.0.1:" + port;
            // A custom arguments string must contain {0}, because the port is filled in with
            // string.Format.
            process = Process.Start(new ProcessStartInfo("python3", string.Format(arguments ?? "-m http.server --bind 127.0.0.1 {0} --directory " + Folder, port))
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            });
            // Both redirected streams are read asynchronously so the child's output is drained and
            // its pipes cannot fill up.
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();
            // Polls up to 101 times at 100 ms intervals, which is roughly ten seconds. After the
            // last failure it kills the process and rethrows the SocketException.
            for (int tries = 0; ; tries++)
            {
                try
                {
                    new TcpClient("127.0.0.1", port).Close();
                    return;
                }
                catch (SocketException)
                {
                    if (tries == 100)
                    {
                        Dispose();
                        throw;
                    }
                    Thread.Sleep(100);
                }
            }
        }

        static string FindFolder()
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            while (!Directory.Exists(Path.Combine(dir, "stubs", "update-server")))
            {
                dir = Path.GetDirectoryName(dir);
            }
            return Path.Combine(dir, "stubs", "update-server");
        }

        public void Dispose()
        {
            process.Kill();
            process.WaitForExit();
            process.Dispose();
        }
    }
}
