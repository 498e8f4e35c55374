/*
 * Stand-in for the host framework's configuration contexts: a named part of the configuration that
 * a plug-in is loaded with.
 */
namespace Torderel.Framework.ConfigurationModel
{
    public interface IConfigurationContext
    {
        string Key { get; }
    }

    public interface IConfigurationContextManager
    {
        IConfigurationContext GetConfigurationContext(string key);
    }

    public class ConfigurationContext : IConfigurationContext
    {
        public ConfigurationContext(string key)
        {
            this.Key = key;
        }

        public string Key { get; }
    }
}
