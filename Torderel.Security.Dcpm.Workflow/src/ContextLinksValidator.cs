/*
 * Decides whether the context-menu links to the password work items are enabled. Each link stays
 * visible. Add is always enabled, edit and delete only when the single active object context holds
 * a consultant number, and any other key stays disabled.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Torderel.Arbeitsplatz.Core.Business;
using Torderel.Arbeitsplatz.Core.PlugInInterfaces;
using Torderel.Framework.WorkItemModel;
using Torderel.Security.Dcpm.Interface.Constants;

namespace Torderel.Security.Dcpm.Workflow
{
    /// <summary>
    /// Defines validator for context links
    /// </summary>
    public class ContextLinksValidator : WorkItem, IContextEntryValidater
    {
        /// <summary>
        /// Checks whether given command is enabled
        /// </summary>
        /// <param name="objectContext">List of currently active object contexts</param>
        /// <param name="providedObject">Object which request this checking</param>
        /// <returns>True if given command is accessible, otherwise false</returns>
        public ContextEntryValidation EntryIsValid(IList<IActiveObjectContext> objectContext, IObjectProvider providedObject)
        {
            var entryValidation = new ContextEntryValidation
                                  {
                                      IsEnabled = false, 
                                      IsVisible = true
                                  };

            // Single throws unless exactly one property is named "key", compared without regard to
            // case.
            var key = providedObject.Properties.Single(x => "key".Equals(x.Name, StringComparison.OrdinalIgnoreCase)).Value;
            switch (key)
            {
                case "Torderel.Security.Dcpm.Workflow.AddPasswordWorkItem":
                    entryValidation.IsEnabled = true;
                    return entryValidation;

                // Edit and delete share one rule and fall through to it.
                case "Torderel.Security.Dcpm.Workflow.EditPasswordWorkItem":
                case "Torderel.Security.Dcpm.Workflow.DeletePasswordWorkItem":
                    entryValidation.IsEnabled = IsConsultantNumberSelected(objectContext);
                    break;

                // Unknown keys keep the starting state: visible but disabled.
                default:
                    break;
            }

            return entryValidation;
        }

        private static bool IsConsultantNumberSelected(IEnumerable<IActiveObjectContext> objectContexts)
        {
            // No context, or more than one, selects nothing. Only the presence of the
            // consultant-number key is checked, not whether its value converts to a number.
            var singleContext = objectContexts.Count() == 1 ? objectContexts.Single() : null;
            return singleContext != null && singleContext.Data.ContainsKey(GlobalConstants.ConsultantNumberActiveContextKey);
        }
    }
}
