/*
 * Stand-in for the host's ConfigDB parts: a configuration database (this computer's or a server's),
 * its components, their categories and the directories available for a category. They are kept in
 * the host's settings file (element ConfigDB, see XmlConfigurationManager), which a change writes back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Torderel.Framework.Environment;

namespace Torderel.ConfigDB
{
    public enum ConfigServerListFilter
    {
        /// <summary>
        /// The servers that run the micro kernel (attribute MicroKernel="true").
        /// </summary>
        MicroKernelFilter
    }

    public class ConfigException : Exception
    {
        public ConfigException(string message)
            : base(message)
        {
        }
    }

    public interface IConfigAvailableDirectory
    {
        string PathDnc { get; }
    }

    /// <summary>
    /// A configuration database: the element holding its Component elements (Code attribute).
    /// </summary>
    public class ConfigDatabase
    {
        private readonly XElement element;
        private readonly Action save;

        public ConfigDatabase(XElement element, Action save)
        {
            this.element = element;
            this.save = save;
        }

        /// <summary>
        /// The component; one the database lacks is not installed and has no categories.
        /// </summary>
        public ConfigComponent GetComponent(string componentCode)
        {
            return new ConfigComponent(this.element?.Elements("Component").FirstOrDefault(c => (string)c.Attribute("Code") == componentCode), this.save);
        }
    }

    public class ConfigComponent : IComponent
    {
        private readonly XElement element;
        private readonly Action save;

        internal ConfigComponent(XElement element, Action save)
        {
            this.element = element;
            this.save = save;
        }

        public string ProgPath => (string)this.element?.Attribute("ProgPath");

        public bool IsSuccessfullyInstalled()
        {
            return (bool?)this.element?.Attribute("Installed") == true;
        }

        public ConfigDataCategory GetDataCategory(string name)
        {
            var category = this.element?.Elements("Category").FirstOrDefault(c => (string)c.Attribute("Name") == name);
            if (category == null)
            {
                throw new ConfigException("The category " + name + " is not registered for the component.");
            }
            return new ConfigDataCategory(category, this.save);
        }
    }

    /// <summary>
    /// A category: its available directories (Directory elements, PathDnc attribute) and the chosen
    /// one (InstallDirectory attribute).
    /// </summary>
    public class ConfigDataCategory
    {
        private readonly XElement element;
        private readonly Action save;

        internal ConfigDataCategory(XElement element, Action save)
        {
            this.element = element;
            this.save = save;
        }

        public string InstallDirectory => (string)this.element.Attribute("InstallDirectory");

        public IEnumerable<IConfigAvailableDirectory> GetAvailableDirectories()
        {
            return this.element.Elements("Directory").Select(d => new ConfigAvailableDirectory((string)d.Attribute("PathDnc"))).ToList();
        }

        /// <summary>
        /// Stores the directory, which may come from another database, as the chosen one.
        /// </summary>
        public void SetInstallDirectory(IConfigAvailableDirectory directory)
        {
            this.element.SetAttributeValue("InstallDirectory", directory.PathDnc);
            this.save();
        }

        private class ConfigAvailableDirectory : IConfigAvailableDirectory
        {
            public ConfigAvailableDirectory(string pathDnc)
            {
                this.PathDnc = pathDnc;
            }

            public string PathDnc { get; }
        }
    }
}
