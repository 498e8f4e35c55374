/*
 * Backs the password list: it keeps the entries that the main work item loads into state, writes
 * the selected consultant number into the page's active object, and opens the selected entry.
 */
using System.Collections.Generic;
using System.ComponentModel;
using Torderel.Arbeitsplatz.Core.Business;
using Torderel.Arbeitsplatz.Core.Context;
using Torderel.Framework.EventModel;
using Torderel.Framework.PresentationModel;
using Torderel.Framework.ServiceModel;
using Torderel.Framework.StateModel;
using Torderel.Security.Dcpm.Interface;
using Torderel.Security.Dcpm.Interface.Constants;
using Torderel.Security.Iam.InternalContracts.DataContracts.PasswordManagement;

namespace Torderel.Security.Dcpm.Presentation
{
	public class PasswordListController : Controller
	{
		[ServiceDependency]
		public IContextMasterService ContextMasterService { get; set; }

		/// <summary>
		/// The entries the grid shows; changed in place by the view.
		/// </summary>
		public BindingList<PasswordEntry> PasswordEntries { get; } = new BindingList<PasswordEntry>();

		[StateChanged("Torderel.Security.Dcpm.AllPasswords", ThreadOption.UserInterface)]
		public void OnAllPasswordsChanged(object sender, StateChangedEventArgs e)
		{
			this.PasswordEntries.Clear();
			foreach (var passwordEntry in (IEnumerable<PasswordEntry>)e.NewValue)
			{
				this.PasswordEntries.Add(passwordEntry);
			}
		}

		public void UpdateActiveContentWithSelectedConsultantNumber(int consultantNumber)
		{
			var activeObject = new ActiveObjectContext { Key = GlobalConstants.ContentEntryTypeKey, Type = "BROWSING" };
			activeObject.Data[GlobalConstants.ConsultantNumberActiveContextKey] = consultantNumber.ToString();
			this.ContextMasterService.ActiveContext.ActivateActiveObjects(activeObject);
		}

		public void DeactivateActiveContent()
		{
			this.ContextMasterService.ActiveContext.ActivateActiveObjects(
				new ActiveObjectContext { Key = GlobalConstants.ContentEntryTypeKey, Type = "BROWSING" });
		}

		public void OpenEntry(int consultantNumber)
		{
			this.UpdateActiveContentWithSelectedConsultantNumber(consultantNumber);
			((IMainWorkItem)this.WorkItem).EditEntry();
		}
	}
}
