/*
 * Backs the dialog for adding or editing one consultant-number password. Assigning EntryToEdit
 * from state copies that entry's fields into bindable properties, and each one raises
 * PropertyChanged; a null entry puts the dialog into new-entry mode. Save runs the attribute
 * validators on this controller. If any fail, it shows the first failure's message and stops;
 * otherwise it stores a new PasswordEntry under the DataToSave state key for other code to
 * persist. SaveAndClose closes the dialog only after Save succeeds.
 */
using Torderel.Framework.EventModel;
using Torderel.Framework.Messages;
using Torderel.Framework.ObjectBuilder;
using Torderel.Framework.PresentationModel;
using Torderel.Framework.Resources;
using Torderel.Framework.ServiceModel;
using Torderel.Framework.StateModel;
using Torderel.Framework.Validation;
using Torderel.Security.Dcpm.Interface;
using Torderel.Security.Iam.InternalContracts.DataContracts.PasswordManagement;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;

namespace Torderel.Security.Dcpm.Presentation
{
	public sealed class ConsultantNumberPasswordDialogController : Controller, INotifyPropertyChanged
	{ 
		#region Global
		/// <summary>
		/// Null means a new entry is being created; NewPassword and both visibility flags are
		/// derived from this.
		/// </summary>
		private PasswordEntry entryToEdit = null;
		private int consultantNumber = 0;
		private string password;
		private string comment;
		private System.DateTime? modifiedDateTime = null;
		private string modifiedUsername;
		/// <summary>
		/// The password alphabet is uppercase A–Z and digits only, so "AB12CD" passes the character
		/// check and "ab12cd" fails. CheckPasswordCharacters reads its allowed characters from
		/// here.
		/// </summary>
		internal const string ValidPasswordChars = "ABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789";
		#endregion

		#region Dependencies

		[Framework.ObjectBuilder.Dependency(NotPresentBehavior = NotPresentBehavior.Ignore)]
		public IPasswordDialogWorkItem PasswordDialogWorkItem { get; set; }

		[ServiceDependency]
		public IMessageManager MessageManager { get; set; }

		[ServiceDependency]
		public Torderel.Arbeitsplatz.Core.Context.IContextMasterService ContextMasterService { get; set; }

		[ServiceDependency]
		public IValidationManager ValidationManager { get; set; }

		#endregion

		#region State

		/// <summary>
		/// The value comes from the work item state under this key.
		/// </summary>
		[State("Torderel.Security.Dcpm.EntryToEdit")]
		public PasswordEntry EntryToEdit
		{
			get
			{
				return entryToEdit;
			}
			set
			{
				// The setter assigns through the public properties rather than the fields, so
				// every bound control is notified.
				entryToEdit = value;

				// A null entry resets every field to empty, so no value from an earlier entry
				// stays visible.
				if (value == null)
				{
					ConsultantNumber = 0;
					Password = string.Empty;
					Comment = string.Empty;
					ModifiedDateTime = null;
					ModifiedUsername = string.Empty;
					return;
				}

				ConsultantNumber = value.ConsultantNumber;
				Password = value.ConsultantNumberPassword;
				Comment = value.Comment;
				ModifiedDateTime = value.ModifiedDateTime;
				ModifiedUsername = value.ModifiedUsername;
			}
		}

		public bool NewPassword
		{
			get { return EntryToEdit == null; }
		}

		public bool ApplyButtonVisible
		{
			get { return NewPassword; }
		}

		public bool ModifiedGroupBoxVisible
		{
			get { return !NewPassword; }
		}

		#endregion

		#region Validation Properties
		/// <summary>
		/// Each attribute names the message id shown when its check fails.
		/// ConsultantNumberAlreadyExists looks up this controller as the result's parent item so
		/// that it can skip the edited entry's own number.
		/// </summary>
		[ValidatorComposition(CompositionType.Or, CompositionResultStyle.FirstFailure, ValidationNullable = false)]
		[NotNullValidator(ValidationNullable = true, ValidationMessageId = "Torderel.Security.Dcpm.Validation.ConsultantNumberEmpty")]
		[StringLengthValidator(1, int.MaxValue, ValidationNullable = false, ValidationMessageId = "Torderel.Security.Dcpm.Validation.ConsultantNumberEmpty")]
		[StringLengthValidator(1, 3, ValidationNullable = false, ValidationNegated = true, ValidationMessageId = "Torderel.Security.Dcpm.Validation.ConsultantNumberTooShort")]
		[StringLengthValidator(7, ValidationNullable = false, ValidationMessageId = "Torderel.Security.Dcpm.Validation.ConsultantNumberTooLong")]
		[CustomValidator(typeof(ConsultantNumberPasswordValidators), "CheckConsultantNumberCharacters", CustomValidationCreationType.Service, ValidationNullable = false, ValidationMessageId = "Torderel.Security.Dcpm.Validation.ConsultantNumberInvalidCharacters")]
		[CustomValidator(typeof(ConsultantNumberPasswordValidators), "ConsultantNumberAlreadyExists", CustomValidationCreationType.Service, ValidationNullable = false, ValidationMessageId = "Torderel.Security.Dcpm.Validation.ConsultantNumberAlreadyExists")]
		public int ConsultantNumber
		{
			get { return consultantNumber; }
			set 
			{ 
				consultantNumber = value;
				RaisePropertyChanged("ConsultantNumber");
			}
		}

		[ValidatorComposition(CompositionType.Or, CompositionResultStyle.FirstFailure, ValidationNullable = false)]
		[NotNullValidator(ValidationNullable = true, ValidationMessageId = "Torderel.Security.Dcpm.Validation.PasswordEmpty")]
		[StringLengthValidator(1, int.MaxValue, ValidationNullable = false, ValidationMessageId = "Torderel.Security.Dcpm.Validation.PasswordEmpty")]
		[StringLengthValidator(1, 6, ValidationNullable = false, ValidationNegated = true, ValidationMessageId = "Torderel.Security.Dcpm.Validation.PasswordTooShort")]
		[StringLengthValidator(7, ValidationNullable = false, ValidationMessageId = "Torderel.Security.Dcpm.Validation.PasswordTooLong")]
		[CustomValidator(typeof(ConsultantNumberPasswordValidators), "CheckPasswordCharacters", CustomValidationCreationType.Service, ValidationNullable = false, ValidationMessageId = "Torderel.Security.Dcpm.Validation.PasswordInvalidCharacters")]
		public string Password
		{
			get { return password; }
			set 
			{ 
				password = value;
				RaisePropertyChanged("Password");
			}
		}

		public string Comment
		{
			get { return comment; }
			set
			{
				comment = value;
				RaisePropertyChanged("Comment");
			}
		}

		/// <summary>
		/// Only EntryToEdit sets the modification stamp, and Save does not pass it on.
		/// </summary>
		public System.DateTime? ModifiedDateTime
		{
			get { return modifiedDateTime; }
			private set
			{
				modifiedDateTime = value;
				RaisePropertyChanged("ModifiedDateTime");
			}
		}

		public string ModifiedUsername
		{
			get { return modifiedUsername; }
			private set
			{
				modifiedUsername = value;
				RaisePropertyChanged("ModifiedUsername");
			}
		}
		#endregion

		public event PropertyChangedEventHandler PropertyChanged;
		/// <summary>
		/// The setters pass their names explicitly, so CallerMemberName only fills in the name when
		/// no argument is given.
		/// </summary>
		void RaisePropertyChanged([CallerMemberName] string propertyName = null)
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}

		#region Private Properties + Methods

		private void OnRefreshList()
		{
			ContextMasterService.ActiveContext.RefreshData();
		}
		#endregion

		#region Internal Methods

		/// <summary>
		/// Closes the dialog only when Save returned true; after a validation failure the dialog
		/// stays open with its inputs unchanged.
		/// </summary>
		internal void SaveAndClose()
		{
			if (!Save())
			{
				return;
			}
				
			PasswordDialogWorkItem.CloseDialog();
		}

		internal bool Save()
		{
			// Validates every attributed property of this controller in one call.
			IValidationResultCollection validationResults = ValidationManager.Validate(this);
			if (validationResults.Any())
			{
				// Only the first failure is reported, so the user sees one problem per attempt.
				IValidationResult validationResult = validationResults.First();
				// The active context is refreshed before the message appears, even though nothing
				// was saved.
				OnRefreshList();

				MessageManager.Show(base.WorkItem, validationResult.MessageId);
				return false;
			}
			
			// Save persists nothing itself. It leaves a fresh entry in state, built from the
			// number, password and comment without the modification fields, for the code that
			// reads this key.
			this.State["Torderel.Security.Dcpm.DataToSave"] = new PasswordEntry(ConsultantNumber, Password, Comment);

			return true;
		}
		#endregion
	}
}
