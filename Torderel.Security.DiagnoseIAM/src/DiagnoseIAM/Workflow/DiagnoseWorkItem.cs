/*
 * Registered as a singleton work item, it also serves as a tool page entry: activating the entry
 * runs the work item the first time, and once OnRunStarted has set the flag, it only activates the
 * item again.
 */
using Torderel.Framework.PresentationModel;
using Torderel.Framework.PresentationModel.Workspaces;
using Torderel.Framework.WorkItemModel;
using Torderel.ProDiag.PlugInInterfaces;
using System;
namespace Torderel.Security.DiagnoseIAM.Workflow
{
	[WorkItem("Torderel.Security.DiagnoseIAM.Workflow.DiagnoseWorkItem", Singleton = true)]
	public sealed class DiagnoseWorkItem : UIWorkItem, IToolPageEntry
	{
		/// <summary>
		/// Set only in OnRunStarted; while it is false, ActivateEntryPoint calls Run instead of
		/// Activate.
		/// </summary>
		private bool runStarted;
		private IWorkspace workspace;
		protected override void OnInitialized()
		{
			base.OnInitialized();
		}
		protected override void OnRunStarted()
		{
			base.OnRunStarted();
			base.Activate();
			this.runStarted = true;
		}
		protected override void OnActivated()
		{
			base.OnActivated();
		}
		void IToolPageEntry.ActivateEntryPoint()
		{
			if (this.runStarted)
			{
				base.Activate();
				return;
			}
			base.Run();
		}
		public void SetWorkspace(string workspaceKey)
		{
			// Each call replaces the stored workspace with the one found under the given key.
			this.workspace = base.Workspaces[workspaceKey];
		}
		public void SaveContent()
		{
		}
		public void RefreshContent()
		{
		}
		public event EventHandler BecameDirty;
		public event EventHandler Saved;
	}
}
