/*
 * The history page of a role's details: its changes, when and by whom.
 */
using Torderel.Framework.PresentationModel.SmartParts;
using Torderel.Framework.StateModel;

namespace Torderel.Security.AccessManagement.PolicyAdministration.Presentation
{
    /// <summary>
    /// Four column pairs for the list: timestamp, who changed it, the change and its description;
    /// the page has no second grid.
    /// </summary>
    [SmartPart("Torderel.Security.AccessManagement.PolicyAdministration.Presentation.TorderelRoleDetailsHistoryView")]
    public class TorderelRoleDetailsHistoryView : TorderelRoleDetailsTableView
    {
        public TorderelRoleDetailsHistoryView()
            : base(Common.Header_History, "Timestamp", Common.Column_Timestamp, "ChangedBy", Common.Column_ChangedBy, "Change", Common.Column_Change, "Description", Common.Column_Description)
        {
        }

        [StateChanged("Torderel.Security.AccessManagement.TorderelRoleDetailsHistory")]
        public void OnHistoryChanged(object sender, StateChangedEventArgs e)
        {
            // The State value is bound as it stands, so whatever object the work item puts under
            // the history key becomes the list's source, and null empties the grid.
            this.List.DataSource = e.NewValue;
        }
    }
}
