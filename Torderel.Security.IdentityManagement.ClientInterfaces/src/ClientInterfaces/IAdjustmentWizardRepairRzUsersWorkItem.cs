using Torderel.Framework.PresentationModel.SmartParts;

namespace Torderel.Security.IdentityManagement.ClientInterfaces
{
    /// <summary>
    /// interface for the option repair rz page user workitem
    /// </summary>
    public interface IAdjustmentWizardRepairRzUsersWorkItem
    {
        /// <summary>
        /// gets a smartpart as start page for the workitem that returns it
        /// </summary>
        /// <returns>smartpart</returns>
        ISmartPart GetGenericStartPage();
    }
}
