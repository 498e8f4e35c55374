using System;
using System.Collections.Generic;
using Torderel.Security.IdentityManagement.DataContracts;

namespace Torderel.Security.IdentityManagement.ClientInterfaces
{
    /// <summary>
    /// WorkItem for <see cref="TorderelGroup" />s
    /// </summary>
    public interface ITorderelGroupsWorkItem
    {
        /// <summary>
        /// Adds a <see cref="TorderelGroup" />
        /// </summary>
        void AddGroup();

        /// <summary>Performs an edit operation on the selected item</summary>
        void EditGroup(string identifier);

        /// <summary>Performs a delete operation on the selected item</summary>
        void DeleteGroup();

        /// <summary>Sets the Identifier for selected <see cref="TorderelGroup" />.</summary>
        void SetSelectedTorderelGroup(Guid torderelGroupIdentifier, int rowCount);

        /// <summary>
        /// stores the current <see cref="TorderelGroup" />, lazy loading if the <see cref="TorderelGroup" /> does not already
        /// exist
        /// </summary>
        IEnumerable<TorderelGroup> TorderelGroups { get; }

        /// <summary>
        /// gets the currently selected <see cref="TorderelGroup" />s <see cref="Guid" />
        /// </summary>
        Guid SelectedGroupIdentifier { get; }

        /// <summary>
        /// event, that notifies upon a selected <see cref="TorderelGroup" />
        /// </summary>
        event EventHandler<Guid> OnSelectedGroupIdentifierChanged;

        /// <summary>
        /// prints the view to a preview for the currently selected <see cref="TorderelGroup" />
        /// </summary>
        void Print();
    }
}
