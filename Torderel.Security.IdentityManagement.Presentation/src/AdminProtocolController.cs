/*
 * Backs the administration history view. It receives the loaded history entries as a DataSet from
 * shared state, keeps the grouping and search-editing flags in step between state, the view and
 * the admin protocol work item, and forwards row activation to that work item. Flag changes made
 * through the properties are pushed to the work item. Flag changes that arrive from state only
 * update the backing field and notify bindings. The controller disposes the DataSet it holds when
 * it is disposed.
 */
using System;
using System.ComponentModel;
using System.Data;
using Torderel.Framework.EventModel;
using Torderel.Framework.ObjectBuilder;
using Torderel.Framework.PresentationModel;
using Torderel.Framework.PresentationModel.SmartParts;
using Torderel.Framework.StateModel;
using Torderel.Framework.WorkItemModel;
using Torderel.Security.IdentityManagement.ClientInterfaces;

namespace Torderel.Security.IdentityManagement.Presentation
{
    /// <summary>
    /// Controller for AdminProtocolList.
    /// </summary>
    public sealed class AdminProtocolController : Controller, INotifyPropertyChanged, IBuilderAware, IDisposable
    {
        #region Member variables

        private ISmartPartManager smartPartManager;
        private bool isDisposed;

        #endregion Member variables

        #region Dependencies

        [Dependency(NotPresentBehavior = NotPresentBehavior.Assert)]
        public IAdminProtocolWorkItem AdminProtocolWorkItem { get; set; }

        /// <summary>
        /// Reads the entry count from state; a missing or non-int value is reset to 0 in state and
        /// returned as 0. For example, a boxed long 5 fails the int test and becomes 0.
        /// </summary>
        public int HistoryEntriesCount
        {
            get
            {
                object historyEntriesCount = this.State["Torderel.Security.IdentityManagement.AdminProtocolView.HistoryEntriesCount"];
                if (historyEntriesCount == null || !(historyEntriesCount is int))
                {
                    this.State["Torderel.Security.IdentityManagement.AdminProtocolView.HistoryEntriesCount"] = 0;
                    historyEntriesCount = 0;
                }
                return (int)historyEntriesCount;
            }
            set
            {
                this.State["Torderel.Security.IdentityManagement.AdminProtocolView.HistoryEntriesCount"] = value;
            }
        }

        /// <summary>
        /// Looked up from the work item's services on first use and cached after that; WorkItem
        /// must be a WorkItem instance for the cast to succeed.
        /// </summary>
        public ISmartPartManager SmartPartManager
        {
            get
            {
                return this.smartPartManager ??
                       (this.smartPartManager = ((WorkItem)this.WorkItem).Services.Get<ISmartPartManager>());
            }
        }

        #endregion Dependencies

        #region States

        private bool viewGroupField = false;

        /// <summary>
        /// group field for history list
        /// </summary>
        [State("Torderel.Security.IdentityManagement.ViewGroupField")]
        public bool ViewGroupField
        {
            get
            {
                return this.viewGroupField;
            }
            // The setter forwards each value to the work item.
            set
            {
                this.viewGroupField = value;
                this.AdminProtocolWorkItem.ViewGroupField = this.viewGroupField;
            }
        }

        /// <summary>
        /// Change the ViewGroupField, if the state changed.
        /// </summary>
        /// <param name="sender">Object that raised the event!</param>
        /// <param name="e">Event argument.</param>
        [StateChanged("Torderel.Security.IdentityManagement.ViewGroupField", ThreadOption.UserInterface)]
        public void OnViewGroupFieldStateChanged(object sender, StateChangedEventArgs e)
        {
            // A null new value is ignored. The field is written directly instead of through the
            // setter, so a change that comes from state is not sent back to the work item.
            // PropertyChanged fires only on a real change: true arriving while the field is
            // already true does nothing.
            if (e.NewValue != null && this.viewGroupField != (bool)e.NewValue)
            {
                this.viewGroupField = (bool)e.NewValue;
                this.RaisePropertyChanged("ViewGroupField");
            }
        }

        private bool editSearch = false;

        /// <summary>
        /// edit search field for history list
        /// </summary>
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
                this.AdminProtocolWorkItem.EditSearch = this.editSearch;
            }
        }

        /// <summary>
        /// Change the EditSearch, if the state changed.
        /// </summary>
        /// <param name="sender">Object that raised the event!</param>
        /// <param name="e">Event argument.</param>
        [StateChanged("Torderel.Security.IdentityManagement.EditSearch", ThreadOption.UserInterface)]
        public void OnEditSearchStateChanged(object sender, StateChangedEventArgs e)
        {
            // Same rule as for the grouping flag: null or unchanged values are ignored, and the
            // work item is not called.
            if (e.NewValue != null && this.editSearch != (bool)e.NewValue)
            {
                this.editSearch = (bool)e.NewValue;
                this.RaisePropertyChanged("EditSearch");
            }
        }

        /// <summary>
        /// A missing state entry reads as false; the data-center identities controller uses the
        /// same key.
        /// </summary>
        public bool ViewCurrentViewSettings
        {
            get
            {
                object columnFlagObj = this.State["Torderel.Security.IdentityManagement.ViewCurrentViewSettings"];
                return columnFlagObj == null ? false : (bool)columnFlagObj;
            }
            set
            {
                this.State["Torderel.Security.IdentityManagement.ViewCurrentViewSettings"] = value;
            }
        }

        /// <summary>
        /// Holds the most recently loaded history entries and is disposed together with this
        /// controller.
        /// </summary>
        private DataSet dataSet;

        [State("Torderel.Security.IdentityManagement.AdminProtocolView.HistoryEntriesLoaded")]
        public DataSet DataSet
        {
            get
            {
                return this.dataSet;
            }
            set
            {
                this.dataSet = value;
            }
        }

        /// <summary>
        /// Change the activation state of this view (and tabs), if the state changed.
        /// </summary>
        /// <param name="sender">Object that raised the event!</param>
        /// <param name="e">Event argument.</param>
        [StateChanged("Torderel.Security.IdentityManagement.AdminProtocolView.HistoryEntriesLoaded", ThreadOption.UserInterface)]
        public void OnHistoryEntriesLoaded(object sender, StateChangedEventArgs e)
        {
            // Runs on the UI thread because the PropertyChanged it raises drives bound controls. A
            // null new value clears the data set, and a value of another type makes the cast throw
            // InvalidCastException.
            this.DataSet = (DataSet)e.NewValue;
            this.RaisePropertyChanged("DataSet");
        }

        #endregion States

        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        private void RaisePropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion INotifyPropertyChanged

        #region IBuilderAware

        /// <summary>
        /// Required by IBuilderAware; building up and tearing down need no work here.
        /// </summary>
        public void OnBuiltUp(string id)
        {
            // no action
        }

        public void OnTearingDown()
        {
            // no action
        }

        #endregion IBuilderAware

        #region IDisposable

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Only the disposing path releases anything, and isDisposed makes repeated Dispose calls
        /// return without disposing the DataSet again.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (disposing && !this.isDisposed)
            {
                if (this.dataSet != null) this.dataSet.Dispose();

                this.isDisposed = true;
            }
        }

        #endregion IDisposable

        #region EventHandling

        /// <summary>
        /// No selection or row data is passed; the work item receives only the call.
        /// </summary>
        internal void ActivateSelectedObject()
        {
            this.AdminProtocolWorkItem.ActivateSelectedObject();
        }

        #endregion EventHandling
    }
}
