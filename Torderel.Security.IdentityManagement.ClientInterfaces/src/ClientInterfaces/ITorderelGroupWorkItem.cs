using Torderel.Security.IdentityManagement.DataContracts;

namespace Torderel.Security.IdentityManagement.ClientInterfaces
{
    /// <summary>
    /// WorkItem for creating or editing <see cref="TorderelGroup" />s
    /// </summary>
    public interface ITorderelGroupWorkItem
    {
        /// <summary>
        /// saves the modified <see cref="TorderelGroup" />
        /// </summary>
        /// <param name="torderelGroup"></param>
        void Save(TorderelGroup torderelGroup);

        /// <summary>
        /// closes the workitem
        /// </summary>
        void Close();
    }
}
