/*
 * Queries the configuration database for the directories registered under a component's "DATA"
 * category, either across every server returned by the microkernel filter or on the single
 * computer named in a UNC-style path, and writes one chosen directory back as that component's
 * install directory. The public IAM and NuKo methods only fix the component code and project
 * results to PathDnc. Checking and setting share CheckDataDirectoriesForComponent, so a path can
 * be stored only when that check narrows it to exactly one directory whose PathDnc equals the
 * path, ignoring case. Query failures drop a server's directories instead of ending the whole
 * call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using Torderel.ConfigDB;
using Torderel.Framework.Diagnostics;


namespace Torderel.Security.Iam
{
    public static class ConfigDbExtension
    {
        /// <summary>
        /// Retrieves all unique available data directories of all registered servers for the given configuration database, filtered by component IAM.
        /// </summary>
        /// <param name="configDbManager">The configuration database manager to use for requests.</param>
        /// <returns>An <see cref="IEnumerable{String}"/> of possible data paths for IAM.</returns>
        /// <exception cref="ArgumentNullException"><paramref name="configDbManager"/> is <c>null</c>.</exception>
        public static IEnumerable<string> GetAvailableDataDirectoriesForIam(this IConfigDBManager configDbManager)
        {
            Guard.ArgumentNotNull(configDbManager, "configDbManager");

            // Duplicates across servers are collapsed through Contains, which compares
            // case-sensitively, so two paths that differ only in letter case are both kept.
            var available = new List<string>();

            // The server list is materialized before any per-server query runs.
            foreach (var server in configDbManager.ConfigDB.GetServers(ConfigServerListFilter.MicroKernelFilter).ToList())
            {
                // If the ConfigDB is not reachable for some reason, skip the server and go on with the others.
                try
                {
                    foreach (var directory in configDbManager.ConfigDB.GetServerDB(server)
                        .GetComponent("B0000376")
                        .GetDataCategory("DATA")
                        .GetAvailableDirectories())
                    {
                        if (!available.Contains(directory.PathDnc))
                        {
                            available.Add(directory.PathDnc);
                        }
                    }
                }
                catch (OutOfMemoryException)
                {
                    // OutOfMemoryException is rethrown, while any other failure skips the rest of
                    // that server. Directories already added from that server before the failure
                    // stay in the result.
                    throw;
                }
                catch (Exception)
                {
                    // ignored
                }
            }
            
            // The result is sorted with the default string comparer, so it does not depend on the
            // order in which servers were returned.
            return available.OrderBy(entry => entry);
        }
        
        /// <summary>
        /// Checks the ConfigDB for possible IAM data paths related to the given path.
        /// </summary>
        /// <param name="configDbManager">The configuration database manager to use for requests.</param>
        /// <param name="path">The path to check.</param>
        /// <returns>An <see cref="IEnumerable{String}"/> of the data paths detected.</returns>
        public static IEnumerable<string> CheckDataDirectoriesForIam(this IConfigDBManager configDbManager, string path)
        {
            return CheckDataDirectoriesForComponent(configDbManager, path, "B0000376")
                .Select(x => x.PathDnc);
        }

        /// <summary>
        /// Checks the ConfigDB for possible NuKo data paths related to the given path.
        /// </summary>
        /// <param name="configDbManager">The configuration database manager to use for requests.</param>
        /// <param name="path">The path to check.</param>
        /// <returns>An <see cref="IEnumerable{String}"/> of the data paths detected.</returns>
        public static IEnumerable<string> CheckDataDirectoriesForNuko(this IConfigDBManager configDbManager,
            string path)
        {
            return CheckDataDirectoriesForComponent(configDbManager, path, "B0000009")
                .Select(x => x.PathDnc);
        }

        /// <summary>
        /// Checks the ConfigDB for possible data paths related to the given path.
        /// </summary>
        /// <param name="configDbManager">The configuration database manager to use for requests.</param>
        /// <param name="path">The path to check.</param>
        /// <returns>An <see cref="IEnumerable{T}"/> of the data directories detected.</returns>
        private static IEnumerable<IConfigAvailableDirectory> CheckDataDirectoriesForComponent(
            IConfigDBManager configDbManager, string path, string component)
        {
            // Every early exit returns this empty list, so callers never receive null.
            var available = new List<IConfigAvailableDirectory>();

            // Empty paths and local paths with a volume separator are not queried.
            if (string.IsNullOrWhiteSpace(path) || path.Contains(':'))
            {
                // For example, "C:\Data" is rejected here because it contains ':'.
                return available;
            }

            // Make path a relative path (shortcut to server root on remote computers).
            var remote = path;
            // Trace for "\\srv\share\Data": stripping the leading backslashes gives
            // "srv\share\Data", and the cut below reduces it to "srv", which is then queried as
            // the server name.
            while (remote.StartsWith(@"\"))
            {
                remote = remote.Remove(0, 1);
            }

            // If the path still contains a '\', there may be a remote computer to query. Take it.
            if (remote.Contains(@"\"))
            {
                remote = remote.Substring(0, remote.IndexOf('\\'));
            }
            
            // If the remote computer is empty, there is nothing to query.
            if (remote.Length == 0)
            {
                // For example, an input made only of backslashes is empty after stripping and is
                // not queried.
                return available;
            }

            // Only ConfigException is swallowed here. Unlike the multi-server scan, any other
            // exception reaches the caller.
            try
            {
                foreach (var directory in configDbManager.ConfigDB.GetServerDB(remote)
                    .GetComponent(component)
                    .GetDataCategory("DATA")
                    .GetAvailableDirectories())
                {
                    available.Add(directory);
                }
            }
            catch (ConfigException)
            {
                // ignore
            }

            // Zero or one directory is returned as found, without comparing it to the given path.
            if (available.Count <= 1)
            {
                return available;
            }

            // Keeps the directories whose PathDnc starts with the original path, ignoring case,
            // such as "\\SRV\share\Data\IAM" for the path "\\srv\share\Data".
            var paths = available.Where(d => d.PathDnc.StartsWith(path, StringComparison.OrdinalIgnoreCase)).ToList();

            // Of several matches, such as "\\srv\Data" and "\\srv\Data2" for the path "\\srv\Data",
            // an exact match is the one directory.
            var exact = paths.Where(d => d.PathDnc.Equals(path, StringComparison.OrdinalIgnoreCase)).ToList();
            if (exact.Count == 1)
            {
                return exact;
            }

            // Found only one match. Return it.
            if (paths.Count == 1)
            {
                return paths;
            }

            // When no directory matches, or several do without an exact one, every directory from
            // the server is returned.
            return available;
        }

        /// <summary>
        /// Sets the data directory for IAM entries in the ConfigDB.
        /// </summary>
        /// <param name="configDbManager">The configuration database manager to use for requests.</param>
        /// <param name="path">Path to be set.</param>
        /// <exception cref="ArgumentException">The given path is invalid.</exception>
        public static void SetDataDirectoryForIam(this IConfigDBManager configDbManager, string path)
        {
            SetDataDirectoryForComponent(configDbManager, path, "B0000376");
        }

        /// <summary>
        /// Sets the data directory for NuKo entries in the ConfigDB.
        /// </summary>
        /// <param name="configDbManager">The configuration database manager to use for requests.</param>
        /// <param name="path">Path to be set.</param>
        /// <exception cref="ArgumentException">The given path is invalid.</exception>
        public static void SetDataDirectoryForNuko(this IConfigDBManager configDbManager, string path)
        {
            SetDataDirectoryForComponent(configDbManager, path, "B0000009");
        }
        
        /// <summary>
        /// Sets the data directory for entries in the ConfigDB.
        /// </summary>
        /// <param name="configDbManager">The configuration database manager to use for requests.</param>
        /// <param name="path">Path to be set.</param>
        /// <exception cref="ArgumentException">The given path is invalid.</exception>
        private static void SetDataDirectoryForComponent(IConfigDBManager configDbManager, string path, string component)
        {
            var config = CheckDataDirectoriesForComponent(configDbManager, path, component).ToList();
            // Both checks are needed: the check returns every directory of the server when it finds
            // no single match.
            if (config.Count != 1 || !config.First().PathDnc.Equals(path, StringComparison.OrdinalIgnoreCase))
            {
                throw new ArgumentException("Invalid data path", nameof(path));
            }

            // The directory is written to the component in configDbManager.ConfigDB rather than to
            // the remote server's database that was queried.
            configDbManager.ConfigDB.GetComponent(component).GetDataCategory("DATA")
                .SetInstallDirectory(config.First());
        }
    }
}
