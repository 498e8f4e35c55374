/*
 * Runs slapd from /usr/sbin on a free loopback port for the directory tests. The constructor walks
 * up from the base directory to the nearest stubs/ldap, copies its files into a random temporary
 * folder, and appends any extra LDIF to data.ldif. It then loads the data with slapadd, starts
 * slapd, and polls the port until it accepts connections. Dispose stops slapd, waits for it to
 * exit, and deletes the folder.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace Torderel.Security.Tests.WindowsIdentityProvider
{
    /// <summary>
    /// Starts Debian's slapd with the directory replacement of stubs/ldap (copied to a temporary
    /// folder) on a free loopback port, and stops it. The credential names that server as its domain.
    /// </summary>
    public sealed class SlapdDirectory : IDisposable
    {
        /// <summary>
        /// A fresh random folder for each instance, so parallel instances do not share database
        /// files.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        private readonly Process slapd;

        public SlapdDirectory()
            : this(string.Empty)
        {
        }

        /// <summary>
        /// With more entries (LDIF) after the replacement's data.
        /// </summary>
        internal SlapdDirectory(string moreData)
        {
            var root = AppDomain.CurrentDomain.BaseDirectory;
            // TrimEnd('/') is needed because BaseDirectory ends with a slash. Without it,
            // GetDirectoryName would return the same folder and the loop would never move up.
            while (!Directory.Exists(Path.Combine(root, "stubs", "ldap")))
            {
                root = Path.GetDirectoryName(root.TrimEnd('/'));
            }

            // The db folder has to exist before slapadd writes into it.
            Directory.CreateDirectory(Path.Combine(folder, "db"));
            foreach (var file in Directory.GetFiles(Path.Combine(root, "stubs", "ldap")))
            {
                File.Copy(file, Path.Combine(folder, Path.GetFileName(file)));
            }
            // The public constructor passes an empty string, which leaves data.ldif as it was
            // copied.
            File.AppendAllText(Path.Combine(folder, "data.ldif"), moreData);

            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            // slapadd must finish loading before slapd starts on the same files.
            Run("/usr/sbin/slapadd", "-q -f slapd.conf -l data.ldif").WaitForExit();
            slapd = Run("/usr/sbin/slapd", "-f slapd.conf -h ldap://127.0.0.1:" + port + "/ -d 0");
            // Polls up to 100 times, 100 ms apart, which is about ten seconds. The constructor
            // continues even if the port never accepts a connection.
            for (var attempt = 0; !IsListening(port) && attempt < 100; attempt++)
            {
                Thread.Sleep(100);
            }

            Credential = new NetworkCredential("cn=admin,dc=example,dc=com", "secret", "127.0.0.1:" + port);
        }

        public NetworkCredential Credential { get; }

        public void Dispose()
        {
            slapd.Kill();
            // Waiting for exit lets the folder be deleted after slapd has stopped.
            slapd.WaitForExit();
            Directory.Delete(folder, true);
        }

        private Process Run(string program, string arguments)
        {
            // The working directory is the temporary folder, so slapd.conf and data.ldif resolve
            // relative to it.
            return Process.Start(new ProcessStartInfo(program, arguments) { WorkingDirectory = folder, UseShellExecute = false });
        }

        private static bool IsListening(int port)
        {
            try
            {
                // A successful connection means slapd is listening. A SocketException is treated
                // as not yet listening.
                new TcpClient("127.0.0.1", port).Close();
                return true;
            }
            catch (SocketException)
            {
                return false;
            }
        }
    }
}
