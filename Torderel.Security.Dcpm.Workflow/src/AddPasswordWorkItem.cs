/*
 * Creates a new password entry from the shared password dialog. When the dialog publishes the data
 * to save, the handler runs on the publisher's thread and calls the manager's create operation. On
 * success it keeps the new consultant number; otherwise it shows the service's message id and
 * text.
 */
using Torderel.Framework.EventModel;
using Torderel.Framework.ServiceModel;
using Torderel.Framework.StateModel;
using Torderel.Framework.WorkItemModel;
using Torderel.Security.AccessManagement.DataContracts;

namespace Torderel.Security.Dcpm.Workflow
{
    using Interface.Constants;

    /// <summary>Defines the add password workitem</summary>
    [WorkItem("Torderel.Security.Dcpm.Workflow.AddPasswordWorkItem")]
    public sealed class AddPasswordWorkItem : PasswordDialogWorkItem
    {
        /// <summary>
        ///     Gets the consultant number of created item after successful adding
        /// </summary>
        public int LastCreatedConsultantNumber { get; private set; }

        /// <summary>
        ///     Attempts to save modified passwords.
        /// </summary>
        /// <param name="sender">The source of the method event.</param>
        /// <param name="e">State that has been changed.</param>
        [StateChanged("Torderel.Security.Dcpm.DataToSave", ThreadOption.Publisher)]
        public void OnPasswordEdit(object sender, StateChangedEventArgs e)
        {
            var newPasswordEntry = (PasswordEntry) e.NewValue;
            var result = PasswordEntryManager.CreatePasswordEntry(newPasswordEntry);

            // A null result counts as success, just like a Success category. Any other category
            // shows, for example, "4711 - text" built from MessageId and MessageText.
            if ( (result == null) || (result.ResultCategory == ResultCategoryTypes.Success))
            {
                // If the published value was null, no number is recorded and
                // LastCreatedConsultantNumber keeps its previous value, 0 by default.
                if (newPasswordEntry != null)
                {
                    LastCreatedConsultantNumber = newPasswordEntry.ConsultantNumber;
                }
            }
            else
            {
                MessageManager.Show(this, MessageKeys.ErrorOnCreatingPasswordEntry, result.MessageId + " - " + result.MessageText);
            }
        }
    }
}
