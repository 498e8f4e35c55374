/*
 * A role's details (quick info): its pages (common, members, resources, history) as tabs and,
 * below them, the restriction values of the resource selected on the resources page.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using Torderel.Framework.PresentationModel.SmartParts;
using Torderel.Framework.StateModel;

namespace Torderel.Security.AccessManagement.PolicyAdministration.Presentation
{
    [SmartPart("Torderel.Security.AccessManagement.PolicyAdministration.Presentation.TorderelRoleDetailsView")]
    public class TorderelRoleDetailsView : SmartPartBase
    {
        private readonly TabControl pages = new TabControl { Name = "pages", Dock = DockStyle.Fill };
        private readonly DataGridView obValues = PolicyTabeView.Grid("obValues", "Value", Common.Header_RestrictionValues);

        public TorderelRoleDetailsView()
        {
            this.Title = Common.Header_DetailsTorderelRole;
            this.obValues.Dock = DockStyle.Bottom;
            this.obValues.Height = 120;
            this.Controls.Add(this.pages);
            this.Controls.Add(this.obValues);
        }

        /// <summary>
        /// The views of the pages, each shown as a tab.
        /// </summary>
        [State("SmartParts")]
        public IList<ISmartPart> SmartParts
        {
            set
            {
                foreach (SmartPartBase view in value)
                {
                    var page = new TabPage(view.Title);
                    view.Dock = DockStyle.Fill;
                    page.Controls.Add(view);
                    this.pages.TabPages.Add(page);
                }
            }
        }

        [StateChanged("Torderel.Security.AccessManagement.TorderelRoleDetailsResourceRightOBs")]
        public void OnResourceRightOBsChanged(object sender, StateChangedEventArgs e)
        {
            this.obValues.DataSource = null;
            this.obValues.DataSource = e.NewValue;
        }
    }
}
