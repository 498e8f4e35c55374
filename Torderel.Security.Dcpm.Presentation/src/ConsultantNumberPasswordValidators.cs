/*
 * Supplies the custom validation callbacks named in the dialog controller's attributes; each one
 * sets e.IsValid for the value under test. The duplicate check asks IPasswordEntryManager whether
 * the number is already stored. The two character checks compare every character against an
 * allowed alphabet.
 */
using Torderel.Framework.ServiceModel;
using Torderel.Framework.Validation;
using Torderel.Security.Dcpm.Interface;
using Torderel.Security.Iam.InternalContracts.DataContracts.PasswordManagement;
using System.Linq;

namespace Torderel.Security.Dcpm.Presentation
{
	public sealed class ConsultantNumberPasswordValidators
	{
		[ServiceDependency]
		public IPasswordEntryManager PasswordEntryManager { get; set; }

		public void ConsultantNumberAlreadyExists(object sender, CustomValidationEventArgs e)
		{
			// Starts invalid, so any path that returns without setting it reports a duplicate;
			// this includes a parent that is not the dialog controller.
			e.IsValid = false;

			int consultantNumber;
			// A value that does not parse as a number counts as valid here and is left to the
			// other checks.
			if (!int.TryParse(e.TargetObjectValue.ToString(), out consultantNumber))
			{
				e.IsValid = true;
				return;
			}
				
			ConsultantNumberPasswordDialogController ctrl = e.ValidationResult.ParentItem as ConsultantNumberPasswordDialogController;
			if (ctrl != null)
			{
				// Keeping the edited entry's own number is not a duplicate, so no lookup is made
				// for it.
				if (ctrl.EntryToEdit != null && consultantNumber.Equals(ctrl.EntryToEdit.ConsultantNumber))
				{
					e.IsValid = true;
					return;
				}

				PasswordEntryResponse passwordEntryReply = PasswordEntryManager.ReadPasswordEntry(consultantNumber);
				// Valid only when the manager finds no stored entry for the number.
				if (passwordEntryReply == null || passwordEntryReply.PasswordEntry == null)
				{
					e.IsValid = true;
					return;
				}
			}
		}

		public void CheckConsultantNumberCharacters(object sender, CustomValidationEventArgs e)
		{
			e.IsValid = false;

			string consultantNumberString = e.TargetObjectValue.ToString();
			if (string.IsNullOrEmpty(consultantNumberString))
			{
				e.IsValid = true;
				return;
			}

			string validChars = "0123456789";
			e.IsValid = consultantNumberString.All(c => validChars.Contains(c));
		}

		public void CheckPasswordCharacters(object sender, CustomValidationEventArgs e)
		{
			e.IsValid = false;

			string passwordString = e.TargetObjectValue.ToString();
			if (string.IsNullOrEmpty(passwordString))
			{
				e.IsValid = true;
				return;
			}

			string validChars = ConsultantNumberPasswordDialogController.ValidPasswordChars;
			e.IsValid = passwordString.All(c => validChars.Contains(c));
		}
	}
}
