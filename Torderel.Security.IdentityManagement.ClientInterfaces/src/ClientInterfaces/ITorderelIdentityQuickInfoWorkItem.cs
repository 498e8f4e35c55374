using System.Collections.Generic;
using Torderel.Framework.PresentationModel.SmartParts;
using Torderel.Security.IdentityManagement.DataContracts;

namespace Torderel.Security.IdentityManagement.ClientInterfaces
{
    /// <summary>
    /// contains the view for displaying the details of a torderel-identity
    /// </summary>
    public interface ITorderelIdentityQuickInfoWorkItem
    {
        /// <summary>
        /// contains the structures smart part
        /// </summary>
        ISmartPart SmartPart { get; }

        /// <summary>
        /// loads the identity's structure
        /// </summary>
        void LoadData(IList<TorderelIdentity> identity);

        /// <summary>
        /// shows a prompt that asks the user to double-click to load additional info
        /// </summary>
        void ShowLoadPrompt();

        /// <summary>
        /// hides the Loading overlay panel
        /// </summary>
        void HidePrompt();
    }
}
