/*
 * Stand-in for the host framework's plug-in manager: loads the assembly that the configuration's
 * component map names for a component and registers each class marked [Service(typeof(I))] as a
 * service under I.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Torderel.Framework.ConfigurationModel;
using Torderel.Framework.PresentationModel.SmartParts;
using Torderel.Framework.WorkItemModel;

namespace Torderel.Framework.PlugInModel
{
    public interface IPlugInManager
    {
        void LoadPlugIn(IConfigurationContext context, string plugInName);

        void ActivatePlugIns();
    }

    public class PlugInManager : IPlugInManager
    {
        private readonly WorkItem rootWorkItem;
        private readonly HashSet<string> loaded = new HashSet<string>();

        public PlugInManager(WorkItem rootWorkItem)
        {
            this.rootWorkItem = rootWorkItem;
        }

        public void LoadPlugIn(IConfigurationContext context, string plugInName)
        {
            if (!this.loaded.Add(plugInName))
            {
                return;
            }
            var assemblyName = this.rootWorkItem.Services.Get<IConfigurationManager>(true).GetSetting("Components/Component[@Key='" + plugInName + "']");
            foreach (var type in SmartPartManager.Types(Assembly.Load(assemblyName)))
            {
                var services = type.GetCustomAttributes<ServiceAttribute>().ToList();
                if (services.Any())
                {
                    var service = this.rootWorkItem.Items.AddNew(type, null);
                    services.ForEach(attribute => this.rootWorkItem.Services.Add(attribute.RegisterAs, service));
                }
            }
        }

        public void ActivatePlugIns()
        {
        }
    }
}
