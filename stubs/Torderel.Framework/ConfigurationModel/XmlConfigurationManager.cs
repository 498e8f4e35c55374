/*
 * Stand-in for the host's configuration: the configuration manager, the ConfigDB and the environment
 * manager read one XML settings file (e.g. example/Security.config.xml). A setting is named by its
 * XPath below the root element; the ConfigDB is its element ConfigDB (this computer's components)
 * with one Server element (Name attribute) per registered server. A ConfigDB change writes the file back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Xml.XPath;
using Torderel.ConfigDB;
using Torderel.Framework.Environment;

namespace Torderel.Framework.ConfigurationModel
{
    public class XmlConfigurationManager : IConfigurationManager, IConfigurationContextManager, IConfigDBManager, IConfigDB, IEnvironmentManager
    {
        private readonly string fileName;
        private readonly XElement settings;

        public XmlConfigurationManager(string fileName)
        {
            this.fileName = fileName;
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

        public IEnumerable<string> GetServers(ConfigServerListFilter filter)
        {
            return this.settings.Elements("ConfigDB").Elements("Server").Where(s => (bool?)s.Attribute("MicroKernel") == true).Select(s => (string)s.Attribute("Name"));
        }

        public ConfigDatabase GetServerDB(string server)
        {
            var database = this.settings.Elements("ConfigDB").Elements("Server").FirstOrDefault(s => string.Equals((string)s.Attribute("Name"), server, StringComparison.OrdinalIgnoreCase));
            if (database == null)
            {
                throw new ConfigException("The server " + server + " is not registered.");
            }
            return new ConfigDatabase(database, this.Save);
        }

        public ConfigComponent GetComponent(string componentCode)
        {
            return new ConfigDatabase(this.settings.Element("ConfigDB"), this.Save).GetComponent(componentCode);
        }

        IComponent IEnvironmentManager.GetComponent(string componentCode)
        {
            return this.GetComponent(componentCode);
        }

        private void Save()
        {
            this.settings.Document.Save(this.fileName);
        }
    }
}
