/*
 * The online page: who is logged on, on which computer and since when; the current user subject is
 * selected.
 */
using Torderel.Framework.PresentationModel.SmartParts;

namespace Torderel.Security.AccessManagement.PolicyAdministration.Presentation
{
    [SmartPart("Torderel.Security.AccessManagement.PolicyAdministration.Presentation.OnlineTabeView")]
    public class OnlineTabeView : PolicyTabeView
    {
        public OnlineTabeView()
            : base(Common.Header_OnlineTabe, "Online", "SubjectId", "Torderel.Security.AccessManagement.CurrentUserSubjectId", 3,
                "Subject", Common.Column_Subject, "Computer", Common.Column_Computer, "LoggedOnSince", Common.Column_LoggedOnSince)
        {
        }
    }
}
