/*
 * The users page: the subjects and the selected one's right per resource. It selects the subject
 * chosen in the identity management when it is set.
 */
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
                "Resource", Common.Column_Resource, "ResourcePath", Common.Column_ResourcePath, "Effect", Common.Column_Effect)
        {
        }

        [StateChanged("Torderel.Security.AccessManagement.SelectedSubjectInIdentityManagement")]
        public void OnSelectedSubjectInIdentityManagementChanged(object sender, StateChangedEventArgs e)
        {
            this.Select(e.NewValue);
        }
    }
}
