/*
 * Stand-in for the host framework's configuration manager service.
 */
namespace Torderel.Framework.ConfigurationModel
{
    public interface IConfigurationManager : IConfigurationContextManager
    {
        /// <summary>
        /// The text of the setting at the element path below the root (e.g. "PolicyManagementActive"); null when absent.
        /// </summary>
        string GetSetting(string path);
    }
}
