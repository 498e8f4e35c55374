/*
 * Custom validation handlers named in the OptionsController attributes. Each directory check shows a
 * wait cursor and restores it in a finally block, so a throwing lookup still resets the cursor. Cheap
 * format checks come before the directory lookup. The group-name checks read AdReadOnly and
 * MultiDomainEnvironment from the controller, so the current mode and read-only setting decide
 * whether a lookup happens at all.
 */
using System.Linq;
using Torderel.Framework.PresentationModel.Duration;
using Torderel.Framework.ServiceModel;
using Torderel.Framework.Validation;
using Torderel.Security.IdentityManagement.DataContracts;

namespace Torderel.Security.IdentityManagement.Presentation
{
	public sealed class OptionsValidator
	{
		[ServiceDependency(Required = true)]
		public IDurationService DurationService { get; set; }

		public void ParentContainerExists(object sender, CustomValidationEventArgs e)
		{
			DurationService.SetBehavior(Behavior.WaitCursor);
			try
			{
				// A non-string value, including null, fails.
				if (!(e.TargetObjectValue is string))
				{
					e.IsValid = false;
					return;
				}

				var container = e.TargetObjectValue as string;
				// Empty is valid here; ParentContainer enforces presence through its own
				// validators.
				if (string.IsNullOrEmpty(container))
				{
					e.IsValid = true;
					return;
				}

				// For example, "ou" fails on length and "Users" fails for lacking "=", both
				// without querying the directory.
				if (container.Length < 3)
				{
					e.IsValid = false;
					return;
				}

				if (!container.Contains("="))
				{
					e.IsValid = false;
					return;
				}

				// The directory check is reached only when the validated object is an
				// OptionsController.
				if (!(e.ValidationResult.ParentItem is OptionsController))
				{
					e.IsValid = false;
					return;
				}

				e.IsValid = Utils.ValidateContainer(container);
			}
			finally
			{
				DurationService.ResetBehavior(Behavior.WaitCursor);
			}
		}

		public void LdapFilterValid(object sender, CustomValidationEventArgs e)
		{
			var filter = e.TargetObjectValue as string;
			var entries = new IdentityManagerSettings { LdapFilter = filter }.GetLdapFilterEntries();
			e.IsValid = string.IsNullOrEmpty(filter) || (string.Concat(entries) == filter.Trim() && entries.All(entry => entry.Contains("=")));
		}

		public void GroupNameExistsSingleDomain(object sender, CustomValidationEventArgs e)
		{
			ValidateGroupName(e, DomainEnvironment.SingleDomain);
		}

		public void GroupNameExistsMultiDomain(object sender, CustomValidationEventArgs e)
		{
			ValidateGroupName(e, DomainEnvironment.MultiDomain);
		}

		private void ValidateGroupName(CustomValidationEventArgs e, DomainEnvironment validationEnvironment)
		{
			DurationService.SetBehavior(Behavior.WaitCursor);
			try
			{
				if (!(e.TargetObjectValue is string))
				{
					e.IsValid = false;
					return;
				}

				var groupName = e.TargetObjectValue as string;
				if (string.IsNullOrEmpty(groupName))
				{
					e.IsValid = true;
					return;
				}

				var controller = e.ValidationResult.ParentItem as OptionsController;
				if (controller == null)
				{
					e.IsValid = false;
					return;
				}

				// With a read-only directory the group is not checked, so any name passes.
				if (controller.AdReadOnly)
				{
					e.IsValid = true;
					return;
				}

				var currentEnvironment = GetCurrentEnvironment(controller);
				// Both handlers are attached to UniversalGroupName. Only the one matching the
				// current domain mode performs the lookup; the other passes, so each failure
				// message comes from at most one of them.
				if (validationEnvironment != currentEnvironment)
				{
					e.IsValid = true;
					return;
				}

				// Checked against the controller's AD provider info.
				e.IsValid = controller.ValidateGroupName(controller.AdProviderInfo, groupName);
			}
			finally
			{
				DurationService.ResetBehavior(Behavior.WaitCursor);
			}
		}

		private DomainEnvironment GetCurrentEnvironment(OptionsController controller)
		{
			// Maps the controller's boolean to the private enum.
			if (controller.MultiDomainEnvironment)
			{
				return DomainEnvironment.MultiDomain;
			}
			return DomainEnvironment.SingleDomain;
		}

		private enum DomainEnvironment
		{
			SingleDomain = 0,
			MultiDomain = 1
		}
	}
}
