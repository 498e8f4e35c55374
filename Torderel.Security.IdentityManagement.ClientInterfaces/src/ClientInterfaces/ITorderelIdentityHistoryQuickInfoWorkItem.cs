namespace Torderel.Security.IdentityManagement.ClientInterfaces
{
    /// <summary>
    /// interface for the history qick info workitem
    /// </summary>
    public interface ITorderelIdentityHistoryQuickInfoWorkItem
    {
        /// <summary>
        /// activates the print preview of the visible events
        /// </summary>
        void Print();
    }
}
