/*
 * The IAM server's management of TORDEREL groups and identities, with the notifications it sends when
 * they change; the accounts at the identity providers and the administration history.
 */
using System;
using System.Collections.Generic;
using System.Data;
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

        /// <summary>
        /// The identity providers.
        /// </summary>
        IEnumerable<IdentityProviderInfo> ProviderInfos { get; }

        /// <summary>
        /// The provider's universal group (of the settings); with <paramref name="checkExists"/> only when the provider is available.
        /// </summary>
        string GetUniversalGroupName(IdentityProviderInfo providerInfo, bool checkExists);

        /// <summary>
        /// Adds the identity (with its given names) under a new identifier.
        /// </summary>
        void AddTorderelIdentity(TorderelIdentity torderelIdentity);

        /// <summary>
        /// The accounts at the provider.
        /// </summary>
        IList<BaseIdentity> GetBaseIdentities(IdentityProviderInfo providerInfo);

        /// <summary>
        /// Adds an account without identifier; otherwise stores the given attributes of the account.
        /// </summary>
        void SaveBaseIdentity(BaseIdentity baseIdentity);

        void DeleteBaseIdentity(BaseIdentity baseIdentity);

        /// <summary>
        /// The data-centre users, with the names of the TORDEREL identities linked to them.
        /// </summary>
        DataCenterBaseIdentitiesData GetDataCenterBaseIdentities();

        /// <summary>
        /// The administration history of the identity management: one row per entry.
        /// </summary>
        DataSet GetHistoryEntries();
    }
}
