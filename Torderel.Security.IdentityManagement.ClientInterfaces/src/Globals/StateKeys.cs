/*
 * Defines the string keys under which work items, views and wizard pages store and read entries in
 * a shared state store, so separate parts of the client reach the same value by naming the same
 * constant. Top-level keys cover identity loading and editing flags, identity synchronization,
 * linking of data-center users, the modal dialog's title and button settings, and the admin
 * protocol view. Nested static classes group the keys for the identity wizard, the adjustment
 * wizard, the base identity lists, groups and options, and are reached through dotted paths such
 * as StateKeys.AdjustmentWizard.RepairRz.Users. Each value is a dotted string, and state entries
 * are told apart only by that string. Two constants with equal text would therefore address the
 * same entry, and a reader and a writer agree only if both use the same constant.
 */
using System.Collections.Generic;

namespace Torderel.Security.IdentityManagement.Globals
{
    /// <summary>
    /// Statekeys have to be defined here
    /// </summary>
    public static class StateKeys
    {
        /// <summary>The state is used in dialogs to set the default action while pressing return</summary>
        public const string ModalDialogDefaultButton = "Torderel.Security.IdentityManagement.ModalDialogDefaultButton";

        /// <summary>The elevate mode the application is started with</summary>
        public const string ElevateMode = "Torderel.Security.IdentityManagement.ElevateMode";

        /// <summary>The group (torderel group or torderel identity) for which membership should be changed</summary>
        public const string UniversalGroupName = "Torderel.Security.IdentityManagement.UniversalGroupName";

        /// <summary>Multiple gute groups (torderel group or torderel identity) for which membership should be changed</summary>
        public const string UniversalGroupNames = "Torderel.Security.IdentityManagement.UniversalGroupNames";

        /// <summary>The torderel identitiy wizard mode when the wizard ist started</summary>
        public const string TorderelIdentityWizardMode = "Torderel.Security.IdentityManagement.TorderelIdentityWizardMode";

        /// <summary>states whether the torderel identities are currently being loaded</summary>
        public const string LoadingTorderelIdentitiesInProgress = "Torderel.Security.IdentityManagement.LoadingTorderelIdentitiesInProgress";

        /// <summary>The torderel identities</summary>
        public const string TorderelIdentities = "Torderel.Security.IdentityManagement.TorderelIdentities";

        /// <summary>
        /// Key for an entry separate from the TorderelIdentities entry above it. The two strings
        /// differ only in their last segment, so writing under one key leaves the value stored
        /// under the other unchanged.
        /// </summary>
        public const string TorderelIdentityIdentifiers = "Torderel.Security.IdentityManagement.TorderelIdentityIdentifiers";

        /// <summary>states whether a torderel identity is currently being deleted</summary>
        public const string DeleteTorderelIdentityInProgress = "Torderel.Security.IdentityManagement.DeleteTorderelIdentityInProgress";

        /// <summary>states whether a torderel identity is currently being updated</summary>
        public const string UpdateTorderelIdentityInProgress = "Torderel.Security.IdentityManagement.UpdateTorderelIdentityInProgress";

        /// <summary>The torderel identities of the repair ad joins workitem</summary>
        public const string RepairAdJoinsWorkItemTorderelIdentities = "Torderel.Security.IdentityManagement.Workflow.RepairAdJoinsWorkItem.TorderelIdentitiesState";

        /// <summary>The message object of the repair ad joins workitem</summary>
        public const string RepairAdJoinsWorkItemMessageObject = "Torderel.Security.IdentityManagement.Workflow.RepairAdJoinsWorkItem.MessageObjectState";

        /// <summary>The torderel identities of the repair rz workitem</summary>
        public const string RepairRzWorkItemTorderelIdentities = "Torderel.Security.IdentityManagement.Workflow.RepairRzWorkItem.TorderelIdentitiesState";

        /// <summary>The message object of the repair rz workitem</summary>
        public const string RepairRzWorkItemMessageObject = "Torderel.Security.IdentityManagement.Workflow.RepairRzWorkItem.MessageObjectState";

        /// <summary>
        /// base key for wizards
        /// </summary>
        public static class TorderelIdentityWizard
        {
            /// <summary>
            /// Referenced as StateKeys.TorderelIdentityWizard.Closing. Its string ends in
            /// "TorderelIdentityWizard.Closing", so it is a separate entry from the top-level
            /// TorderelIdentityWizardMode key even though both belong to the same wizard.
            /// </summary>
            public const string Closing = "Torderel.Security.IdentityManagement.TorderelIdentityWizard.Closing";
        }

        /// <summary>
        /// The identities of the left selected identity provider
        /// </summary>
        public const string SynchronizeIdentitiesBaseIdentitiesLeft = "Torderel.Security.IdentityManagement.SynchronizeIdentities.BaseIdentitiesLeft";
        /// <summary>
        /// The identities of the right selected identity provider
        /// </summary>
        public const string SynchronizeIdentitiesBaseIdentitiesRight = "Torderel.Security.IdentityManagement.SynchronizeIdentities.BaseIdentitiesRight";
        /// <summary>
        /// states whether we are currently loading the left datasource
        /// </summary>
        public const string SynchronizeIdentitiesLoadingLeftDataSource = "Torderel.Security.IdentityManagement.SynchronizeIdentities.LoadingLeftDataSource";
        /// <summary>
        /// states whether we are currently loading the right datasource
        /// </summary>
        public const string SynchronizeIdentitiesLoadingRightDataSource = "Torderel.Security.IdentityManagement.SynchronizeIdentities.LoadingRightDataSource";
        /// <summary>
        /// Base identity to remove from merged list
        /// </summary>
        public const string SynchronizeIdentitiesRemoveFromMergedList = "Torderel.Security.IdentityManagement.SynchronizeIdentities.RemoveFromMergedList";
        /// <summary>
        /// The provider info of the right selected identity provider
        /// </summary>
        public const string SynchronizeIdentitiesProviderInfoRight = "Torderel.Security.IdentityManagement.SynchronizeIdentities.ProviderInfoRight";

        /// <summary>
        /// state(s) for the repair ad joins wizard
        /// </summary>
        public static class AdjustmentWizard
        {
            /// <summary>
            /// state(s) for linking nuko users
            /// </summary>
            public static class Nuko
            {
                /// <summary>
                /// Reached as StateKeys.AdjustmentWizard.Nuko.AllTorderelIdentitiesCount. Like
                /// every key in this class, its string uses the "LinkNukoUsers" segment rather than
                /// the class name. For that reason this class's TorderelIdentities key is a
                /// separate entry from the top-level StateKeys.TorderelIdentities key, and code
                /// must choose the constant for the list it means.
                /// </summary>
                public const string AllTorderelIdentitiesCount = "Torderel.Security.IdentityManagement.AdjustmentWizard.LinkNukoUsers.AllTorderelIdentitiesCount";
                /// <summary>
                /// state for the list of users
                /// </summary>
                public const string TorderelIdentities = "Torderel.Security.IdentityManagement.AdjustmentWizard.LinkNukoUsers.TorderelIdentities";
                /// <summary>
                /// state for loading state of users
                /// </summary>
                public const string LoadingTorderelUsers = "Torderel.Security.IdentityManagement.AdjustmentWizard.LinkNukoUsers.LoadingTorderelUsers";
                /// <summary>
                /// the state for the list of windows users
                /// </summary>
                public const string WindowsBaseIdentities = "Torderel.Security.IdentityManagement.AdjustmentWizard.LinkNukoUsers.WindowsBaseIdentities";
                /// <summary>
                /// the state for the more available state
                /// </summary>
                public const string WindowsBaseIdentitiesMoreAvailable = "Torderel.Security.IdentityManagement.AdjustmentWizard.LinkNukoUsers.WindowsBaseIdentities.MoreAvailable";
                /// <summary>
                /// the state for the loading flag
                /// </summary>
                public const string LoadingWindowsUsers = "Torderel.Security.IdentityManagement.AdjustmentWizard.LinkNukoUsers.LoadingWindowsUsers";
            }

            /// <summary>
            /// state(s) for the repair ad joins wizard
            /// </summary>
            public static class RepairRz
            {
                /// <summary>
                /// state for the list of users
                /// </summary>
                public const string Users = "Torderel.Security.IdentityManagement.AdjustmentWizard.RepairRz.Users";
                /// <summary>
                /// state for loading state of users
                /// </summary>
                public const string LoadingUsers = "Torderel.Security.IdentityManagement.AdjustmentWizard.RepairRz.LoadingUsers";
            }
        }

        /// <summary>
        /// Callers match this key only by its literal text, which does not follow the prefix used
        /// by the neighbouring keys. Code must therefore always use this constant and never rebuild
        /// the string from the common prefix.
        /// </summary>
        public const string TorderelIdentityForChangingActivityState = "Torderel.Security.IdentitiyManagement.ChangeActivityStateOfTorderelIdentity";

        /// <summary>
        /// groups state key
        /// </summary>
        public const string ShowGroupsReadOnlyWorkItemGroups = "Torderel.Security.IdentityManagement.ShowGroupsReadOnlyWorkItem.GroupsStateKey";

        /// <summary>
        /// visible attributes state key
        /// </summary>
        public const string ShowGroupsReadOnlyWorkItemVisibleAttributes = "Torderel.Security.IdentityManagement.ShowGroupsReadOnlyWorkItem.VisibleAttributesStateKey";

        /// <summary>
        /// active workspace envents broker state key
        /// </summary>
        public const string ShowGroupsReadOnlyWorkItemWorkspace = "Torderel.Security.IdentityManagement.ShowGroupsReadOnlyWorkItem.Workspace";

        /// <summary>
        /// torderel group 
        /// </summary>
        public const string TorderelGroup = "Torderel.Security.IdentityManagement.TorderelGroup";

        /// <summary>
        /// The torderel identities to be linked
        /// </summary>
        public const string LinkRzUsersTorderelIdentities = "Torderel.Security.IdentityManagement.LinkRzUsers.TorderelIdentities";
        /// <summary>
        /// The base identities from an rz
        /// </summary>
        public const string LinkRzUsersRzBaseIdentities = "Torderel.Security.IdentityManagement.LinkRzUsers.RzBaseIdentities";
        /// <summary>
        /// states whether we are currently loading the left datasource
        /// </summary>
        public const string LinkRzUsersLoadingTorderelIdentities = "Torderel.Security.IdentityManagement.LinkRzUsers.LoadingTorderelIdentities";
        /// <summary>
        /// states whether we are currently loading the right datasource
        /// </summary>
        public const string LinkRzUsersLoadingRzBaseIdentities = "Torderel.Security.IdentityManagement.LinkRzUsers.LoadingRzBaseIdentities";
        /// <summary>
        /// sidenames of selected rz
        /// </summary>
        public const string LinkRzUsersSidenamesRz = "Torderel.Security.IdentityManagement.LinkRzUsers.LinkRzUsersSidenamesRz";

        /// <summary>The dialog title</summary>
        public const string ModalDialogTitle = "Torderel.Security.IdentityManagement.ModalDialog.Title";

        /// <summary>The settings key</summary>
        public const string ModalDialogSettingsKey = "Torderel.Security.IdentityManagement.ModalDialog.SettingsKey";

        /// <summary>The visible property for the custom button 1 of the client safe modal dialog</summary>
        public const string CustomButton1Visible = "Torderel.Security.IdentityManagement.ModalDialog.CustomButton1.Visible";

        /// <summary>The enabled property for the custom button 1 of the client safe modal dialog</summary>
        public const string CustomButton1Enabled = "Torderel.Security.IdentityManagement.ModalDialog.CustomButton1.Enabled";

        /// <summary>The text for the custom button 1 of the client safe modal dialog</summary>
        public const string CustomButton1Text = "Torderel.Security.IdentityManagement.ModalDialog.CustomButton1.Text";

        /// <summary>The visible property for the custom button 2 of the client safe modal dialog</summary>
        public const string CustomButton2Visible = "Torderel.Security.IdentityManagement.ModalDialog.CustomButton2.Visible";

        /// <summary>The text for the custom button 2 of the client safe modal dialog</summary>
        public const string CustomButton2Text = "Torderel.Security.IdentityManagement.ModalDialog.CustomButton2.Text";

        /// <summary>The enabled property for the custom button 2 of the client safe modal dialog</summary>
        public const string CustomButton2Enabled = "Torderel.Security.IdentityManagement.ModalDialog.CustomButton2.Enabled";

        /// <summary>The OK button visible property of the client safe modal dialog</summary>
        public const string OkButtonVisible = "Torderel.Security.IdentityManagement.ModalDialog.OkButton.Visible";

        /// <summary>The OK button enabled property of the client safe modal dialog</summary>
        public const string OkButtonEnabled = "Torderel.Security.IdentityManagement.ModalDialog.OkButton.Enabled";

        /// <summary>The cancel button visible property of the client safe modal dialog</summary>
        public const string CancelButtonVisible = "Torderel.Security.IdentityManagement.ModalDialog.CancelButton.Visible";

        /// <summary>The cancel button enabled property of the client safe modal dialog</summary>
        public const string CancelButtonEnabled = "Torderel.Security.IdentityManagement.ModalDialog.CancelButton.Enabled";

        /// <summary>The yes button visible property of the client safe modal dialog</summary>
        public const string YesButtonVisible = "Torderel.Security.IdentityManagement.ModalDialog.YesButton.Visible";

        /// <summary>The yes button enabled property of the client safe modal dialog</summary>
        public const string YesButtonEnabled = "Torderel.Security.IdentityManagement.ModalDialog.YesButton.Enabled";

        /// <summary>The no button visible property of the client safe modal dialog</summary>
        public const string NoButtonVisible = "Torderel.Security.IdentityManagement.ModalDialog.NoButton.Visible";

        /// <summary>The no button enabled property of the client safe modal dialog</summary>
        public const string NoButtonEnabled = "Torderel.Security.IdentityManagement.ModalDialog.NoButton.Enabled";

        /// <summary>The close button visible property of the client safe modal dialog</summary>
        public const string CloseButtonVisible = "Torderel.Security.IdentityManagement.ModalDialog.CloseButton.Visible";

        /// <summary>The close button enabled property of the client safe modal dialog</summary>
        public const string CloseButtonEnabled = "Torderel.Security.IdentityManagement.ModalDialog.CloseButton.Enabled";

        /// <summary>
        /// states(s) for the base identity list
        /// </summary>
        public static class BaseIdentityList
        {
            /// <summary>
            /// Saves the explicitly excluded identifiers
            /// </summary>
            public const string ExcludedIdentifiers = "Torderel.Security.IdentityManagement.BaseIdentityList.ExcludedIdentifiers";

            /// <summary>
            /// saves the (to be) included identifiers
            /// </summary>
            public static string IncludedIdentifier = "Torderel.Security.IdentityManagement.BaseIdentityList.IncludedIdentifier";
        }

        /// <summary>
        /// saves all invoked providers
        /// </summary>
        public const string LoadedProviders = "Torderel.Security.IdentityManagement.BaseIdentityList.LoadedProviders";

        /// <summary>
        /// state(s) for the data center base identities list
        /// </summary>
        public static class DataCenterBaseIdentitiesList
        {
            /// <summary>
            /// Gets or sets the view data.
            /// </summary>
            public const string Data = "Torderel.Security.IdentityManagement.DataCenterBaseIdentitiesList.Data";
        }

        /// <summary>
        /// object state(s)
        /// </summary>
        public static class TorderelGroups
        {
            /// <summary>
            /// object state
            /// </summary>
            public const string List = "Torderel.Security.IdentityManagement.TorderelGroups.List";

            /// <summary>
            /// TorderelGroupAdded Event 
            /// </summary>
            public const string TorderelGroupAdded = "Torderel.Security.IdentityManagement.TorderelGroups.TorderelGroupAdded";
            /// <summary>
            /// TorderelGroupChanged Event 
            /// </summary>
            public const string TorderelGroupChanged = "Torderel.Security.IdentityManagement.TorderelGroups.TorderelGroupChanged";
            /// <summary>
            /// TorderelGroupRemoved Event 
            /// </summary>
            public const string TorderelGroupRemoved = "Torderel.Security.IdentityManagement.TorderelGroups.TorderelGroupRemoved";
        }

        /// <summary>
        /// state history entries count of the admin protocol view
        /// </summary>
        public const string HistoryEntriesCount = "Torderel.Security.IdentityManagement.AdminProtocolView.HistoryEntriesCount";

        /// <summary>
        /// state history entries already loaded of the admin protocol view
        /// </summary>
        public const string HistoryEntriesLoaded = "Torderel.Security.IdentityManagement.AdminProtocolView.HistoryEntriesLoaded";

        /// <summary>
        /// state for the request history info loaded event of the admin protocol view
        /// </summary>
        public const string QuickInfoHistoryItemsLoading = "Torderel.Security.IdentityManagement.AdminProtocolView.QuickInfoHistoryItemsLoading";

        /// <summary>
        /// state for the history info loaded event of the admin protocol view
        /// </summary>
        public const string QuickInfoHistoryItemsLoaded = "Torderel.Security.IdentityManagement.AdminProtocolView.QuickInfoHistoryItemsLoaded";

        /// <summary>
        /// The state with the provider informations
        /// </summary>
        public const string ProviderInfos = "Torderel.Security.IdentityManagement.ProviderInfos";

        /// <summary>
        /// states the edit search state of the content view
        /// </summary>
        public const string EditSearch = "Torderel.Security.IdentityManagement.EditSearch";

        /// <summary>
        /// states the view group field state of the content view
        /// </summary>
        public const string ViewGroupField = "Torderel.Security.IdentityManagement.ViewGroupField";

        /// <summary>
        /// states the view setting state of the content view
        /// </summary>
        public const string ViewCurrentViewSettings = "Torderel.Security.IdentityManagement.ViewCurrentViewSettings";

        /// <summary>
        /// saves the focus state of the identity grid
        /// </summary>
        public const string ContentViewGridHasFocus = "Torderel.Security.IdentityManagement.ContentView.GridHasFocus";

        /// <summary>
        /// saves the focus state of the base identities grid
        /// </summary>
        public const string BaseIdentitiesViewGridHasFocus = "Torderel.Security.IdentityManagement.BaseIdentitiesView.GridHasFocus";

        /// <summary>
        /// Its string starts with a different prefix from the other keys in this class. Any reader
        /// or writer of the selected base identities entry has to use this constant, because a
        /// string built from this class's usual prefix would address another entry.
        /// </summary>
        public const string BaseIdentitiesSelected = "Torderel.Security.Iam.Presentation.ShowBaseIdentityList.BaseIdentitiesSelected";

        /// <summary>
        /// An array of Torderel identity names whose identity are to be deletd
        /// </summary>
        public const string BaseIdentitiesToDelete = "Torderel.Security.IdentityManagement.BaseIdentitiesToDelete";

        /// <summary>
        /// The name of the Torderel identity which is to be deleted
        /// </summary>
        public const string TorderelIdentityToDelete = "Torderel.Security.IdentityManagement.TorderelIdentityToDelete";

        /// <summary>
        /// The base identities
        /// </summary>
        public const string BaseIdentities = "Torderel.Security.IdentityManagement.BaseIdentities";

        /// <summary>
        /// The event args for getting a base identity
        /// </summary>
        public const string GetBaseIdentityEventArgs = "Torderel.Security.IdentityManagement.GetBaseIdentityEventArgs";

        /// <summary>
        /// The check result of assigning nuko users
        /// </summary>
        public const string AssignNukoUsersCheckResult = "Torderel.Security.IdentityManagement.AssignNukoUsers.CheckResult";

        /// <summary>
        /// The wizard mode
        /// </summary>
        public const string WizardMode = "Torderel.Security.IdentityManagement.MidPlugIn.WizardMode";

        /// <summary>
        /// The wizard data
        /// </summary>
        public const string WizardData = "Torderel.Security.IdentityManagement.MidPlugIn.WizardData";

        /// <summary>
        /// The provider type the wizard is started with
        /// </summary>
        public const string WizardStartProviderType = "Torderel.Security.IdentityManagement.MidPlugIn.WizardStartProviderType";

        /// <summary>
        /// Groups the keys for option values as StateKeys.Options.X, and every key here shares the
        /// "Options." segment in its string. Most keys hold flags, such as multidomain, read-only
        /// directory access, cascading delete or update, and adjustment wizard autostart. The rest
        /// hold values such as the target container, the LDAP filter, the OU containers and the
        /// active AD provider info.
        /// </summary>
        public static class Options
        {
            /// <summary>
            /// active AD-Target-Container
            /// </summary>
            public const string AdTargetContainer = "Torderel.Security.IdentityManagement.Options.AdTargetContainer";

            /// <summary>
            /// if multidomain or not
            /// </summary>
            public const string MultiDomainEnvironment = "Torderel.Security.IdentityManagement.Options.MultiDomainEnvironment";

            /// <summary>
            /// the defined ldap filter
            /// </summary>
            public const string LdapFilter = "Torderel.Security.IdentityManagement.Options.LdapFilter";

            /// <summary>
            /// the configured ou containers (if any) of the active ADProvider instance
            /// </summary>
            public const string OuContainers = "Torderel.Security.IdentityManagement.Options.OuContainers";

            /// <summary>
            /// The active Ad provider info
            /// </summary>
            public const string OptionsAdProviderInfo = "Torderel.Security.IdentityManagement.Options.AdProviderInfo";

            /// <summary>
            /// if torderel-users can be created automatically, not excplicitly
            /// </summary>
            public const string AutomaticTorderelUserCreationAllowed = "Torderel.Security.IdentityManagement.Options.AutomaticTorderelUserCreationAllowed";

            /// <summary>
            /// if nuko sync is active
            /// </summary>
            public const string NukoSync = "Torderel.Security.IdentityManagement.Options.NukoSync";

            /// <summary>
            /// if cascading delete is on
            /// </summary>
            public const string CascadingBaseIdentityDelete = "Torderel.Security.IdentityManagement.Options.CascadingBaseIdentityDelete";

            /// <summary>
            /// if cascading update is on
            /// </summary>
            public const string CascadingBaseIdentityUpdate = "Torderel.Security.IdentityManagement.Options.CascadingBaseIdentityUpdate";

            /// <summary>
            /// if default nuko rights logic is active
            /// </summary>
            public const string DefaultNukoRightsLogic = "Torderel.Security.IdentityManagement.Options.DefaultNukoRightsLogic";

            /// <summary>
            /// if active directory service is read only
            /// </summary>
            public const string AdReadOnly = "Torderel.Security.IdentityManagement.Options.AdReadOnly";

            /// <summary>
            /// if the user relink wizard should be started automatically on first time usage of the dom
            /// </summary>
            public const string AdjustmentWizardAutostart = "Torderel.Security.IdentityManagement.Options.AdjustmentWizardAutostart";

            /// <summary>
            /// name of default provider if there are more than one windows provider
            /// </summary>
            public const string NewWindowsProvider = "Torderel.Security.IdentityManagement.Options.NewWindowsProvider";

            /// <summary>
            /// name of default provider is visible in options dialog
            /// </summary>
            public const string NewWindowsProviderVisible = "Torderel.Security.IdentityManagement.Options.NewWindowsProviderVisible";

            /// <summary>
            /// the obsolete manage service function menu item should only be visible there are manageservicefunction activities (supported by client update)
            /// </summary>
            public const string AreServiceFunctionsActivated = "Torderel.Security.IdentityManagement.Options.AreServiceFunctionsActivated";

            /// <summary>
            /// True if more than one eodatapath is configured
            /// </summary>
            public const string MoreThanOneEoDatapath = "Torderel.Security.IdentityManagement.Options.MoreThanOneEoDatapath";
        }
    }
}
