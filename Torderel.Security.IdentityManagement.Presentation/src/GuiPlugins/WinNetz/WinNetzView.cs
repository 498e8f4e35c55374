/*
 * The Windows-network plug-in's view (catalog key "…Presentation.WinNetzView"): the tabs of the
 * directory account the plug-in work item edits, Common (logon name, container and whether the
 * password must be changed; the logon name is entered for a new account only) and Groups (the
 * groups tab page). It builds the plug-in's controller for the account (its input is enabled unless
 * the directory is read-only) and tells it the active tab, so that a tab page sets itself up when it
 * is first shown; the groups tab page then loads its data.
 */
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Torderel.Framework.ObjectBuilder;
using Torderel.Framework.PresentationModel.SmartParts;
using Torderel.Security.IdentityManagement.ClientInterfaces.GuiPlugIn;

namespace Torderel.Security.IdentityManagement.Presentation.GuiPlugins.WinNetz
{
    [SmartPart("Torderel.Security.IdentityManagement.Presentation.WinNetzView")]
    public class WinNetzView : IdentityGuiPlugInView
    {
        private const string GroupViewId = "Torderel.Security.IdentityManagement.Presentation.GuiPlugins.WinNetz.WinNetzTabPageGroupView";

        [InjectionConstructor]
        public WinNetzView([Dependency(NotPresentBehavior = NotPresentBehavior.CreateNew)] WinNetzController controller)
        {
            var plugIn = (GuiPlugInWorkItem)controller.WorkItem;
            plugIn.Items.RegisterDependency(typeof(WinNetzController), null, controller);
            controller.ProviderInfo = plugIn.ProviderInfo;
            controller.BaseIdentity = plugIn.BaseIdentity;
            controller.InputEnabled = !controller.IdentityManager.Settings.AdReadOnly;
            var common = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 2, Padding = new Padding(10) };
            common.Controls.Add(new Label { Text = Resource.LogOnName, AutoSize = true });
            var logOnName = new TextBox { Name = "logOnName", ReadOnly = controller.BaseIdentity.Identifier != null, Width = 400 };
            logOnName.DataBindings.Add("Text", controller, nameof(controller.LogOnName), false, DataSourceUpdateMode.OnPropertyChanged);
            common.Controls.Add(logOnName);
            common.Controls.Add(new Label { Text = Resource.Container, AutoSize = true });
            var container = new ComboBox { Name = "container", Width = 400, Enabled = controller.InputEnabled };
            container.Items.AddRange(new[] { controller.ParentContainerName }.Concat(controller.ParentContainerList).Where(name => !string.IsNullOrEmpty(name)).Distinct().ToArray());
            container.DataBindings.Add("Text", controller, nameof(controller.ParentContainerName), false, DataSourceUpdateMode.OnPropertyChanged);
            common.Controls.Add(container);
            var mustChangePassword = new CheckBox { Name = "mustChangePassword", Text = Resource.UserMustChangePassword, AutoSize = true, Enabled = controller.InputEnabled };
            mustChangePassword.DataBindings.Add("Checked", controller, nameof(controller.UserMustChangePassword), false, DataSourceUpdateMode.OnPropertyChanged);
            common.Controls.Add(mustChangePassword);
            common.SetColumnSpan(mustChangePassword, 2);
            var groups = (WinNetzTabPageGroupView)plugIn.Services.Get<ISmartPartManager>(true).AddNewSmartPart(GroupViewId, GroupViewId, plugIn);
            groups.GuiPlugIn = this;
            groups.Dock = DockStyle.Fill;
            var tabs = new TabControl { Name = "tabs", Dock = DockStyle.Fill };
            tabs.TabPages.Add(new TabPage(Resource.TabCommon) { Controls = { common } });
            tabs.TabPages.Add(new TabPage(Resource.TabGroups) { Controls = { groups } });
            tabs.SelectedIndexChanged += (sender, e) =>
            {
                controller.ActiveTabPage = (WinNetzTabPage)tabs.SelectedIndex;
                tabs.SelectedTab.Invalidate(true);
                if (controller.ActiveTabPage == WinNetzTabPage.Groups)
                {
                    // Painting sets the tab page up (once), then its data is loaded (once).
                    groups.Refresh();
                    groups.LoadAndFillData();
                }
            };
            this.Controls.Add(tabs);
            this.Size = new Size(720, 480);
        }
    }
}
