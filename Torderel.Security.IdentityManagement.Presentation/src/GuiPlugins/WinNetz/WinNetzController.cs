/*
 * The Windows-network plug-in's controller, for one directory account (base identity): the active
 * tab; the account's values kept in its attributes (must change password, mailbox, container) and
 * its state; its groups, the assigned ones (the colon-separated logon names of its attributes
 * "groups" and, for a new account, "groupsToAdd") and all groups of the directory (read once, from
 * any thread); their validation (the universal group stays assigned; the directory knows the
 * universal group of the settings, which the plug-in work item puts into the state); and the
 * read-only list of the assigned groups.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Torderel.Framework.PresentationModel;
using Torderel.Framework.ServiceModel;
using Torderel.Framework.Validation;
using Torderel.Framework.Windows.Controls;
using Torderel.Security.Iam.InternalContracts;
using Torderel.Security.IdentityManagement.DataContracts;
using Torderel.Security.IdentityManagement.Globals;

namespace Torderel.Security.IdentityManagement.Presentation.GuiPlugins.WinNetz
{
    public class WinNetzController : Controller, INotifyPropertyChanged
    {
        private readonly Lazy<List<BaseIdentity>> allAdGroups;
        private BaseIdentity baseIdentity;

        public WinNetzController()
        {
            this.allAdGroups = new Lazy<List<BaseIdentity>>(() => InternalStaticMethods.GetAdGroups(this.ProviderInfo, null));
        }

        public event PropertyChangedEventHandler PropertyChanged;

        [ServiceDependency]
        public IInternalIdentityManager IdentityManager { get; set; }

        [ServiceDependency]
        public IValidationManager ValidationManager { get; set; }

        public WinNetzTabPage ActiveTabPage { get; set; }

        public IdentityProviderInfo ProviderInfo { get; set; }

        public BaseIdentity BaseIdentity
        {
            get
            {
                return this.baseIdentity;
            }
            set
            {
                this.baseIdentity = value;
                this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(this.BaseIdentity)));
            }
        }

        /// <summary>
        /// Whether the account may be changed here.
        /// </summary>
        public bool InputEnabled { get; set; }

        /// <summary>
        /// The members shown as warnings, as the user cannot change them: the groups while input is disabled.
        /// </summary>
        public ICollection<string> LockedProperties
        {
            get
            {
                return this.InputEnabled ? new string[0] : new[] { nameof(this.AssignedGroups), nameof(this.GroupNameUniversalUnchecked) };
            }
        }

        public Func<IValidationResult, string> ValidationMessageMapper
        {
            get
            {
                return result => Resource.ResourceManager.GetString(result.MessageId);
            }
        }

        /// <summary>
        /// Whether the provider's policy makes the directory read-only.
        /// </summary>
        public bool ConfigFileAdReadonly
        {
            get
            {
                return this.ProviderInfo?.ProviderSpecificData?.ProviderPolicy?.PolicyAssertions?.Any(
                    assertion => assertion.Name == "AdReadOnly" && Convert.ToBoolean(assertion.Value)) == true;
            }
        }

        /// <summary>
        /// The account's logon name.
        /// </summary>
        public string LogOnName
        {
            get { return this.BaseIdentity.GetStringValue("logonname"); }
            set { this.BaseIdentity.SetAttribute(this.ProviderInfo, "logonname", value); }
        }

        public bool UserMustChangePassword
        {
            get { return this.BaseIdentity.GetBooleanValue("userMustChangePassword"); }
            set { this.BaseIdentity.SetAttribute(this.ProviderInfo, "userMustChangePassword", value); }
        }

        public bool MailBoxChecked
        {
            get { return this.BaseIdentity.GetBooleanValue("mailbox"); }
            set { this.BaseIdentity.SetAttribute(this.ProviderInfo, "mailbox", value); }
        }

        public string ParentContainerName
        {
            get { return this.BaseIdentity.GetStringValue("container"); }
            set { this.BaseIdentity.SetAttribute(this.ProviderInfo, "container", value); }
        }

        public bool IdentityState
        {
            get { return this.BaseIdentity.IamIdentityState; }
            set { this.BaseIdentity.IamIdentityState = value; }
        }

        public IEnumerable<string> ParentContainerList
        {
            get
            {
                return this.State["ParentContainerList"] as IEnumerable<string> ?? new string[0];
            }
        }

        /// <summary>
        /// The universal group, if the directory has it.
        /// </summary>
        public string GroupNameUniversal
        {
            get
            {
                return this.State["GroupNameUniversal"] as string;
            }
        }

        [CustomValidator(typeof(WinNetzValidator), nameof(WinNetzValidator.GroupExists), CustomValidationCreationType.Customized,
            ValidationNullable = true, ValidationMessageId = "Torderel.Security.IdentityManagement.UniversalGroupUnknown")]
        public string GroupNameUniversalUnchecked
        {
            get
            {
                return this.State["GroupNameUniversalUnchecked"] as string;
            }
        }

        public IList<IdentityAttributeInfo> VisibleAttributes { get; } = new List<IdentityAttributeInfo>
        {
            new IdentityAttributeInfo { Name = "name", Alias = Resource.GroupName },
            new IdentityAttributeInfo { Name = "description", Alias = Resource.Description }
        };

        /// <summary>
        /// The logon names of the groups queued for a new account.
        /// </summary>
        public IEnumerable<string> AssignedGroupsToAdd
        {
            get
            {
                return this.Names("groupsToAdd");
            }
        }

        /// <summary>
        /// The logon names of the assigned groups.
        /// </summary>
        public IEnumerable<string> SelectedGroups
        {
            get
            {
                return this.Names("groups").Union(this.AssignedGroupsToAdd, StringComparer.OrdinalIgnoreCase);
            }
        }

        /// <summary>
        /// The assigned groups, with their directory attributes.
        /// </summary>
        [CustomValidator(typeof(WinNetzValidator), nameof(WinNetzValidator.UniversalGroupAssigned), CustomValidationCreationType.Customized,
            ValidationMessageId = "Torderel.Security.IdentityManagement.UniversalGroupNotAssigned")]
        public IEnumerable<BaseIdentity> AssignedGroups
        {
            get
            {
                return this.SelectedGroups.Select(name => this.AllAdGroups.FirstOrDefault(group => string.Equals(group.IamLogOnName, name, StringComparison.OrdinalIgnoreCase))
                    ?? new BaseIdentity { IamLogOnName = name }).ToList();
            }
        }

        public IEnumerable<BaseIdentity> AllAdGroups
        {
            get
            {
                return this.allAdGroups.Value;
            }
        }

        public void AssignedGroupAdded(BaseIdentity group)
        {
            this.SetGroups(this.SelectedGroups.Concat(new[] { group.IamLogOnName }));
        }

        public void AssignedGroupRemoved(BaseIdentity group)
        {
            this.SetGroups(this.SelectedGroups.Where(name => !string.Equals(name, group.IamLogOnName, StringComparison.OrdinalIgnoreCase)));
        }

        /// <summary>
        /// Shows the assigned groups read-only in the workspace.
        /// </summary>
        public UIWorkItem ShowGroupsReadOnly(DeckWorkspace workspace)
        {
            var workItem = this.WorkItem.WorkItems.AddNew<ShowGroupsReadOnlyWorkItem>();
            workItem.State[StateKeys.ShowGroupsReadOnlyWorkItemGroups] = this.AssignedGroups.ToList();
            workItem.State[StateKeys.ShowGroupsReadOnlyWorkItemVisibleAttributes] = this.VisibleAttributes;
            workItem.State[StateKeys.ShowGroupsReadOnlyWorkItemWorkspace] = workspace;
            workItem.Run();
            return workItem;
        }

        private IEnumerable<string> Names(string attributeName)
        {
            return this.BaseIdentity.GetStringValue(attributeName).Split(new[] { ':' }, StringSplitOptions.RemoveEmptyEntries);
        }

        /// <summary>
        /// Keeps the groups as the account's groups, and those of them still queued.
        /// </summary>
        private void SetGroups(IEnumerable<string> names)
        {
            var groups = names.Distinct(StringComparer.OrdinalIgnoreCase).ToList();
            var toAdd = this.AssignedGroupsToAdd.Where(name => groups.Contains(name, StringComparer.OrdinalIgnoreCase)).ToList();
            this.BaseIdentity.SetAttribute(this.ProviderInfo, "groups", string.Join(":", groups));
            this.BaseIdentity.SetAttribute(this.ProviderInfo, "groupsToAdd", string.Join(":", toAdd));
        }
    }

    /// <summary>
    /// The checks of the plug-in controller's groups.
    /// </summary>
    public sealed class WinNetzValidator
    {
        public void UniversalGroupAssigned(object sender, CustomValidationEventArgs e)
        {
            var universalGroup = ((WinNetzController)e.ValidationResult.ParentItem).GroupNameUniversal;
            e.IsValid = string.IsNullOrEmpty(universalGroup) || ((IEnumerable<BaseIdentity>)e.TargetObjectValue).Any(group => string.Equals(group.IamLogOnName, universalGroup, StringComparison.OrdinalIgnoreCase));
        }

        public void GroupExists(object sender, CustomValidationEventArgs e)
        {
            e.IsValid = ((WinNetzController)e.ValidationResult.ParentItem).AllAdGroups.Any(group => string.Equals(group.IamLogOnName, (string)e.TargetObjectValue, StringComparison.OrdinalIgnoreCase));
        }
    }
}
