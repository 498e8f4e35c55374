using System.Collections.Generic;
using Torderel.Security.IdentityManagement.DataContracts;

namespace Torderel.Security.IdentityManagement.ClientInterfaces.ContentWorkItems
{
    /// <summary>
    /// WorkItem of a list of <see cref="BaseIdentity" />s
    /// </summary>
    public interface IBaseIdentitiesWorkItem
    {
        /// <summary>Sets the selected <see cref="BaseIdentity" />s</summary>
        void SetSelectedBaseIdentities(IList<BaseIdentity> baseIdentities);

        /// <summary>Makes the selected <see cref="BaseIdentity" />s the active objects; rowCount is the number of rows shown</summary>
        void ActivateSelectedObject(IList<BaseIdentity> baseIdentities, int rowCount);

        /// <summary>Adds a <see cref="BaseIdentity" /></summary>
        void AddBaseIdentity();

        /// <summary>Edits the selected <see cref="BaseIdentity" /></summary>
        void EditBaseIdentity();

        /// <summary>Deletes the selected <see cref="BaseIdentity" />s</summary>
        void DeleteBaseIdentity();

        /// <summary>Tells whether the list's grid has the focus</summary>
        void SetGridHasFocus(bool gridHasFocus);
    }
}
