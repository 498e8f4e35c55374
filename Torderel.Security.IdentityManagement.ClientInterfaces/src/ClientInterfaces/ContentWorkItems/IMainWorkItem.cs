using System.Collections.Generic;

namespace Torderel.Security.IdentityManagement.ClientInterfaces.ContentWorkItems
{
    /// <summary>
    /// WorkItem of the list of TORDEREL identities
    /// </summary>
    public interface IMainWorkItem
    {
        /// <summary>Shows or hides the grouping of the list</summary>
        bool ViewGroupField { set; }

        /// <summary>Hides or shows the search of the list</summary>
        bool EditSearch { set; }

        /// <summary>Makes the selected identities the active objects; rowCount is the number of rows shown</summary>
        void ActivateSelectedObject(IList<string> selectedTorderelIdentities, int rowCount);

        /// <summary>Loads one identity again from the IAM server</summary>
        void ReloadTorderelIdentity(string identifier);
    }
}
