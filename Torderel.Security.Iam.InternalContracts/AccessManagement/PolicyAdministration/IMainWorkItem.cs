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

        /// <summary>
        /// The users page's commands on its selected right: permit, restricted permit, deny, remove the
        /// permit, the deny or the rights below it; and on its restriction values (ordinal entries).
        /// </summary>
        void UserTabeResourcePermit();

        void UserTabeResourceRestrictedPermit();

        void UserTabeResourceDeny();

        void UserTabeResourceRemovePermit();

        void UserTabeResourceRemoveDeny();

        void UserTabeResourceRemoveAll();

        void UserTabeOrdinalEntryNew();

        void UserTabeOrdinalEntryChange();

        void UserTabeOrdinalEntryDelete();
    }
}
