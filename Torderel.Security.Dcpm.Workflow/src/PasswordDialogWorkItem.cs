/*
 * Shared dialog flow for the add and edit password work items. On run it registers itself as
 * IPasswordDialogWorkItem, puts any entry to edit into state, and builds the dialog smart part
 * once. It then shows the dialog in a new SDI workspace and subscribes to its close. Closing
 * through File.SaveAndClose or CloseDialog closes the smart part, and the close handler removes
 * the workspace and terminates the work item. Subclasses handle the saved data in their own
 * state-change handlers.
 */
using System.Collections.Generic;

using Torderel.Arbeitsplatz.Core.Context;
using Torderel.Arbeitsplatz.IEO.PlugIn;
using Torderel.Framework.ActionModel;
using Torderel.Framework.Messages;
using Torderel.Framework.PresentationModel;
using Torderel.Framework.PresentationModel.SmartParts;
using Torderel.Framework.PresentationModel.Workspaces;
using Torderel.Framework.ServiceModel;
using Torderel.Security.Dcpm.Interface.Constants;

namespace Torderel.Security.Dcpm.Workflow
{
    using Interface;
    using Iam.InternalContracts.DataContracts.PasswordManagement;

    /// <summary>Defines the password dialog workitem</summary>
    public abstract class PasswordDialogWorkItem : UIWorkItem, IObjectProviderEntryPoint, IPasswordDialogWorkItem
    {
        /// <summary>Holds the PasswordDialog smart part.</summary>
        private ISmartPart passwordDialogSmartPart;

        /// <summary>Holds the workspace.</summary>
        private IWorkspace workspace;

        /// <summary>Gets or sets the entry to edit</summary>
        public PasswordEntry EntryToEdit { get; set; }

        /// <summary>Gets or sets the password entry manager</summary>
        [ServiceDependency]
        public IPasswordEntryManager PasswordEntryManager { get; set; }

        /// <summary>Gets or sets the smart part manager.</summary>
        /// <value>The smart part manager.</value>
        [ServiceDependency]
        public ISmartPartManager SmartPartManager { get; set; }

        /// <summary>Gets or sets the Workspace Manager</summary>
        /// <value>The workspace manager.</value>
        [ServiceDependency]
        public IWorkspaceManager WorkspaceManager { get; set; }

        /// <summary>Gets or sets the context master service</summary>
        [ServiceDependency]
        public IContextMasterService ContextMasterService { get; set; }

        /// <summary>
        ///    Gets or sets the manager for administration of message boxes in applications. 
        /// </summary>
        [ServiceDependency]
        public IMessageManager MessageManager { get; set; }

        /// <summary>Called on start of running work item</summary>
        protected override void OnRunStarted()
        {
            // Subclasses call this only when they want the dialog shown; EditPasswordWorkItem
            // skips it after a failed read.
            base.OnRunStarted();

            // Makes this instance available under IPasswordDialogWorkItem to objects built in its
            // Items, including the dialog smart part created below.
            this.Items.RegisterDependency(typeof(IPasswordDialogWorkItem), null, this);

            // For add, EntryToEdit stays null, so no entry is put into state.
            if (this.EntryToEdit != null)
            {
                this.State["Torderel.Security.Dcpm.EntryToEdit"] = this.EntryToEdit;
            }

            // Created only on the first run of this instance and reused if Run is called again.
            if (this.passwordDialogSmartPart == null)
            {
                this.passwordDialogSmartPart = this.SmartPartManager.AddNewSmartPart(
                    "Torderel.Security.Dcpm.Presentation.ConsultantNumberPasswordDialog",
                    "Torderel.Security.Dcpm.Presentation.ConsultantNumberPasswordDialog",
                    this);
            }

            // A new SDI workspace is created on every run, and the close handler removes it again.
            this.workspace = this.WorkspaceManager.AddNewWorkspace(null, "Torderel.Framework.PresentationModel.Workspaces.SdiWorkspace", this);
            // Removing before adding keeps the handler attached once, even when the workspace
            // raises the event more than once.
            this.workspace.SmartPartClosed -= this.WorkspaceSmartPartClosed;
            this.workspace.SmartPartClosed += this.WorkspaceSmartPartClosed;
            this.workspace.Show(this.passwordDialogSmartPart);

            // The SDI workspace shows the dialog modally, so this runs once it is closed, after
            // WorkspaceSmartPartClosed has already requested termination.
            this.Terminate();
        }

        /// <summary>Closes the dialog.</summary>
        [ActionTarget("File.SaveAndClose")]
        public void OnClose()
        {
            // Closing fires SmartPartClosed, which does the cleanup in WorkspaceSmartPartClosed.
            this.workspace.Close(this.passwordDialogSmartPart);
        }

        /// <summary>
        /// Removes a closed smart part.
        /// </summary>
        /// <param name="sender">The source of the method event.</param>
        /// <param name="e">The <see cref="WorkspaceEventArgs"/> instance containing the event data.</param>
        private void WorkspaceSmartPartClosed(object sender, WorkspaceEventArgs e)
        {
            // Unsubscribes first, so this cleanup runs only once per workspace.
            this.workspace.SmartPartClosed -= this.WorkspaceSmartPartClosed;
            this.WorkspaceManager.RemoveWorkspace(this.workspace, this);

            this.Terminate();
        }

        /// <summary>
        /// Activates the entrypoint
        /// </summary>
        public void ActivateEntryPoint()
        {
            // Running opens the dialog through OnRunStarted.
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
        /// Closes the dialog without performing any checks.
        /// </summary>
        public void CloseDialog()
        {
            // Same effect as OnClose. The workspace is null until the first run, so calling this
            // earlier throws.
            this.workspace.Close(this.passwordDialogSmartPart);
        }
    }
}
