/*
 * The rights administration's main tab: its pages (users, resources, online) are tab pages of the
 * workspace "tabWorkspacePolicy"; choosing one switches the main work item to it and has the
 * commands' status asked anew.
 */
using System;
using System.Windows.Forms;
using Torderel.Framework.ActionModel;
using Torderel.Framework.ObjectBuilder;
using Torderel.Framework.PresentationModel.SmartParts;
using Torderel.Framework.PresentationModel.Workspaces;
using Torderel.Framework.ServiceModel;
using Torderel.Framework.WorkItemModel;

namespace Torderel.Security.AccessManagement.PolicyAdministration.Presentation
{
    [SmartPart("Torderel.Security.AccessManagement.PolicyAdministration.Presentation.PolicyContentView")]
    public class PolicyContentView : SmartPartBase
    {
        private readonly TabWorkspace tabWorkspacePolicy = new TabWorkspace { Name = "tabWorkspacePolicy", Dock = DockStyle.Fill };

        public PolicyContentView()
        {
            this.Title = Common.AccessManagementMainTabTitle;
            this.Controls.Add(this.tabWorkspacePolicy);
            this.tabWorkspacePolicy.SelectedIndexChanged += this.OnSelectedIndexChanged;
        }

        [ServiceDependency]
        public WorkItem WorkItem { get; set; }

        [Dependency]
        public IMainWorkItem MainWorkItem { get; set; }

        [ServiceDependency]
        public IActionManager ActionManager { get; set; }

        private void OnSelectedIndexChanged(object sender, EventArgs e)
        {
            // The pages select themselves while the tab is built; the main work item records the
            // selected page when its first show is done.
            if (this.WorkItem.State["Torderel.Security.AccessManagement.SelectedTabe"] != null && this.tabWorkspacePolicy.SelectedTab != null)
            {
                this.MainWorkItem.SetSelectedTabe(this.tabWorkspacePolicy.SelectedTab.Text);
                this.ActionManager.QueryStatus();
            }
        }
    }
}
