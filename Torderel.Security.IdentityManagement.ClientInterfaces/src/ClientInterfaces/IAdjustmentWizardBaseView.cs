using Torderel.Framework.Collections;
using Torderel.Framework.PresentationModel;
using Torderel.Framework.PresentationModel.SmartParts;

namespace Torderel.Security.IdentityManagement.ClientInterfaces
{
    /// <summary>
    /// shared methods for all wizard pages
    /// </summary>
    public interface IAdjustmentWizardBaseView : ISmartPart, IWindow, IKeyedObject
    {
        /// <summary>
        /// to be callled before changing a nuko state to next step
        /// </summary>
        /// <returns>if state change is allowed</returns>
        bool CanChangeToNextStep();

        /// <summary>
        /// Goes to the next page
        /// </summary>
        bool NextPage();

        /// <summary>
        /// Goes to the previous page
        /// </summary>
        bool PreviousPage();

        /// <summary>
        /// number of shown page of overall order of wizard page
        /// </summary>
        int ShownPageNumber { get; }

        /// <summary>
        /// switches help link
        /// </summary>
        void SwitchHelpTopic();

        /// <summary>
        /// reloads data if some relevant settings have changed
        /// </summary>
        void ReloadData();

        /// <summary>
        /// user clicked user button
        /// </summary>
        void UserButtonClicked();

        /// <summary>
        /// switches button
        /// </summary>
        void SwitchButtons();
    }
}
