/*
 * Stand-in for the host's smart part manager: builds the view marked [SmartPart(id)] inside its
 * owner work item.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Torderel.Framework.Host;
using Torderel.Framework.PresentationModel.Workspaces;
using Torderel.Framework.WorkItemModel;

namespace Torderel.Framework.PresentationModel.SmartParts
{
    public class SmartPartManager : ISmartPartManager
    {
        public ISmartPart AddNewSmartPart(string smartPartId, string key, WorkItem owner)
        {
            var type = TypeCatalog.Find<SmartPartAttribute>(attribute => attribute.Id, smartPartId);
            if (type == null)
            {
                throw new ArgumentException("No smart part is registered under " + smartPartId + ".", nameof(smartPartId));
            }
            var smartPart = (ISmartPart)owner.Items.AddNew(type, key);
            var smartPartBase = smartPart as SmartPartBase;
            if (smartPartBase != null)
            {
                smartPartBase.Key = key;
            }
            // Workspaces inside the view are registered in its owner under their names.
            foreach (var workspace in Descendants(smartPart as Control).OfType<IWorkspace>())
            {
                ((UIWorkItem)owner).Workspaces.Add(workspace, ((Control)workspace).Name);
            }
            return smartPart;
        }

        public ISmartPart GetSmartPart(string smartPartId, WorkItem owner)
        {
            return owner.Items.Get(smartPartId) as ISmartPart;
        }

        public T AddNewSmartPart<T>(string key, WorkItem owner)
        {
            var type = TypeCatalog.LoadedAssemblies.SelectMany(TypeCatalog.Types).First(t => typeof(T).IsAssignableFrom(t) && t.IsDefined(typeof(SmartPartAttribute), false));
            return (T)this.AddNewSmartPart(type.GetCustomAttribute<SmartPartAttribute>().Id, key, owner);
        }

        private static IEnumerable<Control> Descendants(Control control)
        {
            return control == null ? Enumerable.Empty<Control>() : control.Controls.Cast<Control>().SelectMany(child => new[] { child }.Concat(Descendants(child)));
        }
    }
}
