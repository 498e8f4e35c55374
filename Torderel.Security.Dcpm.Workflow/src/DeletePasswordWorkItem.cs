/*
 * Deletes one password entry after the user confirms. ActionContextHandler sets
 * ConsultantNumberToDelete and runs this work item; used as an entry point, it reads the number
 * from the active context of the context master service instead. OnRunStarted asks a yes/no
 * question and calls the manager's delete. It shows the service's message if the delete fails, and
 * terminates itself on every path, so callers do not terminate it.
 */
using Torderel.Arbeitsplatz.Core.Context;
using Torderel.Arbeitsplatz.IEO.PlugIn;
using Torderel.Framework.EventModel;
using Torderel.Framework.Messages;
using Torderel.Framework.PresentationModel;
using Torderel.Framework.ServiceModel;
using Torderel.Framework.WorkItemModel;
using Torderel.Security.AccessManagement.DataContracts;
using Torderel.Security.Dcpm.Interface.Constants;
using Torderel.Security.Iam.InternalContracts.DataContracts.PasswordManagement;

using System.Collections.Generic;

namespace Torderel.Security.Dcpm.Workflow
{
    /// <summary>Defines the delete password workitem</summary>
    [WorkItem("Torderel.Security.Dcpm.Workflow.DeletePasswordWorkItem")]
    public sealed class DeletePasswordWorkItem : UIWorkItem, IObjectProviderEntryPoint
    {
        /// <summary>
        ///     Gets or sets the context master service
        /// </summary>
        [ServiceDependency]
        public IContextMasterService ContextMasterService { get; set; }

        /// <summary>
        ///     Gets or sets the password entry manager
        /// </summary>
        [ServiceDependency]
        public IPasswordEntryManager PasswordEntryManager { get; set; }


        /// <summary>
        ///    Gets or sets the manager for administration of message boxes in applications. 
        /// </summary>
        [ServiceDependency]
        public IMessageManager MessageManager { get; set; }

        /// <summary>
        ///     Gets or sets an object value denoting id of PasswordEntry to delete
        /// </summary>
        public int ConsultantNumberToDelete { get; set; }

        /// <summary>
        /// Activates the entrypoint
        /// </summary>
        public void ActivateEntryPoint()
        {
            // Yields -1 when no password entry is selected, and OnRunStarted then skips straight
            // to termination.
            this.ConsultantNumberToDelete = InternalStaticMethods.GetConsultantNumberOfSelectedPassword(ContextMasterService.ActiveContext);
            this.Run();
        }

        /// <summary>
        /// De-Activates an entrypoint
        /// </summary>
        public void DeActivateEntryPoint()
        {
        }

        /// <summary>
        /// Sets the activation action parameter instance
        /// </summary>
        /// <param name="parameter">Instance of an activation action parameter</param>
        public void SetActivationActionParameter(ObjectActivationActionParameter parameter)
        {
        }

        /// <summary>
        /// Sets additional object specific custom parameter in dictionary container
        /// </summary>
        /// <param name="parameter">Dictionary containing additional parameters</param>
        public void SetCustomParameter(Dictionary<string, object> parameter)
        {
        }

        /// <summary>
        /// Called on start of running work item
        /// </summary>
        protected override void OnRunStarted()
        {
            base.OnRunStarted();

            // -1 means no selection. Zero still counts as a valid number and leads to the
            // question.
            if (this.ConsultantNumberToDelete >= 0)
            {
                // The consultant number is passed as the message argument, so the question can
                // name the entry.
                var result = this.MessageManager.Show<MessageResult>(this, MessageKeys.DeletePasswordEntryQuestion, ConsultantNumberToDelete);
                // Any answer other than Yes leaves the entry untouched.
                if (result == MessageResult.Yes)
                {
                    var operationResult = this.PasswordEntryManager.DeletePasswordEntry(ConsultantNumberToDelete);
                    // A null result counts as success, as in AddPasswordWorkItem; only a
                    // non-Success category is reported as "MessageId - MessageText".
                    if (operationResult != null && operationResult.ResultCategory != ResultCategoryTypes.Success)
                    {
                        this.MessageManager.Show(this, MessageKeys.ErrorOnDeletingPasswordEntry, operationResult.MessageId + " - " + operationResult.MessageText);
                    }
                }
            }

            // Reached after both the confirmed and the declined path, and also when there is no
            // selection.
            this.Terminate();
        }
    }
}
