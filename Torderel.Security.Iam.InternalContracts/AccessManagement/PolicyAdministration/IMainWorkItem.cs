/*
 * The rights administration's main work item as its views and commands see it.
 */
using System.Collections.Generic;

namespace Torderel.Security.AccessManagement.PolicyAdministration
{
    public interface IMainWorkItem
    {
        void SetCustomParameter(Dictionary<string, object> parameter);

        /// <summary>
        /// Switches to the page with the header (a Common.Header_* text).
        /// </summary>
        void SetSelectedTabe(string tabe);
    }
}
