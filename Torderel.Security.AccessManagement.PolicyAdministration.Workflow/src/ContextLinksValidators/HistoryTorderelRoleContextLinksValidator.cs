/*
 * Decides whether the role history context link is offered. EntryIsValid ignores the objects and
 * provider it is given and always reports the link as enabled and visible.
 */
namespace Torderel.Security.AccessManagement.PolicyAdministration.Workflow.ContextLinksValidators
{
    using System.Collections.Generic;
    using Torderel.Arbeitsplatz.Core.Business;
    using Torderel.Arbeitsplatz.Core.PlugInInterfaces;
    using Torderel.Framework.WorkItemModel;

    /// <summary>
    /// Worker class to control the context linking for the history torderel role workitem
    /// </summary>
    [WorkItem("Torderel.Security.AccessManagement.PolicyAdministration.Workflow.ContextLinksValidators.HistoryTorderelRoleContextLinksValidator")]
    public class HistoryTorderelRoleContextLinksValidator : WorkItem, IContextEntryValidater
    {
        /// <inheritdoc/>
        public ContextEntryValidation EntryIsValid(IList<IActiveObjectContext> objectContext, IObjectProvider providedObject)
        {
            // Nothing is checked, so every input, including an empty object list, gives the same
            // result.
            return new ContextEntryValidation
            {
                IsEnabled = true,
                IsVisible = true
            };
        }
    }
}
