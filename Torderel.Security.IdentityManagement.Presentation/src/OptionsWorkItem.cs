/*
 * The identity management's options (opened from the plug-in's start): the work item loads the
 * options of the identity service's settings into its state (…Options.* and the universal group),
 * with the Windows-network provider, the directory's containers and organisational units and its
 * groups' names; shows the options view with its controller in a dialog; and, when the options are
 * valid, saves them back into the settings. It answers the controller whether the directory knows
 * a group.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Torderel.Framework.PresentationModel;
using Torderel.Framework.PresentationModel.Workspaces;
using Torderel.Framework.Security.IdentityManagement;
using Torderel.Framework.ServiceModel;
using Torderel.Framework.Validation;
using Torderel.Security.Iam.InternalContracts;
using Torderel.Security.IdentityManagement.ClientInterfaces;
using Torderel.Security.IdentityManagement.DataContracts;
using Torderel.Security.IdentityManagement.Globals;
using Torderel.Security.IdentityManagement.WindowsIdentityProvider;

namespace Torderel.Security.IdentityManagement.Presentation
{
    /// <summary>
    /// The options are copied between the settings and the work item's State in both directions
    /// through the Options table; ValidateGroupName is its answer as IOptionsRequestProcessor.
    /// </summary>
    public sealed class OptionsWorkItem : UIWorkItem, IOptionsRequestProcessor
    {
        /// <summary>
        /// The state key of each option and the setting it is kept in.
        /// </summary>
        private static readonly Dictionary<string, string> Options = new Dictionary<string, string>
        {
            { StateKeys.Options.AdTargetContainer, nameof(IdentityManagerSettings.AdditionalParentContainer) },
            { StateKeys.Options.LdapFilter, nameof(IdentityManagerSettings.LdapFilter) },
            { StateKeys.UniversalGroupName, nameof(IdentityManagerSettings.UniversalGroupName) },
            { StateKeys.Options.MultiDomainEnvironment, nameof(IdentityManagerSettings.MultiDomainEnvironment) },
            { StateKeys.Options.AutomaticTorderelUserCreationAllowed, nameof(IdentityManagerSettings.AutomaticTorderelUserCreationAllowed) },
            { StateKeys.Options.NukoSync, nameof(IdentityManagerSettings.NukoSync) },
            { StateKeys.Options.CascadingBaseIdentityDelete, nameof(IdentityManagerSettings.CascadingBaseIdentityDelete) },
            { StateKeys.Options.CascadingBaseIdentityUpdate, nameof(IdentityManagerSettings.CascadingBaseIdentityUpdate) },
            { StateKeys.Options.DefaultNukoRightsLogic, nameof(IdentityManagerSettings.DefaultNukoRightsLogic) },
            { StateKeys.Options.AdReadOnly, nameof(IdentityManagerSettings.AdReadOnly) },
            { StateKeys.Options.NewWindowsProvider, nameof(IdentityManagerSettings.NewWindowsProvider) },
            { StateKeys.Options.MoreThanOneEoDatapath, nameof(IdentityManagerSettings.MoreThanOneEoDatapath) },
            { StateKeys.Options.AdjustmentWizardAutostart, nameof(IdentityManagerSettings.AdjustmentWizardAutostart) },
            { StateKeys.Options.AreServiceFunctionsActivated, nameof(IdentityManagerSettings.AreServiceFunctionsActivated) }
        };

        [ServiceDependency]
        public IInternalIdentityManager IdentityManager { get; set; }

        [ServiceDependency]
        public IIamManager IamManager { get; set; }

        [ServiceDependency]
        public IValidationManager ValidationManager { get; set; }

        public bool ValidateGroupName(IdentityProviderInfo providerInfo, string groupName)
        {
            // A logon-name condition on sAMAccountName narrows the search, and the name counts as
            // known when at least one group matches; a null name adds no condition, so it counts
            // as known whenever the directory has any group.
            return InternalStaticMethods.GetAdGroups(providerInfo, groupName).Any();
        }

        protected override void OnRunStarted()
        {
            base.OnRunStarted();
            var settings = this.IdentityManager.Settings;
            foreach (var option in Options)
            {
                // Each setting is copied into State by reflection under its key, before the
                // controller and the view are created below; every value of Options must name a
                // property of IdentityManagerSettings, or GetProperty gives null and the copy
                // throws.
                this.State[option.Key] = typeof(IdentityManagerSettings).GetProperty(option.Value).GetValue(settings);
            }
            // This is the first Windows-network provider, or null, and it is put into State even
            // when it is null.
            var provider = this.IamManager.ProviderInfos.FirstOrDefault(info => info.ProviderIdentifier.ProviderType == ProviderType.WINDOWSNETWORK);
            this.State[StateKeys.Options.OptionsAdProviderInfo] = provider;
            // Containers and group names are read only from an available provider; otherwise these
            // keys are not set here, and a choice built from a null list is empty.
            if (provider != null && provider.Available)
            {
                var directory = (IAdIdentityProvider)WindowsIdentityProvider.WindowsIdentityProvider.GetInstance();
                var paths = directory.GetContainers(Utils.DirectoryCredential).Objects.Concat(directory.GetOrganisationUnits(false, Utils.DirectoryCredential).Objects);
                this.State[StateKeys.Options.OuContainers] = new ReadOnlyCollection<string>(paths.Select(path => path.Substring(provider.ProviderIdentifier.ProviderEndpoint.Length + "/".Length)).ToList());
                // A null logon name asks for every group, and only their sAMAccountName values are
                // kept.
                this.State[StateKeys.UniversalGroupNames] = new ReadOnlyCollection<string>(InternalStaticMethods.GetAdGroups(provider, null).Select(group => group.IamLogOnName).ToList());
            }
            var controller = this.Items.AddNew<OptionsController>();
            controller.EnableHiddenCheckboxes();
            var workspaces = this.Services.Get<IWorkspaceManager>(true);
            var workspace = workspaces.AddNewWorkspace(null, "Torderel.Framework.PresentationModel.Workspaces.SdiWorkspace", this);
            // The view calls this delegate when OK is pressed; the workspace is removed as soon as
            // Show returns.
            workspace.Show(new OptionsView(controller, () => this.Save(controller)));
            workspaces.RemoveWorkspace(workspace, this);
        }

        /// <summary>
        /// Saves the options when they are valid; the failed checks.
        /// </summary>
        private IValidationResultCollection Save(OptionsController controller)
        {
            // The controller is validated, not State; no results means valid.
            var results = this.ValidationManager.Validate(controller);
            if (!results.Any())
            {
                var settings = this.IdentityManager.Settings;
                foreach (var option in Options)
                {
                    // Only when the options are valid, each State value is written back into its
                    // setting by reflection, the reverse of the copy in OnRunStarted, and then the
                    // whole settings object is saved.
                    typeof(IdentityManagerSettings).GetProperty(option.Value).SetValue(settings, this.State[option.Key]);
                }
                this.IdentityManager.SaveSettings(settings);
            }
            // The results are returned in both cases; the view marks its fields from them and
            // closes only when they are empty.
            return results;
        }
    }
}
