/*
 * Stand-in for the host's configuration database (ConfigDB): here the host's settings file.
 */
using System.Collections.Generic;

namespace Torderel.ConfigDB
{
    public interface IConfigDB
    {
        /// <summary>
        /// The text of the setting at the element path below the root (e.g. "OfflineMode"); null when absent.
        /// </summary>
        string GetSetting(string path);

        /// <summary>
        /// The names of the registered servers that pass the filter.
        /// </summary>
        IEnumerable<string> GetServers(ConfigServerListFilter filter);

        /// <summary>
        /// The database of a registered server; ConfigException for another one.
        /// </summary>
        ConfigDatabase GetServerDB(string server);

        /// <summary>
        /// A component of this computer's database.
        /// </summary>
        ConfigComponent GetComponent(string componentCode);
    }
}
