/*
 * Stand-in for the host's smart part manager: builds the view marked [SmartPart(id)] inside its
 * owner work item.
 */
using System;
using System.Linq;
using System.Reflection;
using Torderel.Framework.WorkItemModel;

namespace Torderel.Framework.PresentationModel.SmartParts
{
    public class SmartPartManager : ISmartPartManager
    {
        public ISmartPart AddNewSmartPart(string smartPartId, string key, WorkItem owner)
        {
            var type = AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic).SelectMany(Types)
                .FirstOrDefault(t => t.GetCustomAttribute<SmartPartAttribute>()?.Id == smartPartId);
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
            return smartPart;
        }

        internal static Type[] Types(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException exception)
            {
                return exception.Types.Where(t => t != null).ToArray();
            }
        }
    }
}
