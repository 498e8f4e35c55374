/*
 * Stand-in for the host's smart part manager: builds the view marked [SmartPart(id)] inside its
 * owner work item.
 */
using System;
using Torderel.Framework.Host;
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
            return smartPart;
        }
    }
}
