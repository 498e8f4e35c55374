/*
 * The users page: the subjects and the selected one's right per resource, with its restriction
 * values; every resource is listed, without an effect where the subject has no right. It selects
 * the subject chosen in the identity management when it is set. When a right of a resource whose
 * rights are in an invalid version is selected, it asks for the repair (RepairInvalidRight).
 */
using System;
using System.Data;
using System.Linq;
using Torderel.Framework.EventModel;
using Torderel.Framework.PresentationModel.SmartParts;
using Torderel.Framework.StateModel;

namespace Torderel.Security.AccessManagement.PolicyAdministration.Presentation
{
    [SmartPart("Torderel.Security.AccessManagement.PolicyAdministration.Presentation.UserTabeViewNew")]
    public class UserTabeViewNew : PolicyTabeView
    {
        public UserTabeViewNew()
            : base(Common.Header_UserTabe, "Subjects", "SubjectId", "Torderel.Security.AccessManagement.CurrentUserSubjectId", 1,
                "Displayname", Common.Column_Subject,
                "Resource", Common.Column_Resource, "ResourcePath", Common.Column_ResourcePath, "Effect", Common.Column_Effect,
                "RestrictionValues", Common.Column_RestrictionValues)
        {
        }

        [EventPublication("Torderel.Security.AccessManagement.RepairInvalidRight")]
        public event EventHandler<DataEventArgs<string>> RepairInvalidRight;

        [StateChanged("Torderel.Security.AccessManagement.SelectedSubjectInIdentityManagement")]
        public void OnSelectedSubjectInIdentityManagementChanged(object sender, StateChangedEventArgs e)
        {
            this.Select(e.NewValue);
        }

        [StateChanged("Torderel.Security.AccessManagement.SelectedRight")]
        public void OnSelectedRightChanged(object sender, StateChangedEventArgs e)
        {
            var right = e.NewValue as DataRow;
            if (right != null && Equals(right["InvalidRight"], bool.TrueString))
            {
                // After the selection is done: the repair binds the page anew.
                this.BeginInvoke(new Action(() => this.RepairInvalidRight?.Invoke(this, new DataEventArgs<string>((string)right["ResourceId"]))));
            }
        }

        /// <summary>
        /// Each subject's right on every resource.
        /// </summary>
        protected override DataTable RightsOf(DataSet overview)
        {
            var rights = overview.Tables["Rights"].Clone();
            rights.Columns.Add("InvalidRight");
            foreach (DataRow subject in overview.Tables["Subjects"].Rows)
            {
                foreach (DataRow resource in overview.Tables["Resources"].Rows)
                {
                    var right = overview.Tables["Rights"].Rows.Cast<DataRow>().FirstOrDefault(r => Equals(r["SubjectId"], subject["SubjectId"]) && Equals(r["ResourceId"], resource["ResourceId"]));
                    rights.Rows.Add(subject["SubjectId"], subject["Displayname"], resource["ResourceId"], resource["Displayname"],
                        resource["ResourcePath"], right?["Effect"], right?["RestrictionValues"], resource["InvalidRight"]);
                }
            }
            return rights;
        }
    }
}
