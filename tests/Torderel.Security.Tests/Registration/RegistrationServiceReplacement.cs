/*
 * Starts the registration service replacement as a separate process and points the registration
 * implementation at it. The constructor picks a loopback port with FreePort, runs Registration.exe
 * under mono with that port, and blocks until the process prints its first line. Use rewrites the
 * settings file with a given RzId and port, so tests call it before each call that should reach a
 * given port under a given RzId. Dispose kills the process.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Xml.Linq;
using Torderel.Security.Registration.Implementation;

namespace Torderel.Security.Tests.Registration
{
    /// <summary>
    /// Runs the registration service replacement (stubs/Registration) on a free loopback port, and
    /// points Registration.Implementation's settings file at it.
    /// </summary>
    public sealed class RegistrationServiceReplacement : IDisposable
    {
        /// <summary>
        /// Name of the settings file that Use loads from the test base directory and saves beside
        /// the SettingsReader assembly.
        /// </summary>
        private const string SettingsFile = "_Irm_internal_Settings_.xml";
        private readonly Process process;

        public RegistrationServiceReplacement()
        {
            // The port is chosen before the process starts, because it is passed to
            // Registration.exe as its last argument.
            Port = FreePort();
            // The executable path is quoted so that a base directory containing spaces stays a
            // single argument. Standard output is redirected so the constructor can read from it.
            process = Process.Start(new ProcessStartInfo("mono", "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Registration.exe") + "\" " + Port)
            {
                UseShellExecute = false,
                RedirectStandardOutput = true
            });
            // Blocks until the service writes its first line, so the fixture is not handed to
            // tests before that output appears.
            process.StandardOutput.ReadLine();
        }

        public int Port { get; }

        public static int FreePort()
        {
            // Port 0 lets the operating system choose a free loopback port. The listener is
            // stopped at once, so only the number is kept and the port is free again for the
            // caller.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>
        /// Writes the settings file beside Registration.Implementation's assembly: the caller's RzId and the service's port.
        /// </summary>
        public static void Use(int port, string rzId)
        {
            // Single() on the service elements throws unless the file holds exactly one of them.
            // If the base directory and the SettingsReader assembly's folder are the same, the
            // save overwrites the file that was loaded.
            XDocument settings = XDocument.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, SettingsFile));
            settings.Root.Element("authenticationRzId").Value = rzId;
            settings.Root.Descendants("service").Single().SetAttributeValue("port", port);
            settings.Save(Path.Combine(Path.GetDirectoryName(typeof(SettingsReader).Assembly.Location), SettingsFile));
        }

        public void Dispose()
        {
            process.Kill();
            process.Dispose();
        }
    }
}
