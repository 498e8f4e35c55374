/*
 * The IAM server's management of TORDEREL groups and identities, with the notifications it sends when
 * they change.
 */
using System;
using System.Collections.Generic;
using Torderel.Framework.EventModel;
using Torderel.Security.IdentityManagement.DataContracts;

namespace Torderel.Security.IdentityManagement
{
    public interface IIamManager
    {
        event EventHandler<DataEventArgs<TorderelGroup>> TorderelGroupAdded;

        event EventHandler<DataEventArgs<TorderelGroup>> TorderelGroupChanged;

        event EventHandler<DataEventArgs<TorderelGroup>> TorderelGroupRemoved;

        IList<TorderelGroup> GetTorderelGroups();

        /// <summary>
        /// Adds a group without identifier; otherwise stores the given attributes of the group.
        /// </summary>
        void SaveTorderelGroup(TorderelGroup torderelGroup);

        void DeleteTorderelGroup(string identifier);

        event EventHandler<DataEventArgs<TorderelIdentity>> TorderelIdentityChanged;

        event EventHandler<DataEventArgs<TorderelIdentity>> TorderelIdentityGroupAssignmentChanged;

        event EventHandler<DataEventArgs<TorderelIdentity>> TorderelIdentityRemoved;

        /// <summary>
        /// The identifiers of identities changed together.
        /// </summary>
        event EventHandler<DataEventArgs<IList<string>>> TorderelIdentitiesChanged;

        /// <summary>
        /// Stores the given names of the identity.
        /// </summary>
        void SaveTorderelIdentity(TorderelIdentity torderelIdentity);
    }
}
