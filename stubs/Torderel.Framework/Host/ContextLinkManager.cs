/*
 * Stand-in for the workplace host's context links: links offered for a page's active object, each
 * enabled and shown as its validator (an IContextEntryValidater work item, by id) decides from the
 * active objects and the link's object provider (property "key").
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Torderel.Arbeitsplatz.Core.Business;
using Torderel.Arbeitsplatz.Core.Context;
using Torderel.Arbeitsplatz.Core.PlugInInterfaces;
using Torderel.Framework.WorkItemModel;

namespace Torderel.Framework.Host
{
    public class ContextLinkManager
    {
        private readonly WorkItem rootWorkItem;
        private readonly List<ContextLink> links = new List<ContextLink>();

        public ContextLinkManager(WorkItem rootWorkItem)
        {
            this.rootWorkItem = rootWorkItem;
        }

        public void Register(string activeObjectKey, string text, string key, string validatorId, Action run)
        {
            this.links.Add(new ContextLink { ActiveObjectKey = activeObjectKey, Text = text, Key = key, ValidatorId = validatorId, Run = run });
        }

        /// <summary>
        /// The links of the context's active objects, each with its validator's answer.
        /// </summary>
        public IEnumerable<(ContextLink Link, ContextEntryValidation Validation)> GetLinks(IContext context)
        {
            var activeObjects = context?.GetActiveObjects().ToList() ?? new List<IActiveObjectContext>();
            foreach (var link in this.links.Where(l => activeObjects.Any(a => a.Key == l.ActiveObjectKey)))
            {
                var validator = this.rootWorkItem.WorkItems.Get(link.ValidatorId)
                    ?? this.rootWorkItem.WorkItems.AddNew(TypeCatalog.Find<WorkItemAttribute>(attribute => attribute.Id, link.ValidatorId), link.ValidatorId);
                var provider = new ObjectProvider();
                provider.Properties.Add(new ObjectProviderProperty { Name = "key", Value = link.Key });
                yield return (link, ((IContextEntryValidater)validator).EntryIsValid(activeObjects, provider));
            }
        }

        private sealed class ObjectProvider : IObjectProvider
        {
            public IList<ObjectProviderProperty> Properties { get; } = new List<ObjectProviderProperty>();
        }
    }

    public class ContextLink
    {
        public string ActiveObjectKey { get; set; }

        public string Text { get; set; }

        public string Key { get; set; }

        public string ValidatorId { get; set; }

        public Action Run { get; set; }
    }
}
