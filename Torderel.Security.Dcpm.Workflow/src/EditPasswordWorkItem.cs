/*
 * Edits an existing password entry through the shared dialog. On run it reads the selected
 * consultant number from the active context, loads the entry, and opens the dialog only if loading
 * succeeded. On save it first checks that the entry still exists and skips unchanged data. It then
 * updates the entry under its old number, raising RefreshList when the entry has vanished or the
 * update fails.
 */
using System;

using Torderel.Framework.EventModel;
using Torderel.Framework.ServiceModel;
using Torderel.Framework.StateModel;
using Torderel.Framework.WorkItemModel;
using Torderel.Security.AccessManagement.DataContracts;
using Torderel.Security.Dcpm.Interface.Constants;

namespace Torderel.Security.Dcpm.Workflow
{
    using Interface;

    /// <summary>
    ///     Defines the edit password workitem
    /// </summary>
    [WorkItem("Torderel.Security.Dcpm.Workflow.EditPasswordWorkItem")]
    public sealed class EditPasswordWorkItem : PasswordDialogWorkItem
    {
        /// <summary>
        /// Object which holds initial password entry from entry
        /// </summary>
        private PasswordEntry passwordEntry;

        /// <summary>
        ///     Gets or sets the consultant number of entry to edit
        /// </summary>
        public int ConsultantNumberToEdit { get; set; }

        /// <summary>
        /// An event for refreshing list after edit
        /// </summary>
        [EventPublication("Torderel.Security.Dcpm.RefreshList")]
        public event EventHandler RefreshList;

        /// <summary>
        /// Called when [refresh list]
        /// </summary>
        private void OnRefreshList()
        {
            // Raised only when something is subscribed; with no subscribers nothing happens.
            this.RefreshList?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        ///     Called on start of running work item
        /// </summary>
        protected override void OnRunStarted()
        {
            // Overwrites any number a caller set, so the current selection always decides what is
            // edited.
            this.ConsultantNumberToEdit = InternalStaticMethods.GetConsultantNumberOfSelectedPassword(ContextMasterService.ActiveContext);

            // A -1 from an empty selection is passed on as is. The Result is read without a null
            // check.
            var getPasswordEntryResponse = PasswordEntryManager.ReadPasswordEntry(ConsultantNumberToEdit);

            if (getPasswordEntryResponse.Result.ResultCategory == ResultCategoryTypes.Success)
            {
                this.passwordEntry = getPasswordEntryResponse.PasswordEntry;
                // The loaded entry also becomes EntryToEdit, so the base class puts it into state
                // for the dialog.
                this.EntryToEdit = passwordEntry;

                // The base dialog flow runs only after a successful read. On failure no dialog
                // opens; the error is shown and the work item ends.
                base.OnRunStarted();
            }
            else
            {
                MessageManager.Show(this, MessageKeys.ErrorOnReadingPasswordEntry, getPasswordEntryResponse.Result.MessageId + " - " + getPasswordEntryResponse.Result.MessageText);
                this.Terminate();
            }
        }

        /// <summary>Attempts to save modified passwords.</summary>
        /// <param name="sender">The source of the method event.</param>
        /// <param name="e">State that has been changed.</param>
        [StateChanged("Torderel.Security.Dcpm.DataToSave", ThreadOption.Publisher)]
        public void OnPasswordEdit(object sender, StateChangedEventArgs e)
        {
            // Null when the read failed or the dialog was never opened; saves are then ignored.
            if (passwordEntry != null)
            {
                // Reads the entry again to detect a deletion made while the dialog was open; any
                // non-Success read is treated as a deleted entry.
                var getPasswordEntryResponse = PasswordEntryManager.ReadPasswordEntry(EntryToEdit.ConsultantNumber);

                if (getPasswordEntryResponse.Result.ResultCategory != ResultCategoryTypes.Success)
                {
                    this.OnRefreshList();
                    MessageManager.Show(this, MessageKeys.EntryDeleted);
                    return;
                }

                // Relies on PasswordEntry.Equals; when the submitted entry equals the loaded one,
                // no update is sent.
                if (EntryToEdit.Equals((PasswordEntry)e.NewValue))
                {
                    return;
                }

                // The loaded number is the key and the submitted entry carries the new values.
                // Loading 42 and submitting an entry with 43 gives UpdatePasswordEntry(42, entry
                // with 43).
                var updateResult = PasswordEntryManager.UpdatePasswordEntry(passwordEntry.ConsultantNumber, (PasswordEntry)e.NewValue);

                // A null result counts as success. On failure the list is refreshed first, then
                // the service message is shown.
                if (updateResult != null && updateResult.ResultCategory != ResultCategoryTypes.Success)
                {
                    this.OnRefreshList();
                    MessageManager.Show(this, MessageKeys.ErrorOnUpdatingPasswordEntry, updateResult.MessageId + " - " + updateResult.MessageText);
                }
            }
        }

        /// <summary>
        /// Activates the entrypoint
        /// </summary>
        public new void ActivateEntryPoint()
        {
            // This hides the base method rather than overriding it. Calls made through the base
            // type or through IObjectProviderEntryPoint reach
            // PasswordDialogWorkItem.ActivateEntryPoint, while OnRunStarted reads the selection
            // itself in either case.
            this.ConsultantNumberToEdit = InternalStaticMethods.GetConsultantNumberOfSelectedPassword(ContextMasterService.ActiveContext);
            this.Run();
        }
    }
}
