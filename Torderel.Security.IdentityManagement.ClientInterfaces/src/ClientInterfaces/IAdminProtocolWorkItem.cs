using Torderel.Framework.StateModel;

namespace Torderel.Security.IdentityManagement.ClientInterfaces
{
    /// <summary>
    /// admin protocol view provides functionality of controlling the view, eg. the quickinfo panel
    /// </summary>
    public interface IAdminProtocolWorkItem
    {
        /// <summary>
        /// gets or sets the edit serarch state
        /// </summary>
        bool EditSearch { get; set; }

        /// <summary>
        /// gets or sets the view group field state
        /// </summary>
        bool ViewGroupField { get; set; }

        /// <summary>
        /// reference to the state of the workitem
        /// </summary>
        State State { get; }

        /// <summary>
        /// method to refresh the identity grid
        /// </summary>
        void Refresh();

        /// <summary>
        /// method to print the grid view
        /// </summary>
        void RaisePrintEvent();

        /// <summary>
        /// close method
        /// </summary>
        void Close();

        /// <summary>
        /// activating the currently selected object
        /// </summary>
        void ActivateSelectedObject();
    }
}
