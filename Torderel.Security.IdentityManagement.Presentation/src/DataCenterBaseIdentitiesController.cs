/*
 * Turns the shared data-center identity state into a bindable list of presentation rows and relays
 * the view's selection and commands to the base identities work item. When the Data state changes,
 * BaseIdentitiesStateChanged rebuilds DataCenterUsers in place and fills each row's linked local
 * user name from the display-name dictionary carried in the same state object. Selection comes
 * either from the view or from the BaseIdentitiesSelected state, and either way it goes through
 * the SelectedBaseIdentities setter on to the work item. The grouping, search-editing and
 * view-settings flags are read from and written to State under fixed keys, and the admin protocol
 * controller uses the same key names.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Torderel.Framework.ObjectBuilder;
using Torderel.Framework.PresentationModel;
using Torderel.Framework.StateModel;
using System.Windows.Forms;
using Torderel.Framework.Windows.Controls;
using Torderel.Framework.EventModel;
using Torderel.Arbeitsplatz.Core.Interface.ViewProviders;
using Torderel.Framework.Toolkit;
using Torderel.Security.Iam.InternalContracts;
using Torderel.Framework.ServiceModel;
using Torderel.Security.IdentityManagement.ClientInterfaces;
using Torderel.Security.Iam.Presentation;
using Torderel.Security.IdentityManagement.ClientInterfaces.ContentWorkItems;
using Torderel.Security.IdentityManagement.DataContracts;
using Torderel.Security.IdentityManagement.Presentation.BaseIdentiesLists;
using Torderel.Framework.PresentationStateModel;

namespace Torderel.Security.IdentityManagement.Presentation
{
    /// <summary>
    /// Controller for %BaseIdentityList.
    /// </summary>
    public sealed class DataCenterBaseIdentitiesController : Controller, INotifyPropertyChanged
    {
        #region fields

        /// <summary>
        /// Created empty on first read and afterwards refilled in place rather than replaced, so
        /// bound controls keep the same list instance.
        /// </summary>
        private BindingList<DataCenterUserPresentation> dataCenterUsers;
        /// <summary>
        /// Starts as an empty list, so the getter returns a list before the first selection
        /// arrives; later it holds whatever the view or state delivers, which can be null.
        /// </summary>
        private IList<BaseIdentity> selectedBaseIdentities;
        private IdentityProviderInfos providerInfos;

        #endregion fields


        public DataCenterBaseIdentitiesController()
        {
            Data = new DataCenterBaseIdentitiesData();
            selectedBaseIdentities = new List<BaseIdentity>();
        }

        #region Dependencies

        [Dependency(NotPresentBehavior = NotPresentBehavior.Assert)]
        public IBaseIdentitiesWorkItem BaseIdentitiesWorkItem { get; set; }

        [ServiceDependency]
        public IInternalIdentityManager IdentityManager { get; set; }

        /// <summary>
        /// Fetches provider infos from IdentityManager on the first read and caches them; the
        /// service is called again only while the cached value is null.
        /// </summary>
        private IEnumerable<IdentityProviderInfo> ProviderInfos
        {
            get
            {
                if (providerInfos == null)
                {
                    providerInfos = this.IdentityManager.GetProviderInfos().IdentityProviderInfos;
                }
                return providerInfos;
            }
        }

        #endregion Dependencies

        #region states

        [State("Torderel.Security.IdentityManagement.DataCenterBaseIdentitiesList.Data")]
        public DataCenterBaseIdentitiesData Data { get; private set; }

        /// <summary>
        /// Assigning a new list raises PropertyChanged so bound controls rebind;
        /// BaseIdentitiesStateChanged instead edits the existing list, whose own list-change events
        /// update the grid.
        /// </summary>
        public BindingList<DataCenterUserPresentation> DataCenterUsers
        {
            get
            {
                if (dataCenterUsers == null)
                {
                    // Executed just at view loading time / first time

                    dataCenterUsers = new BindingList<DataCenterUserPresentation>();
                }
                return dataCenterUsers;
            }
            set
            {
                dataCenterUsers = value;
                this.RaisePropertyChanged("DataCenterUsers");
            }
        }

        /// <summary>
        /// Runs on the UI thread because it edits the bound list. A null new value counts as empty
        /// data, so the list ends up cleared. Each base identity becomes one row: three identities,
        /// one of them with a LinkedTo GUID found in the dictionary, give three rows, one with a
        /// linked name.
        /// </summary>
        [StateChanged("Torderel.Security.IdentityManagement.DataCenterBaseIdentitiesList.Data", ThreadOption.UserInterface)]
        public void BaseIdentitiesStateChanged(object sender, StateChangedEventArgs e)
        {
            this.DataCenterUsers.Clear();
            var data = (DataCenterBaseIdentitiesData)e.NewValue ?? new DataCenterBaseIdentitiesData();

            foreach (var baseIdentity in data.BaseIdentities)
            {
                var dataCenterBaseIdentity = DataCenterUserPresentation.Create(baseIdentity);

                // A blank or whitespace LinkedTo means no linked local user, and the row's linked
                // name stays unset.
                if (!string.IsNullOrWhiteSpace(baseIdentity.LinkedTo))
                {
                    string displayName;
                    // LinkedTo must hold a GUID string here; otherwise Guid.Parse throws
                    // FormatException and the list stays partly filled.
                    Guid linkedToUserGuid = Guid.Parse(baseIdentity.LinkedTo);

                    // A GUID that is not in the dictionary leaves the linked name unset instead of
                    // failing.
                    if (data.TorderelUserDisplayNamesWithLinkedDataCenterUser.TryGetValue(linkedToUserGuid, out displayName))
                    {
                        dataCenterBaseIdentity.LinkedTorderelUserDisplayName = displayName;
                    }
                }

                this.DataCenterUsers.Add(dataCenterBaseIdentity);
            }

            // Data is stored only after the rows are built, so it matches the list just shown.
            this.Data = data;
        }

        public IList<BaseIdentity> SelectedBaseIdentities
        {
            get
            {
                return this.selectedBaseIdentities;
            }
            // Each assignment, null included, goes straight on to the work item.
            set
            {
                this.selectedBaseIdentities = value;
                this.BaseIdentitiesWorkItem.SetSelectedBaseIdentities(this.selectedBaseIdentities);
            }
        }

        /// <summary>
        /// Change the view, if the state changed.
        /// </summary>
        /// <param name="sender">Object that raised the event!</param>
        /// <param name="args">Event argument.</param>
        [StateChanged("Torderel.Security.Iam.Presentation.ShowBaseIdentityList.BaseIdentitiesSelected", ThreadOption.UserInterface)]
        public void OnStateChangedSelectedBaseIdentities(object sender, StateChangedEventArgs args)
        {
            // The as-cast gives null when the new value is not a List<BaseIdentity>, for example
            // an array of identities, and that null is then handed to the work item.
            SelectedBaseIdentities = args.NewValue as List<BaseIdentity>;
        }

        /// <summary>
        /// group field for DataCenter BaseIdentities
        /// </summary>
        public bool ViewGroupField
        {
            get
            {
                return (bool)State["Torderel.Security.IdentityManagement.ViewGroupField"];
            }
            set
            {
                State["Torderel.Security.IdentityManagement.ViewGroupField"] = value;
            }
        }

        /// <summary>
        /// edit search field for DataCenter BaseIdentities
        /// </summary>
        public bool EditSearch
        {
            get
            {
                return (bool)State["Torderel.Security.IdentityManagement.EditSearch"];
            }
            set
            {
                State["Torderel.Security.IdentityManagement.EditSearch"] = value;
            }
        }

        /// <summary>
        /// A missing state entry reads as false.
        /// </summary>
        public bool ViewCurrentViewSettings
        {
            get
            {
                object columnFlagObj = State["Torderel.Security.IdentityManagement.ViewCurrentViewSettings"];
                return columnFlagObj == null ? false : (bool)columnFlagObj;
            }
            set
            {
                State["Torderel.Security.IdentityManagement.ViewCurrentViewSettings"] = value;
            }
        }

        #endregion states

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

        #region EventHandling

        /// <summary>
        /// Passes the current selection together with the row count supplied by the view.
        /// </summary>
        internal void ActivateSelectedObject(int rowCount)
        {
            this.BaseIdentitiesWorkItem.ActivateSelectedObject(this.SelectedBaseIdentities, rowCount);
        }

        /// <summary>
        /// The add, edit and delete calls carry no identities; the selection reaches the work item
        /// from this controller only through SelectedBaseIdentities and ActivateSelectedObject.
        /// </summary>
        internal void OnStartAddBaseIdentityWorkItem()
        {
            this.BaseIdentitiesWorkItem.AddBaseIdentity();
        }

        internal void OnStartEditBaseIdentityWorkItem()
        {
            this.BaseIdentitiesWorkItem.EditBaseIdentity();
        }

        internal void OnStartDeleteBaseIdentitiesWorkItem()
        {
            this.BaseIdentitiesWorkItem.DeleteBaseIdentity();
        }

        #endregion EventHandling
    }
}
