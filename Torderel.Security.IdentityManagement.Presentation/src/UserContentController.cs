/*
 * Keeps the user list's view flags in step with shared work-item state and with the main work
 * item, and passes user actions on. Setting the loading flag raises PropertyChanged. Setting the
 * grouping or search-edit flag pushes the value into MainWorkItem instead. Incoming state-change
 * notices write the backing fields directly and raise PropertyChanged, so bound controls refresh
 * without the value being sent back to MainWorkItem. View-settings and grid-focus values live only
 * in the controller's State. Add and edit run named actions, and selection and reload calls go
 * straight to MainWorkItem.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Torderel.Arbeitsplatz.Presentation.Common;
using Torderel.Framework.ActionModel;
using Torderel.Framework.EventModel;
using Torderel.Framework.ObjectBuilder;
using Torderel.Framework.PresentationModel;
using Torderel.Framework.PresentationModel.SmartParts;
using Torderel.Framework.ServiceModel;
using Torderel.Framework.StateModel;
using Torderel.Framework.WorkItemModel;
using Torderel.Security.IdentityManagement.ClientInterfaces.ContentWorkItems;
using System.Collections.Generic;

namespace Torderel.Security.IdentityManagement.Presentation
{
    public sealed class UserContentController : Controller, INotifyPropertyChanged
    {
        private ISmartPartManager smartPartManager;
        private bool loadingTorderelIdentitiesInProgress = false;
        private bool viewGroupField = false;
        private bool editSearch = false;

        public event PropertyChangedEventHandler PropertyChanged;

        [EventPublication("Torderel.Security.IdentityManagement.MdiActivated", PublicationScope.WorkItem)]
        public event EventHandler MdiActivated;
        /// <summary>
        /// Publishes to work-item-scoped subscribers and does nothing when no handler is attached.
        /// </summary>
        internal void RaiseMdiActivated()
        {
            MdiActivated?.Invoke(this, EventArgs.Empty);
        }

        [Dependency(NotPresentBehavior = NotPresentBehavior.CreateNew)]
        public IMainWorkItem MainWorkItem { get; set; }

        [State("Torderel.Security.IdentityManagement.LoadingTorderelIdentitiesInProgress")]
        public bool LoadingTorderelIdentitiesInProgress
        {
            get
            {
                return loadingTorderelIdentitiesInProgress;
            }
            set
            {
                loadingTorderelIdentitiesInProgress = value;
                // Unlike the grouping and search-edit setters, this raises PropertyChanged on
                // every assignment, even when the value is unchanged.
                this.RaisePropertyChanged("LoadingTorderelIdentitiesInProgress");
            }
        }

        [StateChanged("Torderel.Security.IdentityManagement.LoadingTorderelIdentitiesInProgress", ThreadOption.Publisher)]
        public void OnLoadingTorderelIdentitiesInProgressStateChanged(object sender, StateChangedEventArgs e)
        {
            // A null NewValue is ignored, so the flag keeps its last value. This handler asks for
            // the publisher's thread, while the other two handlers ask for the user-interface
            // thread.
            if (e.NewValue != null)
            {
                this.LoadingTorderelIdentitiesInProgress = (bool)e.NewValue;
            }
        }

        [ServiceDependency]
        public IActionManager ActionManager { get; set; }

        public ISmartPartManager SmartPartManager
        {
            get
            {
                // Fetched on first use and cached. While the field is still null, each access
                // queries the work item's services again.
                if (smartPartManager == null)
                {
                    smartPartManager = WorkItem.Services.Get<ISmartPartManager>();
                }
                return smartPartManager;
            }
        }

        [State("Torderel.Security.IdentityManagement.ViewGroupField")]
        public bool ViewGroupField
        {
            get
            {
                return this.viewGroupField;
            }
            set
            {
                this.viewGroupField = value;
                // Does not raise PropertyChanged. Bound controls hear about this change only
                // through a later state-change notice.
                this.MainWorkItem.ViewGroupField = this.viewGroupField;
            }
        }

        [StateChanged("Torderel.Security.IdentityManagement.ViewGroupField", ThreadOption.UserInterface)]
        public void OnViewGroupFieldStateChanged(object sender, StateChangedEventArgs e)
        {
            // Equal values are skipped: with the field true and NewValue true, nothing is raised.
            // A NewValue that is not a bool makes the cast throw.
            if (e.NewValue != null && viewGroupField != (bool)e.NewValue)
            {
                // Writes the field rather than the property, so MainWorkItem is not told again
                // about a change that came in from state.
                this.viewGroupField = (bool)e.NewValue;
                this.RaisePropertyChanged("ViewGroupField");
            }
        }

        [State("Torderel.Security.IdentityManagement.EditSearch")]
        public bool EditSearch
        {
            get
            {
                return this.editSearch;
            }
            set
            {
                this.editSearch = value;
                this.MainWorkItem.EditSearch = this.editSearch;
            }
        }

        [StateChanged("Torderel.Security.IdentityManagement.EditSearch", ThreadOption.UserInterface)]
        public void OnEditSearchStateChanged(object sender, StateChangedEventArgs e)
        {
            // Same guard as the grouping handler: null and unchanged values raise nothing.
            if (e.NewValue != null && editSearch != (bool)e.NewValue)
            {
                this.editSearch = (bool)e.NewValue;
                this.RaisePropertyChanged("EditSearch");
            }
        }

        private void RaisePropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public bool ViewCurrentViewSettings
        {
            get
            {
                // No backing field is kept. An entry that has never been set reads as null and is
                // reported as false.
                Object obj = this.State["Torderel.Security.IdentityManagement.ViewCurrentViewSettings"];
                return obj != null ? (bool)obj : false;
            }
            set
            {
                this.State["Torderel.Security.IdentityManagement.ViewCurrentViewSettings"] = value;
            }
        }

        internal bool GridHasFocus
        {
            set
            {
                // Write-only; the assignment is skipped entirely while State is null.
                if (this.State != null)
                {
                    this.State["Torderel.Security.IdentityManagement.ContentView.GridHasFocus"] = value;
                }
            }
        }

        internal void AddTorderelIdentity()
        {
            var action = this.ActionManager.GetAction("File.New");
            // If no action is registered under this name, the call silently does nothing.
            if (action != null)
            {
                action.Execute();
            }
        }

        internal void EditTorderelIdentity()
        {
            var action = this.ActionManager.GetAction("Edit.EditEntry");
            if (action != null)
            {
                action.Execute();
            }
        }

        internal void ActivateSelectedObject(IList<string> selectedTorderelIdentities, int rowCount)
        {
            // The selection list and row count are handed on unchanged; any checks on them are
            // left to MainWorkItem.
            this.MainWorkItem.ActivateSelectedObject(selectedTorderelIdentities, rowCount);
        }

        internal void ReloadTorderelIdentity(string identifier)
        {
            this.MainWorkItem.ReloadTorderelIdentity(identifier);
        }
    }
}
