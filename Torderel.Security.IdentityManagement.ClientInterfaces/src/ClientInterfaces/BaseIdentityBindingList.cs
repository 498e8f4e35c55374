/*
 * Keeps two collections in step: the raw BaseIdentity list passed in by the caller, and the
 * BindingList of BaseIdentityPresentation rows that a grid binds to. The constructor builds one
 * row per identity, and each row gets its own copy of the identity columns. AddBaseIdentity,
 * UpdateBaseIdentity and RemoveBaseIdentity change both collections, so bound controls receive
 * ListChanged events. An entry matches when its identifier is equal (ordinal) and its provider
 * endpoint is equal ignoring case. The plain Add, AddNew and Remove on this type throw, so every
 * change goes through the identity methods.
 */
namespace Torderel.Security.IdentityManagement.ClientInterfaces
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Linq;
    using Torderel.Framework.Diagnostics;
    using Torderel.Framework.ResourceDataModel;
    using Torderel.Framework.Security.IdentityManagement;
    using Torderel.Framework.WorkItemModel;
    using Torderel.Security.IdentityManagement.DataContracts;

    /// <summary>
    /// The identity binding list.
    /// </summary>
    public sealed class BaseIdentityBindingList : BindingList<BaseIdentityPresentation>
    {
        #region Fields

        /// <summary>
        /// The base identities list.
        /// </summary>
        private readonly IList<BaseIdentity> baseIdentitiesList;

        /// <summary>
        /// Columns copied into every row this list creates, both in the constructor and in
        /// AddBaseIdentity, so all rows expose the same column set.
        /// </summary>
        private readonly IList<IdentityColumn> identityColumns;

        /// <summary>
        /// The resource data manager.
        /// </summary>
        private IResourceDataManager resourceDataManager;

        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the <see cref="BaseIdentityBindingList"/>
        /// class.
        /// </summary>
        /// <param name="ownerWorkItem">The owner work item.</param>
        /// <param name="baseIdentities">The base identities.</param>
        /// <param name="identityColumns">The identity columns.</param>
        public BaseIdentityBindingList(
            WorkItem ownerWorkItem,
            IList<BaseIdentity> baseIdentities,
            IList<IdentityColumn> identityColumns)
        {
            Guard.ArgumentNotNull(ownerWorkItem, "ownerWorkItem");
            Guard.ArgumentNotNull(identityColumns, "identityColumns");

            this.OwnerWorkItem = ownerWorkItem;
            this.identityColumns = identityColumns;

            // Only the reference is stored, not a copy. Later add, update and remove calls
            // therefore change the caller's list as well, and BaseIdentities exposes that same
            // list.
            this.baseIdentitiesList = baseIdentities;

            foreach (var baseIdentity in this.baseIdentitiesList)
            {
                // The base AddNew is called because this type hides AddNew with a version that
                // throws. BindingList creates the item and appends it as a pending new item, and
                // EndNew then commits it so that a later CancelNew cannot discard it.
                var newItem = base.AddNew();
                if (newItem != null)
                {
                    newItem.OwnerWorkItem = ownerWorkItem;
                    // Cleared before copying, so the row holds exactly this list's columns and
                    // nothing it held before.
                    newItem.IdentityColumns.Clear();
                    foreach (var identityColumn in identityColumns)
                    {
                        newItem.IdentityColumns.Add(identityColumn);
                    }

                    // The row takes its displayed values from the identity only after its columns
                    // are in place.
                    newItem.FillItemFromBaseIdentity(baseIdentity);
                    this.EndNew(this.IndexOf(newItem));
                }
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the owner work item.
        /// </summary>
        private WorkItem OwnerWorkItem { get; set; }

        /// <summary>
        /// Gets the base identities list.
        /// </summary>
        public ReadOnlyCollection<BaseIdentity> BaseIdentities
        {
            get
            {
                // ReadOnlyCollection wraps the live list without copying it. The view shows later
                // adds and removals, but callers cannot change the list through it.
                return new ReadOnlyCollection<BaseIdentity>(this.baseIdentitiesList);
            }
        }

        /// <summary>
        /// Gets the resource data manager.
        /// </summary>
        public IResourceDataManager ResourceDataManager
        {
            get
            {
                // Resolved from the owner work item's services on first use and then cached. A
                // null result is not cached, so the lookup repeats on every read until a service
                // is found.
                return this.resourceDataManager
                       ?? (this.resourceDataManager =
                               this.OwnerWorkItem.Services.Get<IResourceDataManager>());
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Gets the item index from base identity.
        /// </summary>
        /// <param name="baseIdentity">The base
        /// identity.</param>
        /// <returns>
        /// Returns -1 if there is no item index
        /// for given BaseIdentity.
        /// </returns>
        private int GetItemIndexFromBaseIdentity(BaseIdentity baseIdentity)
        {
            // Linear search over the rows that returns the first match, or -1. One identifier
            // under two different endpoints counts as two separate entries.
            var index = -1;
            Guard.ArgumentNotNull(baseIdentity, "baseIdentity");
            // When Utils.GetOldNukoKennung returns a value, that value is matched instead of the
            // identity's own Identifier. A null result falls back to Identifier.
            var identifier = Utils.GetOldNukoKennung(baseIdentity) ?? baseIdentity.Identifier;
            foreach (var item in this.Items)
            {
                if (string.Equals(item.Identifier, identifier)
                    && item.BaseIdentity.ProviderIdentifier.ProviderEndpoint.Equals(
                        baseIdentity.ProviderIdentifier.ProviderEndpoint,
                        StringComparison.OrdinalIgnoreCase))
                {
                    index = this.IndexOf(item);
                    break;
                }
            }

            return index;
        }

        /// <summary>
        /// Gets the item insert index from base identity.
        /// </summary>
        /// <param name="baseIdentity">The base
        /// identity.</param>
        /// <returns>
        /// Returns -1 if there is no item insert index
        /// for given BaseIdentity.
        /// </returns>
        private int GetItemInsertIndexFromBaseIdentity(BaseIdentity baseIdentity)
        {
            // Finds where a new row goes: before the first row of the same endpoint whose
            // Identifier sorts after the new one ordinally. With rows 'anna' and 'carl' on one
            // endpoint and a new 'bert', CompareOrdinal('anna','bert') < 0 and
            // CompareOrdinal('carl','bert') > 0, so the result is 1. A result of -1 means append.
            // Unlike the lookups, this compares the plain Identifier.
            var index = -1;
            Guard.ArgumentNotNull(baseIdentity, "baseIdentity");
            foreach (var item in this.Items)
            {
                if (string.CompareOrdinal(item.Identifier, baseIdentity.Identifier) > 0
                    && item.BaseIdentity.ProviderIdentifier.ProviderEndpoint.Equals(
                        baseIdentity.ProviderIdentifier.ProviderEndpoint,
                        StringComparison.OrdinalIgnoreCase))
                {
                    index = this.IndexOf(item);
                    break;
                }
            }

            return index;
        }

        /// <summary>
        /// Gets the base identity index from baseidentity.
        /// </summary>
        /// <param name="baseIdentity">The
        /// baseidentity.</param>
        /// <returns>
        /// Returns -1 if there is no item index
        /// for given BaseIdentity.
        /// </returns>
        private int GetBaseIdentityIndexFromBaseidentity(BaseIdentity baseIdentity)
        {
            // Same match rule as GetItemIndexFromBaseIdentity, but applied to the raw list. The
            // order of that list can differ from the order of the rows, so this index is valid
            // only for baseIdentitiesList.
            var index = -1;
            Guard.ArgumentNotNull(baseIdentity, "baseIdentity");
            var identifier = Utils.GetOldNukoKennung(baseIdentity) ?? baseIdentity.Identifier;
            foreach (var item in this.baseIdentitiesList)
            {
                if (string.Equals(item.Identifier, identifier)
                    && item.ProviderIdentifier.ProviderEndpoint.Equals(
                        baseIdentity.ProviderIdentifier.ProviderEndpoint,
                        StringComparison.OrdinalIgnoreCase))
                {
                    index = this.baseIdentitiesList.IndexOf(item);
                    break;
                }
            }

            return index;
        }

        /// <summary>
        /// Check identity for changes in properties having set in
        /// the identity columns.
        /// </summary>
        /// <param name="baseIdentity">The
        /// baseIdentity.</param>
        /// <returns>
        /// Returns true if changes does exists else false.
        /// </returns>
        public bool HasChanges(BaseIdentity baseIdentity)
        {
            Guard.ArgumentNotNull(baseIdentity, "baseIdentity");
            var index = this.GetBaseIdentityIndexFromBaseidentity(baseIdentity);
            // An identity not yet stored counts as changed.
            if (index == -1)
            {
                return true;
            }

            // For a stored identity, the result is true when LinkedTo differs (ordinal comparison)
            // or when BaseIdentity.HasChanges reports a difference.
            return !string.Equals(
                       this.baseIdentitiesList[index].LinkedTo,
                       baseIdentity.LinkedTo)
                   || BaseIdentity.HasChanges(this.baseIdentitiesList[index], baseIdentity, false);
        }

        /// <summary>
        /// Adds the base identity.
        /// </summary>
        /// <param name="baseIdentity">The
        /// baseIdentity.</param>
        public void AddBaseIdentity(BaseIdentity baseIdentity)
        {
            Guard.ArgumentNotNull(baseIdentity, "baseIdentity");
            // Whether the identity is present is judged by the raw list. A known identity is
            // routed to UpdateBaseIdentity instead of being added as a duplicate row.
            if (this.GetBaseIdentityIndexFromBaseidentity(baseIdentity) == -1)
            {
                var itemInsertIndex = this.GetItemInsertIndexFromBaseIdentity(baseIdentity);
                lock (this.Items)
                {
                    // No later row exists on the same endpoint, so the row is appended through the
                    // same base AddNew/EndNew path the constructor uses.
                    if (itemInsertIndex == -1)
                    {
                        var newItem = base.AddNew();
                        if (newItem != null)
                        {
                            newItem.OwnerWorkItem = this.OwnerWorkItem;
                            newItem.IdentityColumns.Clear();
                            foreach (var identityColumn in this.identityColumns)
                            {
                                newItem.IdentityColumns.Add(identityColumn);
                            }

                            newItem.FillItemFromBaseIdentity(baseIdentity);
                            this.EndNew(this.IndexOf(newItem));
                        }
                    }
                    else
                    {
                        // Inserting in the middle of the list goes through InsertItem, which
                        // raises ListChanged with ItemAdded at that position.
                        var newItem = new BaseIdentityPresentation(this.OwnerWorkItem, this.identityColumns);
                        newItem.FillItemFromBaseIdentity(baseIdentity);
                        this.InsertItem(itemInsertIndex, newItem);
                    }
                }

                lock (this.baseIdentitiesList)
                {
                    // The raw list is always appended at the end, wherever the row was inserted,
                    // so positions in the two collections do not correspond.
                    this.baseIdentitiesList.Add(baseIdentity);
                }
            }
            else
            {
                this.UpdateBaseIdentity(baseIdentity);
            }
        }

        /// <summary>
        /// Updates the base identity.
        /// </summary>
        /// <param name="baseIdentity">The
        /// base identity.</param>
        /// <returns>
        /// Returns true if base identity found and updated
        /// in list else false.
        /// </returns>
        public bool UpdateBaseIdentity(BaseIdentity baseIdentity)
        {
            Guard.ArgumentNotNull(baseIdentity, "baseIdentity");
            // The stored identity is replaced first. If it is not stored, neither collection
            // changes and the method returns false.
            var index = this.GetBaseIdentityIndexFromBaseidentity(baseIdentity);
            if (index > -1)
            {
                lock (this.baseIdentitiesList)
                {
                    this.baseIdentitiesList[index] = baseIdentity;
                }
            }
            else
            {
                return false;
            }

            // The matching row is refilled in place from the new data. If the raw list held the
            // identity but no row matches, the raw entry has already been replaced and the result
            // is still false.
            index = this.GetItemIndexFromBaseIdentity(baseIdentity);
            if (index > -1)
            {
                lock (this.Items)
                {
                    this.Items[index].FillItemFromBaseIdentity(baseIdentity);
                }
            }
            else
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Removes the base identity.
        /// </summary>
        /// <param name="baseIdentity">The base identity.</param>
        public void RemoveBaseIdentity(BaseIdentity baseIdentity)
        {
            Guard.ArgumentNotNull(baseIdentity, "baseIdentity");
            // Each collection is cleaned independently, so an identity found in only one of them
            // is still removed from that one. An unknown identity changes nothing.
            var index = this.GetBaseIdentityIndexFromBaseidentity(baseIdentity);
            if (index > -1)
            {
                lock (this.baseIdentitiesList)
                {
                    this.baseIdentitiesList.RemoveAt(index);
                }
            }

            index = this.GetItemIndexFromBaseIdentity(baseIdentity);
            if (index > -1)
            {
                lock (this.Items)
                {
                    // RemoveItem raises ListChanged with ItemDeleted for bound controls.
                    this.RemoveItem(index);
                }
            }
        }

        /// <summary>
        /// Removes the base identites.
        /// </summary>
        /// <param name="baseIdentities">
        /// The base identities.
        /// </param>
        public void RemoveBaseIdentites(IEnumerable<BaseIdentity> baseIdentities)
        {
            Guard.ArgumentNotNull(baseIdentities, "baseIdentities");
            foreach (var baseIdentity in baseIdentities)
            {
                this.RemoveBaseIdentity(baseIdentity);
            }
        }

        /// <summary>
        /// Clears this instance.
        /// </summary>
        public void Clear()
        {
            // The raw list is emptied along with the rows, so both stay in step; base.Clear raises
            // a Reset notification.
            this.baseIdentitiesList.Clear();
            base.Clear();
        }

        /// <summary>
        /// Adds the specified base identity presentation.
        /// </summary>
        /// <param name="baseIdentityPresentation">The
        /// base identity presentation.</param>
        /// <exception cref="System.NotImplementedException">The <see cref="BaseIdentityBindingList"/>
        /// class does not support add.</exception>
        public new void Add(BaseIdentityPresentation baseIdentityPresentation)
        {
            // Calls through this type throw. Rows enter through AddBaseIdentity, which also
            // records the identity in the raw list.
            throw new NotImplementedException();
        }

        /// <summary>
        /// Adds a new item to the end of the collection.
        /// </summary>
        /// <exception cref="System.NotImplementedException">The <see cref="BaseIdentityBindingList"/>
        /// class does not support add.</exception>
        /// <returns>
        /// The item added to the list.
        /// </returns>
        public new BaseIdentityPresentation AddNew()
        {
            // Calls through this type throw. The constructor and AddBaseIdentity reach
            // BindingList's AddNew through base.
            throw new NotImplementedException();
        }

        /// <summary>
        /// Removes the specified base identity presentation.
        /// </summary>
        /// <param name="baseIdentityPresentation">The
        /// base identity presentation.</param>
        /// <exception cref="System.NotImplementedException">The <see cref="BaseIdentityBindingList" /> class does not support remove.</exception>
        public new void Remove(BaseIdentityPresentation baseIdentityPresentation)
        {
            // Calls through this type throw. Removal goes through RemoveBaseIdentity, which drops
            // the raw entry as well as the row.
            throw new NotImplementedException();
        }

        #endregion
    }
}
