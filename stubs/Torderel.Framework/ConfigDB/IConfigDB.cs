/*
 * Stand-in for the host's configuration database (ConfigDB): here the host's settings file.
 */
namespace Torderel.ConfigDB
{
    public interface IConfigDB
    {
        /// <summary>
        /// The text of the setting at the element path below the root (e.g. "OfflineMode"); null when absent.
        /// </summary>
        string GetSetting(string path);
    }
}
