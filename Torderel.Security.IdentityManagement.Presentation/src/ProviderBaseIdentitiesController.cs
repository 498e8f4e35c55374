/*
 * Keeps a list view of base identities in step with shared state entries. Each state-changed
 * handler assigns the new value to its property, and most of them run on the user-interface
 * thread. Setting the loaded providers adds provider-specific columns and provider infos to the
 * shared event-args object, then raises PropertyChanged so a bound view can refresh. Selection
 * changes and the add, edit, delete, activate and grid-focus calls go to the injected work item,
 * so that work item must be present before any of them is used. The Boolean view flags read and
 * write the state store directly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Runtime.CompilerServices;

using Torderel.Framework.Windows.Controls;
using Torderel.Framework.PresentationModel;
using Torderel.Framework.Security.IdentityManagement;
using Torderel.Framework.StateModel;
using Torderel.Framework.EventModel;
using Torderel.Framework.ServiceModel;
using Torderel.Framework.ObjectBuilder;

using Torderel.Security.IdentityManagement.ClientInterfaces.ContentWorkItems;
using Torderel.Security.IdentityManagement.ClientInterfaces;
using Torderel.Security.IdentityManagement.DataContracts;
using Torderel.Security.Iam.InternalContracts;
using Infragistics.Win.UltraWinGrid;
using DependencyAttribute = Torderel.Framework.ObjectBuilder.DependencyAttribute;

namespace Torderel.Security.IdentityManagement.Presentation
{
    /// <summary>
    /// Controller für die Liste der Basis-Identitäten
    /// </summary>
    public sealed class ProviderBaseIdentitiesController : Controller, INotifyPropertyChanged
    {
        #region Attributes
        /// <summary>
        /// The setter replaces a null value with an empty list, so this field never holds null.
        /// </summary>
        private IList<BaseIdentity> baseIdentities;
        /// <summary>
        /// The setter stores the value as given, so a state change with a null value leaves this
        /// field null.
        /// </summary>
        private IList<IdentityProviderInfo> loadedProviders;
        private IList<BaseIdentity> selectedBaseIdentities;
        /// <summary>
        /// Columns build up inside this object's ShowBaseIdentityListArguments as providers are
        /// loaded; its provider infos hold the providers of the latest load.
        /// </summary>
        private GetBaseIdentityEventArgs getBaseIdentityEventArgs;
        #endregion

        #region Constructor

        /// <summary>
        /// Konstruktor
        /// </summary>
        public ProviderBaseIdentitiesController()
        {
           // Every field starts non-null so that the getters and AddProviderSpecificColumn work
           // before any state value arrives.
           loadedProviders = new List<IdentityProviderInfo>();
           baseIdentities = new List<BaseIdentity>();
           selectedBaseIdentities = new List<BaseIdentity>();
           getBaseIdentityEventArgs = new GetBaseIdentityEventArgs();
        }
        #endregion

        #region Workitems
        /// <summary>
        /// Workitem
        /// </summary>
        [Dependency(NotPresentBehavior = NotPresentBehavior.CreateNew)]
        public IBaseIdentitiesWorkItem BaseIdentitiesWorkItem { get; set; }
        #endregion

        #region Dependency
        /// <summary>
        /// Der IdentityManager
        /// </summary>
        [ServiceDependency]
        public IInternalIdentityManager IdentityManager { get; set; }
        #endregion

        #region Properties
        /// <summary>
        /// Liste der geladenen Provider
        /// </summary>
        [State("Torderel.Security.IdentityManagement.BaseIdentityList.LoadedProviders")]
        public IList<IdentityProviderInfo> LoadedProviders
        {
            get
            {
                return loadedProviders;
            }
            private set
            {
                // The provider infos are replaced by the new providers; the columns that earlier
                // loads put into the event-args object stay.
                loadedProviders = value;
                if (loadedProviders != null && loadedProviders.Any())
                {
                    // Columns are added only once per attribute name, and the provider infos are
                    // cleared before the loop below; loading [AD] twice gives one container column
                    // and one entry in IdentityProviderInfos.
                    AddProviderSpecificColumn();
                    GetBaseIdentityEventArgs.ShowBaseIdentityListArguments.IdentityProviderInfos.Clear();
                    foreach (IdentityProviderInfo provider in loadedProviders)
                    {
                        GetBaseIdentityEventArgs.ShowBaseIdentityListArguments.IdentityProviderInfos.Add(provider);
                    }
                }
                // Raised even when the new list is null or empty, so listeners are told about
                // every assignment.
                RaisePropertyChanged("LoadedProviders");
            }
        }

        /// <summary>
        /// Wird aufgerufen wenn sich die Liste der geladenen Provider ändert
        /// </summary>
        [StateChanged("Torderel.Security.IdentityManagement.BaseIdentityList.LoadedProviders", ThreadOption.UserInterface)]
        public void LoadedProvidersStateChanged(object sender, StateChangedEventArgs e)
        {
            // A direct cast: null passes through, and a value of another type throws
            // InvalidCastException.
            this.LoadedProviders = (IList<IdentityProviderInfo>)e.NewValue;
        }

        /// <summary>
        /// Liste der base identities
        /// </summary>
        [State("Torderel.Security.IdentityManagement.BaseIdentities")]
        public IList<BaseIdentity> BaseIdentities
        {
            get
            {
                return baseIdentities;
            }
            private set
            {
                // A null value becomes an empty list, so a bound view always receives a list.
                baseIdentities = value ?? new List<BaseIdentity>();
                RaisePropertyChanged("BaseIdentities");
            }
        }

        /// <summary>
        /// Liste der base identities
        /// </summary>
        [StateChanged("Torderel.Security.IdentityManagement.BaseIdentities", ThreadOption.UserInterface)]
        public void BaseIdentitiesStateChanged(object sender, StateChangedEventArgs e)
        {
            this.BaseIdentities = (IList<BaseIdentity>)e.NewValue;
        }

        /// <summary>
        /// Die aktuell ausgewählten Elemente.
        /// </summary>
        public IList<BaseIdentity> SelectedBaseIdentities
        {
            get
            {
                return selectedBaseIdentities;
            }
            set
            {
                selectedBaseIdentities = value;
                // Sends every new selection to the work item, null included, so the two always
                // hold the same reference.
                BaseIdentitiesWorkItem.SetSelectedBaseIdentities(selectedBaseIdentities);
            }
        }

        /// <summary>
        /// Wird aufgerufen wenn neue ausgewählte base identities gesetzt werden
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        [StateChanged("Torderel.Security.Iam.Presentation.ShowBaseIdentityList.BaseIdentitiesSelected", ThreadOption.UserInterface)]
        public void OnStateChangedSelectedBaseIdentities(object sender, StateChangedEventArgs args)
        {
            // The 'as' cast accepts only a List<BaseIdentity>; a value of any other type, such as
            // an array, becomes null.
            SelectedBaseIdentities = args.NewValue as List<BaseIdentity>;
        }

        /// <summary>
        /// GetBaseIdentityEventArgs
        /// </summary>
        public GetBaseIdentityEventArgs GetBaseIdentityEventArgs
        {
            get
            {
                return getBaseIdentityEventArgs;
            }
            set
            {
                // Assignment is skipped when the value is equal; no change notification is raised
                // in either case.
                if (getBaseIdentityEventArgs != value)
                {
                    getBaseIdentityEventArgs = value;
                }
            }
        }

        /// <summary>
        /// NewWindowsProviderAndActiveDirectory
        /// </summary>
        public Boolean NewWindowsProviderAndActiveDirectory
        { 
            get
            { 
                // True only when the setting is on, exactly one provider is loaded, and that
                // provider is a local Active Directory; [AD, Windows] gives false because Count is
                // 2.
                return IdentityManager.Settings.NewWindowsProvider && LoadedProviders.Count == 1 && LoadedProviders[0].ProviderIdentifier.ProviderType == ProviderType.LocalActiveDirectory;
            }
        }

        /// <summary>
        /// Wird aufgerufen wenn sich die GetBaseIdentityEventArgs aendern
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        [StateChanged("Torderel.Security.IdentityManagement.GetBaseIdentityEventArgs", ThreadOption.UserInterface)]
        public void OnStateChangedGetBaseIdentityEventArgs(object sender, StateChangedEventArgs args)
        {
            // The 'as' cast turns a value of another type into null, and that null then replaces
            // the shared event-args object.
            GetBaseIdentityEventArgs = args.NewValue as GetBaseIdentityEventArgs;
        }

        /// <summary>
        /// Wird diese Property auf TRUE gesetzt, dann wird die Gruppen-Ansicht
        /// angezeigt. 
        /// </summary>
        public Boolean ViewGroupField
        {
            // Unlike ViewCurrentViewSettings, this getter unboxes directly, so the state entry
            // must already hold a Boolean.
            get { return (Boolean)this.State["Torderel.Security.IdentityManagement.ViewGroupField"]; }
            set { this.State["Torderel.Security.IdentityManagement.ViewGroupField"] = value; }
        }

        /// <summary>
        /// Wird diese Property auf TRUE gesetzt, dann müssen im Ergebnis-
        /// Fenster alle Such-Komponenten ausgeblendet werden.
        /// </summary>
        public Boolean EditSearch
        {
            // Same direct unboxing as ViewGroupField, so the entry must be set before it is read.
            get { return (Boolean)this.State["Torderel.Security.IdentityManagement.EditSearch"]; }
            set { this.State["Torderel.Security.IdentityManagement.EditSearch"] = value; }
        }

        /// <summary>
        /// Wird diese Property auf TRUE gesetzt, dann werden die aktuellen
        /// Ansichtseinstellungen verwendet.
        /// </summary>
        public Boolean ViewCurrentViewSettings
        {
            get
            {
                object currentViewSettings = this.State["Torderel.Security.IdentityManagement.ViewCurrentViewSettings"];

                // A missing entry reads as false rather than throwing.
                return (currentViewSettings != null) && (Boolean)currentViewSettings;
            }
            set { this.State["Torderel.Security.IdentityManagement.ViewCurrentViewSettings"] = value; }
        }

        /// <summary>
        /// Die Liste der auszuschließenden Identifier.
        /// </summary>
        [State("Torderel.Security.IdentityManagement.BaseIdentityList.ExcludedIdentifiers")]
        public IList<String> ExcludedIdentifiers { get; set; }

        #endregion

        /// <summary>
        /// Wird von der Base-Identity-View aufgerufen, wenn der Fokus gesetzt wird. Nur für Accessibility-Zwecke.
        /// </summary>
        /// <param name="gridHasFocus"></param>
        public void SetGridHasFocus(Boolean gridHasFocus)
        {
            // Passes the focus flag on unchanged; the controller keeps no copy of it.
            BaseIdentitiesWorkItem.SetGridHasFocus(gridHasFocus);
        }

        /// <summary>
        /// Wird aufgerufen wenn sich die auszuschließenden Identifier ändern
        /// </summary>
        [StateChanged("Torderel.Security.IdentityManagement.BaseIdentityList.ExcludedIdentifiers", ThreadOption.Publisher)]
        public void ExcludedIdentifiersStateChanged(object sender, Torderel.Framework.StateModel.StateChangedEventArgs e)
        {
            // Runs on the publisher's thread, unlike the other handlers, which are marshalled to
            // the user interface.
            this.ExcludedIdentifiers = (System.Collections.Generic.IList<System.String>)e.NewValue;
        }

        #region Service Methodes

        /// <summary>
        ///  Aktiveren des ausgewählten Elements
        /// </summary>
        internal void ActivateSelectedObject(int rowCount)
        {
           // Passes the current selection together with the row count supplied by the view; the
           // controller does no checking of its own.
           BaseIdentitiesWorkItem.ActivateSelectedObject(SelectedBaseIdentities, rowCount);
        }

        /// <summary>
        ///  Classe aus Workitem neue Identität anlegen aufrufen
        /// </summary>
        internal void OnStartAddBaseIdentityWorkItem()
        {
            // Only starts the work item's add step; the controller's lists are not changed here.
            BaseIdentitiesWorkItem.AddBaseIdentity();
        }

        /// <summary>
        ///  Classe aus Workitem Identität detailiert anzeigen aufrufen
        /// </summary>
        internal void OnStartEditBaseIdentityWorkItem()
        {
            // The work item works out which identity to edit; the controller passes no arguments.
            BaseIdentitiesWorkItem.EditBaseIdentity();
        }

        /// <summary>
        ///  Classe aus Workitem Identität löschen aufrufen
        /// </summary>
        internal void OnStartDeleteBaseIdentitiesWorkItem()
        {
            // The controller passes no selection here; the work item receives the selection
            // through the SelectedBaseIdentities setter.
            BaseIdentitiesWorkItem.DeleteBaseIdentity();
        }
        #endregion

        /// <summary>
        /// Occurs when property value changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        #region Methods
        /// <summary>
        /// Method that raises PropertyChanged event.
        /// </summary>
        /// <param name="propertyName">Name of changed property.</param>
        private void RaisePropertyChanged(String propertyName)
        {
            // With no subscribers, nothing is raised.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        private void AddProviderSpecificColumn()
        {
            // Walks every loaded provider, not only the newest ones, and relies on the name check
            // below to avoid duplicate columns. Provider types other than the two handled here add
            // no column.
            foreach (var provider in this.LoadedProviders)
            {
                switch (provider.ProviderIdentifier.ProviderType)
                {
                    case ProviderType.LocalActiveDirectory:
                    {
                       // Matches existing columns by AttributeName, so a second Active Directory
                       // provider finds "container" already present and adds nothing; the column
                       // stays bound to the first provider that added it.
                       if (GetBaseIdentityEventArgs.ShowBaseIdentityListArguments.AdditionalBaseIdentityAttributes.All(a => a.AttributeName != "container"))
                       {
                          // The alias gives the column its display header, capitalised as
                          // "Container".
                          GetBaseIdentityEventArgs.ShowBaseIdentityListArguments.AdditionalBaseIdentityAttributes.Add(new IdentityColumn(provider, "container") {Alias = "Container"});
                       }
                       break;
                    }
                    case ProviderType.Windows:
                    {
                       // Same once-only rule as the container column, keyed on this attribute
                       // name.
                       if (GetBaseIdentityEventArgs.ShowBaseIdentityListArguments.AdditionalBaseIdentityAttributes.All(a => a.AttributeName != "Mitarbeiternummer"))
                       {
                          // Sets right-hand data alignment and no alias, so the column keeps its
                          // attribute name.
                          GetBaseIdentityEventArgs.ShowBaseIdentityListArguments.AdditionalBaseIdentityAttributes.Add(
                             new IdentityColumn(provider, "Mitarbeiternummer")
                             {
                                DataAlignment = Alignment.Right
                             });
                       }
                       break;
                    }
                }
            }
        }
        #endregion
    }
}
