/*
 * The members page of a role's details: its users and groups.
 */
using Torderel.Framework.PresentationModel.SmartParts;
using Torderel.Framework.StateModel;

namespace Torderel.Security.AccessManagement.PolicyAdministration.Presentation
{
    [SmartPart("Torderel.Security.AccessManagement.PolicyAdministration.Presentation.TorderelRoleDetailsSubjectsView")]
    public class TorderelRoleDetailsSubjectsView : TorderelRoleDetailsTableView
    {
        /// <summary>
        /// Passes the page title and four property/header pairs: display name, given name, surname
        /// and state.
        /// </summary>
        public TorderelRoleDetailsSubjectsView()
            : base(Common.Header_Subjects, "Displayname", Common.Column_Name, "Givenname", Common.Column_Givenname, "Surname", Common.Column_Surname, "State", Common.Column_State)
        {
        }

        [StateChanged("Torderel.Security.AccessManagement.TorderelRoleDetailsSubjects")]
        public void OnSubjectsChanged(object sender, StateChangedEventArgs e)
        {
            // The grid is rebound whenever the subjects state key changes; unlike the resources
            // page, this page does not report its selection.
            this.List.DataSource = e.NewValue;
        }
    }
}
