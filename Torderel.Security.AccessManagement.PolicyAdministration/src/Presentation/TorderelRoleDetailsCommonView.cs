/*
 * The common page of a role's details: its name and description; a role without details is
 * reported by the message its data holds.
 */
using System.Data;
using Torderel.Framework.Messages;
using Torderel.Framework.PresentationModel.SmartParts;
using Torderel.Framework.ServiceModel;
using Torderel.Framework.StateModel;

namespace Torderel.Security.AccessManagement.PolicyAdministration.Presentation
{
    /// <summary>
    /// Shows the common table put into the work item's State, and reports the messages of the data
    /// set it belongs to.
    /// </summary>
    [SmartPart("Torderel.Security.AccessManagement.PolicyAdministration.Presentation.TorderelRoleDetailsCommonView")]
    public class TorderelRoleDetailsCommonView : TorderelRoleDetailsTableView
    {
        public TorderelRoleDetailsCommonView()
            : base(Common.Header_Common, "Displayname", Common.Column_Name, "Description", Common.Column_Description)
        {
        }

        [ServiceDependency]
        public IMessageManager MessageManager { get; set; }

        [StateChanged("Torderel.Security.AccessManagement.TorderelRoleDetailsCommon")]
        public void OnCommonChanged(object sender, StateChangedEventArgs e)
        {
            var table = (DataTable)e.NewValue;
            this.List.DataSource = table;
            // A table outside a DataSet carries no messages; otherwise each row of the data set's
            // Messages table is shown by its MessageId, which is how a role without details is
            // reported on this page.
            if (table.DataSet != null)
            {
                foreach (DataRow message in table.DataSet.Tables["Messages"].Rows)
                {
                    this.MessageManager.Show(this, (string)message["MessageId"]);
                }
            }
        }
    }
}
