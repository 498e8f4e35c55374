namespace Torderel.Security.IdentityManagement.ClientInterfaces
{
    /// <summary>
    /// WorkItem to Delete a Torderel-Identity
    /// </summary>
    public interface IDeleteTorderelIdentityWorkItem
    {
        /// <summary>
        /// delete the selected torderel-identity
        /// </summary>
        void DeleteTorderelIdentity();
    }
}
