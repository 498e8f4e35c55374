/*
 * The resources page: the workplace's resources and the subjects' rights on the selected one.
 */
using Torderel.Framework.PresentationModel.SmartParts;

namespace Torderel.Security.AccessManagement.PolicyAdministration.Presentation
{
    [SmartPart("Torderel.Security.AccessManagement.PolicyAdministration.Presentation.ResourceTabeView")]
    public class ResourceTabeView : PolicyTabeView
    {
        /// <summary>
        /// Resources are listed by display name and path and keyed by ResourceId, kept under
        /// SelectedResourceId; the last two pairs give the rights grid subject and effect.
        /// </summary>
        public ResourceTabeView()
            : base(Common.Header_RessourcenTabe, "Resources", "ResourceId", "Torderel.Security.AccessManagement.SelectedResourceId", 2,
                "Displayname", Common.Column_Resource, "ResourcePath", Common.Column_ResourcePath,
                "Subject", Common.Column_Subject, "Effect", Common.Column_Effect)
        {
        }
    }
}
