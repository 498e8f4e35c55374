using Torderel.Framework.PresentationModel.SmartParts;

namespace Torderel.Security.IdentityManagement.ClientInterfaces
{
    /// <summary>
    /// contains the view for displaying the details of a torderel-identity
    /// </summary>
    public interface ITorderelIdentityDetailsWorkItem
    {
        /// <summary>
        /// contains the structures smart part
        /// </summary>
        ISmartPart SmartPart { get; }

        /// <summary>
        /// loads the identity's structure
        /// </summary>
        void LoadData();
    }
}
