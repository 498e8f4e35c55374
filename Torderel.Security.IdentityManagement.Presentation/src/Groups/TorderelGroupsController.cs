/*
 * Keeps a bindable list of group presentations in step with the group data the controller is
 * given. The whole list arrives through the TorderelGroups state and its change handler, which
 * rebuild every entry. Single additions, changes and removals arrive as IAM manager events, which
 * are posted to the synchronization context captured at construction before they touch the list.
 * Selection flows both ways: the view reports it to the work item, and the work item's selection
 * event updates SelectedGroupIdentifier, which raises PropertyChanged. Subscriptions are made in
 * the constructor and undone only in OnTearingDown.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Security;
using System.Threading;
using Torderel.Framework.EventModel;
using Torderel.Framework.ObjectBuilder;
using Torderel.Framework.PresentationModel;
using Torderel.Framework.Security.IdentityManagement;
using Torderel.Framework.StateModel;
using Torderel.Security.Iam.Contracts.Extensions;
using Torderel.Security.IdentityManagement.ClientInterfaces;
using Torderel.Security.IdentityManagement.DataContracts;
using DependencyAttribute = Torderel.Framework.ObjectBuilder.DependencyAttribute;

namespace Torderel.Security.IdentityManagement.Presentation.Groups
{
    public sealed class TorderelGroupsController : Controller, INotifyPropertyChanged, IBuilderAware
    {
        /// <summary>
        /// Captured on the constructing thread, so manager events update the binding list on that
        /// thread rather than on the thread that raised them.
        /// </summary>
        private SynchronizationContext _synchronizationContext;
        /// <summary>
        /// One list instance for the controller's lifetime: its contents are replaced in place, so
        /// a view bound to it keeps the same object.
        /// </summary>
        public readonly BindingList<TorderelGroupPresentation> torderelGroupPresentations = new BindingList<TorderelGroupPresentation>();

        /// <summary>
        /// Groups last assigned through the state; null is accepted and leaves the presentation
        /// list empty.
        /// </summary>
        private IEnumerable<TorderelGroup> _torderelGroups;
        private readonly ITorderelGroupsWorkItem _torderelGroupsWorkItem;
        /// <summary>
        /// Guid.Empty means no group is selected until the view or the work item reports one.
        /// </summary>
        private Guid _selectedGroupIdentifier;

        public TorderelGroupsController(
            [Dependency] ITorderelGroupsWorkItem torderelGroupsWorkItemParam,
            [Dependency] IIamManager iamManager)
        {
            _torderelGroupsWorkItem = torderelGroupsWorkItemParam;
            _selectedGroupIdentifier = Guid.Empty;
            IamManager = iamManager;

            // Must be captured before AttachToEvents runs, because every manager handler posts
            // through it.
            _synchronizationContext = SynchronizationContext.Current;
            AttachToEvents();
        }

        private IIamManager IamManager { get; set; }

        [State(Globals.StateKeys.TorderelGroups.List)]
        public IEnumerable<TorderelGroup> TorderelGroups
        {
            get => _torderelGroups;
            set
            {
                _torderelGroups = value;
                // Each group becomes a new presentation, so three groups give three entries, and
                // all previous entries are dropped.
                var torderelGroupPresentationList = new List<TorderelGroupPresentation>();

                if (_torderelGroups != null)
                {
                    foreach (var torderelGroup in _torderelGroups)
                    {
                        var torderelGroupPresentation = TorderelGroupPresentation.CreateTorderelGroupPresentation(torderelGroup);
                        torderelGroupPresentationList.Add(torderelGroupPresentation);
                    }
                }

                TorderelGroupPresentations = new BindingList<TorderelGroupPresentation>(torderelGroupPresentationList);
            }
        }


        /// <summary>
        /// Handles changes published under the same TorderelGroups key and routes the new value
        /// through the setter, so the list is rebuilt.
        /// </summary>
        [StateChanged(Globals.StateKeys.TorderelGroups.List, ThreadOption.Sender)]
        public void TorderelGroupsStateChanged(object sender, StateChangedEventArgs e)
        {
            TorderelGroups = (IEnumerable<TorderelGroup>)e.NewValue;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Writes the field directly rather than going through the property, so no PropertyChanged
        /// is raised here; the work item receives both the identifier and the row count.
        /// </summary>
        public void SetSelectedGroup(Guid selectedGroupIdentifier, int rowCount)
        {
            _selectedGroupIdentifier = selectedGroupIdentifier;
            _torderelGroupsWorkItem.SetSelectedTorderelGroup(selectedGroupIdentifier, rowCount);
        }

        public Guid SelectedGroupIdentifier
        {
            get { return _selectedGroupIdentifier; }
            set
            {
                // An unchanged value returns early, so PropertyChanged fires only on a real
                // change.
                if (Equals(_selectedGroupIdentifier, value))
                {
                    return;
                }

                _selectedGroupIdentifier = value;
                RaisePropertyChangedEvent(nameof(SelectedGroupIdentifier));
            }
        }

        public BindingList<TorderelGroupPresentation> TorderelGroupPresentations
        {
            get => torderelGroupPresentations;
            private set
            {
                // Clears and refills the existing list instead of replacing it, keeping bindings
                // to it intact.
                torderelGroupPresentations.Clear();
                torderelGroupPresentations.AddRange(value);
            }
        }

        public void OnBuiltUp(string id)
        {
        }

        public void OnTearingDown()
        {
            // Removes every handler that AttachToEvents added, so the manager stops posting
            // updates to this controller.
            DettachFromEvents();
        }

        public bool IsAddTorderelGroupAvailable
        {
            // Evaluated on each read: true only when the effective role flags include
            // TorderelGroupManagement.
            get { return Utils.GetIamRole(false).Effective().HasFlag(IamRole.TorderelGroupManagement); }
        }

        public void StartAddTorderelGroupWorkItem()
        {
            _torderelGroupsWorkItem.AddGroup();
        }

        /// <summary>
        /// Rebuilds the entries from the work item's groups rather than from _torderelGroups.
        /// </summary>
        public void UpdateTorderelGroupsPresentations()
        {
            TorderelGroupPresentations.Clear();
            foreach (var torderelGroup in _torderelGroupsWorkItem.TorderelGroups)
            {
                TorderelGroupPresentations.Add(TorderelGroupPresentation.CreateTorderelGroupPresentation(torderelGroup));
            }
        }

        private void OnTorderelGroupsWorkItemSelectedGroupIdentifierChanged(object sender, Guid changedSelectedGroupIdentifier)
        {
            // Goes through the property so the view hears about selections made outside it.
            SelectedGroupIdentifier = changedSelectedGroupIdentifier;
        }

        private void AddTorderelGroupToPresentationBindingList(TorderelGroup addedTorderelGroup)
        {
            // Appends a new entry without checking for an existing one, so a repeated add event
            // for the same group gives two entries.
            var addedTorderelGroupPresentation = TorderelGroupPresentation.CreateTorderelGroupPresentation(addedTorderelGroup);
            TorderelGroupPresentations.Add(addedTorderelGroupPresentation);
        }

        private void ChangeTorderelGroupOnPresentationBindingList(TorderelGroup changedTorderelGroup)
        {
            // Only a group that is already listed is replaced; a change for an unknown identifier
            // is ignored.
            var tempPresentation = TorderelGroupPresentations.FirstOrDefault(pres => pres.Identifier == changedTorderelGroup.Identifier);
            if (tempPresentation != null)
            {
                var index = IndexOfPresentation(changedTorderelGroup.Identifier);
                if (index >= 0)
                {
                    var changedTorderelGroupPresentation = TorderelGroupPresentation.CreateTorderelGroupPresentation(changedTorderelGroup);
                    // Replacing by index keeps the entry at its position in the list.
                    TorderelGroupPresentations[index] = changedTorderelGroupPresentation;
                }
            }
        }

        private void RemoveTorderelGroupFromPresentationBindingList(Guid removedTorderelGroupIdentifier)
        {
            // Presentation identifiers are strings, so the Guid is turned back into text for
            // comparison; every matching entry is removed.
            TorderelGroupPresentations.RemoveAll(pres => pres.Identifier == removedTorderelGroupIdentifier.ToString());
        }

        private int IndexOfPresentation(string groupId)
        {
            // Scans from the start and returns the first position whose identifier equals groupId
            // by ordinal comparison.
            for (var i = 0; i <= TorderelGroupPresentations.Count; i++)
            {
                if (string.Equals(TorderelGroupPresentations[i].Identifier, groupId))
                {
                    return i;
                }
            }

            return -1;
        }

        #region Attach & Detach to Events

        private void AttachToEvents()
        {
            _torderelGroupsWorkItem.OnSelectedGroupIdentifierChanged += OnTorderelGroupsWorkItemSelectedGroupIdentifierChanged;
            IamManager.TorderelGroupAdded += IamManagerTorderelGroupAdded;
            IamManager.TorderelGroupChanged += IamManagerTorderelGroupChanged;
            IamManager.TorderelGroupRemoved += IamManagerTorderelGroupRemoved;
        }

        private void IamManagerTorderelGroupAdded(object sender, DataEventArgs<TorderelGroup> e)
        {
            // Post queues the work on the captured context and returns without waiting, passing
            // the group as the callback's state object.
            _synchronizationContext.Post(
                torderelGroupObject => AddTorderelGroupToPresentationBindingList((TorderelGroup)torderelGroupObject),
                e.Data);
        }

        private void IamManagerTorderelGroupChanged(object sender, DataEventArgs<TorderelGroup> e)
        {
            _synchronizationContext.Post(
                torderelGroupObject => ChangeTorderelGroupOnPresentationBindingList((TorderelGroup)torderelGroupObject),
                e.Data);
        }

        private void IamManagerTorderelGroupRemoved(object sender, DataEventArgs<TorderelGroup> e)
        {
            _synchronizationContext.Post(
                torderelGroupObject =>
                    {
                        var torderelGroup = (TorderelGroup)torderelGroupObject;
                        // The group's string identifier is parsed as a Guid inside the posted
                        // callback, so an identifier that is not a Guid throws there.
                        var removedTorderelGroupIdentifier = Guid.Parse(torderelGroup.Identifier);
                        RemoveTorderelGroupFromPresentationBindingList(removedTorderelGroupIdentifier);
                    },
                e.Data);
        }

        private void DettachFromEvents()
        {
            _torderelGroupsWorkItem.OnSelectedGroupIdentifierChanged -= OnTorderelGroupsWorkItemSelectedGroupIdentifierChanged;
            IamManager.TorderelGroupAdded -= IamManagerTorderelGroupAdded;
            IamManager.TorderelGroupChanged -= IamManagerTorderelGroupChanged;
            IamManager.TorderelGroupRemoved -= IamManagerTorderelGroupRemoved;
        }

        #endregion Attach & Detach to Events

        private void RaisePropertyChangedEvent([CallerMemberName] string propertyName = "")
        {
            // CallerMemberName supplies the calling member's name when none is passed, and nothing
            // happens when no handler is attached.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
