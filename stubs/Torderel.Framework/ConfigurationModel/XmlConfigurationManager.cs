/*
 * Stand-in for the host's configuration: the configuration manager and the ConfigDB read one XML settings
 * file (e.g. example/Security.config.xml). A setting is named by its XPath below the root element.
 */
using System.Xml.Linq;
using System.Xml.XPath;
using Torderel.ConfigDB;

namespace Torderel.Framework.ConfigurationModel
{
    public class XmlConfigurationManager : IConfigurationManager, IConfigurationContextManager, IConfigDBManager, IConfigDB
    {
        private readonly XElement settings;

        public XmlConfigurationManager(string fileName)
        {
            this.settings = XDocument.Load(fileName).Root;
            Current = this;
        }

        /// <summary>
        /// The settings loaded last: the host's configuration for code that has no work item at hand.
        /// </summary>
        public static XmlConfigurationManager Current { get; private set; }

        public IConfigDB ConfigDB => this;

        public IConfigurationContext GetConfigurationContext(string key)
        {
            return new ConfigurationContext(key);
        }

        public string GetSetting(string path)
        {
            return this.settings.XPathSelectElement(path)?.Value;
        }
    }
}
