/*
 * Stand-in for the host framework's plug-in manager: loads the assembly that the configuration's
 * component map names for a component and registers each class marked [Service(typeof(I))] as a
 * service under I.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Torderel.Framework.ConfigurationModel;
using Torderel.Framework.Host;
using Torderel.Framework.ObjectBuilder;
using Torderel.Framework.WorkItemModel;

namespace Torderel.Framework.PlugInModel
{
    public interface IPlugInManager
    {
        void LoadPlugIn(IConfigurationContext context, string plugInName);

        void LoadPlugIn(string plugInName);

        void ActivatePlugIns();

        /// <summary>
        /// The plug-ins added to be loaded by the next ActivatePlugIns.
        /// </summary>
        PlugInCollection PlugIns { get; }

        bool IsPlugInLoaded(string plugInName);

        bool IsPlugInActive(string plugInName);
    }

    public interface IPlugInInfo
    {
        string PlugInName { get; }
    }

    /// <summary>
    /// A component's plug-in, loaded through the component map like any other.
    /// </summary>
    public class ComponentPlugIn : IPlugInInfo
    {
        public ComponentPlugIn(string plugInName, string name, string progPath, string configProfileTypeName, string configName)
        {
            this.PlugInName = plugInName;
        }

        public string PlugInName { get; }
    }

    public class PlugInCollection : List<IPlugInInfo>
    {
        public bool Contains(string plugInName)
        {
            return this.Exists(info => info.PlugInName == plugInName);
        }

        public void Add(IPlugInInfo info, PolicyList[] policies)
        {
            this.Add(info);
        }
    }

    public class PlugInManager : IPlugInManager
    {
        private readonly WorkItem rootWorkItem;
        private readonly HashSet<string> loaded = new HashSet<string>();
        private readonly HashSet<string> active = new HashSet<string>();
        private readonly HashSet<string> assemblies = new HashSet<string>();

        public PlugInManager(WorkItem rootWorkItem)
        {
            this.rootWorkItem = rootWorkItem;
        }

        public void LoadPlugIn(IConfigurationContext context, string plugInName)
        {
            var assemblyName = this.rootWorkItem.Services.Get<IConfigurationManager>(true).GetSetting("Components/Component[@Key='" + plugInName + "']");
            if (assemblyName == null)
            {
                throw new PlugInException("The component " + plugInName + " is not installed.");
            }
            // An assembly that several components name registers its services once.
            if (!this.loaded.Add(plugInName) | !this.assemblies.Add(assemblyName))
            {
                return;
            }
            // A service that needs another service of the plug-in is built after that one.
            var pending = new Queue<Type>(TypeCatalog.Types(Assembly.Load(assemblyName)).Where(t => t.IsDefined(typeof(ServiceAttribute), false)));
            for (var misses = 0; pending.Count > 0;)
            {
                var type = pending.Dequeue();
                try
                {
                    var service = this.rootWorkItem.Items.AddNew(type, null);
                    type.GetCustomAttributes<ServiceAttribute>().ToList().ForEach(attribute => this.rootWorkItem.Services.Add(attribute.RegisterAs, service));
                    misses = 0;
                }
                catch (ServiceMissingException) when (misses++ < pending.Count)
                {
                    pending.Enqueue(type);
                }
            }
        }

        public void LoadPlugIn(string plugInName)
        {
            this.LoadPlugIn(null, plugInName);
        }

        public PlugInCollection PlugIns { get; } = new PlugInCollection();

        public bool IsPlugInLoaded(string plugInName)
        {
            return this.loaded.Contains(plugInName);
        }

        public bool IsPlugInActive(string plugInName)
        {
            return this.active.Contains(plugInName);
        }

        /// <summary>
        /// Loads the added plug-ins; then every loaded plug-in is active.
        /// </summary>
        public void ActivatePlugIns()
        {
            this.PlugIns.ForEach(info => this.LoadPlugIn(null, info.PlugInName));
            this.active.UnionWith(this.loaded);
        }
    }

    public class PlugInException : Exception
    {
        public PlugInException(string message)
            : base(message)
        {
        }
    }
}
