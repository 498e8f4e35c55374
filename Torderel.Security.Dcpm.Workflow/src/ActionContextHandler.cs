/*
 * Routes the plug-in's New, Edit, Delete, Refresh and Print commands to work items, and answers
 * the framework's status queries that decide whether each command is shown and enabled. The active
 * context arrives through SetActiveContext and is kept in ownContext. Edit and delete read the
 * selected consultant number from that context through InternalStaticMethods, and refresh asks the
 * context to reload. Printing is passed on to the injected IMainWorkItem, which MainWorkItem
 * registers as itself. The handlers that read ownContext need SetActiveContext to have run first,
 * because the context is dereferenced without a null check.
 */
using System.Collections.Generic;

using Torderel.Arbeitsplatz.Core.Business;
using Torderel.Arbeitsplatz.Core.Context;
using Torderel.Arbeitsplatz.Core.Interface.Util;
using Torderel.Framework.ActionModel;
using Torderel.Framework.ObjectBuilder;
using Torderel.Framework.WorkItemModel;
using Torderel.Security.Dcpm.Interface;
using Torderel.Security.Iam.InternalContracts;

namespace Torderel.Security.Dcpm.Workflow
{
    /// <summary>
    /// Defines an action context awared ActionContextHandler of DCPM business logic
    /// </summary>
    [ActionContextAttribute("ContextContent")]
    public sealed class ActionContextHandler : IActionContextAwareHandler
    {
        /// <summary>
        /// Object for providing main working item of AM
        /// </summary>
        [Dependency]
        public IMainWorkItem MainWorkItem { get; set; }

        /// <summary>
        /// Object of main working item of this plugIn
        /// </summary>
        private readonly WorkItem workItem;
        /// <summary>
        /// Null until SetActiveContext runs; the edit and delete handlers and their status checks
        /// all read the selection through it.
        /// </summary>
        private IContext ownContext;

        /// <summary>
        /// Initializes a new instance of the <see cref="ActionContextHandler" /> class with given value
        /// </summary>
        /// <param name="workItem">The main work item of this plugIn</param>
        [InjectionConstructor]
        public ActionContextHandler([Dependency] WorkItem workItem)
        {
            // Parent work item under whose Items the add, edit and delete work items are created
            // by key.
            this.workItem = workItem;
        }

        /// <summary>Adds new password entry</summary>
        [ActionTarget("File.New")]
        public void OnAddNew()
        {
            // The add dialog is created under its registered key and run. Run shows the dialog,
            // and Terminate follows at once; the dialog's own close handler also terminates it.
            var addPasswordWorkItem = this.workItem.Items.AddNew<AddPasswordWorkItem>("Torderel.Security.Dcpm.Workflow.AddPasswordWorkItem");
            addPasswordWorkItem.Run();
            addPasswordWorkItem.Terminate();
        }

        /// <summary>
        /// Checks whether an op can be executed or not
        /// </summary>
        /// <param name="status">Query result holding necessary information</param>
        [ActionStatus("File.New")]
        public void OnAddNewState(CommandStatusQueryResult status)
        {
            status.Visible = true;
            status.Executable = true;
        }

        /// <summary>
        /// Edits an existing password
        /// </summary>
        [ActionTarget("Edit.EditEntry")]
        public void OnEdit()
        {
            var editPasswordWorkItem = this.workItem.Items.AddNew<EditPasswordWorkItem>("Torderel.Security.Dcpm.Workflow.EditPasswordWorkItem");
            // Gives -1 when no entry is selected. EditPasswordWorkItem.OnRunStarted reads the
            // selection again from the context master service and overwrites this value.
            editPasswordWorkItem.ConsultantNumberToEdit = InternalStaticMethods.GetConsultantNumberOfSelectedPassword(ownContext);
            editPasswordWorkItem.Run();
            editPasswordWorkItem.Terminate();
        }

        /// <summary>
        /// Checks whether an op can be executed or not
        /// </summary>
        /// <param name="status">Query result holding necessary information</param>
        [ActionStatus("Edit.EditEntry")]
        public void OnEditState(CommandStatusQueryResult status)
        {
            status.Visible = true;
            var consultantNumber = InternalStaticMethods.GetConsultantNumberOfSelectedPassword(ownContext);
            // A selected entry with number 42 gives 42 and enables the command; no selection gives
            // -1 and disables it. If more than one active object carries the content key, the
            // helper's SingleOrDefault throws.
            status.Executable = consultantNumber >= 0;
        }

        /// <summary>
        /// Deletes an existing password
        /// </summary>
        [ActionTarget("Edit.Delete")]
        public void OnDelete()
        {
            // No Terminate call follows here, because DeletePasswordWorkItem.OnRunStarted
            // terminates itself after the question and the delete.
            var deletePasswordWorkItem = this.workItem.Items.AddNew<DeletePasswordWorkItem>("Torderel.Security.Dcpm.Workflow.DeletePasswordWorkItem");
            // A value of -1 makes the delete work item skip both the question and the deletion.
            deletePasswordWorkItem.ConsultantNumberToDelete = InternalStaticMethods.GetConsultantNumberOfSelectedPassword(ownContext);
            deletePasswordWorkItem.Run();
        }

        /// <summary>
        /// Checks whether an op can be executed or not
        /// </summary>
        /// <param name="status">Query result holding necessary information</param>
        [ActionStatus("Edit.Delete")]
        public void OnDeleteState(CommandStatusQueryResult status)
        {
            status.Visible = true;
            var consultantNumber = InternalStaticMethods.GetConsultantNumberOfSelectedPassword(ownContext);
            // Same rule as editing: the command is enabled only for a selection that yields a
            // non-negative consultant number.
            status.Executable = consultantNumber >= 0;
        }

        /// <summary>
        /// Refreshes GridView content
        /// </summary>
        [ActionTarget("View.Refresh")]
        public void OnRefresh()
        {
            // Reloading is left entirely to the active context; nothing else is cleared or reset
            // here.
            this.ownContext.RefreshData();
        }

        /// <summary>
        /// Checks whether an op can be executed or not
        /// </summary>
        /// <param name="status">Query result holding necessary information</param>
        [ActionStatus("View.Refresh")]
        public void OnRefreshState(CommandStatusQueryResult status)
        {
            status.Visible = true;
            status.Executable = true;
        }

        /// <summary>
        /// Checks whether an op can be executed or not
        /// </summary>
        /// <param name="status">Query result holding necessary information</param>
        [ActionStatus("File.PrintGrid")]
        [ActionStatus("File.Print")]
        public void OnFilePrintGrid(CommandStatusQueryResult status)
        {
            // One status handler serves both print command names, and both are always enabled.
            status.Visible = true;
            status.Executable = true;
        }

        /// <summary>Prints grid content</summary>
        [ActionTarget("File.PrintGrid")]
        [ActionTarget("File.Print")]
        public void OnFilePrintGrid()
        {
            // MainWorkItem implements this by raising its PrintGrid event, when that event has
            // subscribers.
            this.MainWorkItem.PrintGrid();
        }

        /// <summary>
        /// Sets associated action contexts
        /// </summary>
        /// <param name="activeObjectContexts">List of currently active object contexts</param>
        public void SetActionObjectContext(IList<IActiveObjectContext> activeObjectContexts)
        {
        }

        /// <summary>
        /// Sets current context
        /// </summary>
        /// <param name="activeContext">Instance of currently active context</param>
        public void SetActiveContext(IContext activeContext)
        {
            // MainWorkItem calls this once, right after creating the handler, passing its own
            // context.
            this.ownContext = activeContext;
        }
    }
}
