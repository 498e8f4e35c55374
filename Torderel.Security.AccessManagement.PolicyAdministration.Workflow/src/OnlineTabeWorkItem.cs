/*
 * The online page: who is logged on; the main tab's current user subject is selected.
 */
namespace Torderel.Security.AccessManagement.PolicyAdministration.Workflow
{
    public sealed class OnlineTabeWorkItem : TabeWorkItem
    {
        public OnlineTabeWorkItem()
            : base("Torderel.Security.AccessManagement.PolicyAdministration.Presentation.OnlineTabeView")
        {
        }
    }
}
