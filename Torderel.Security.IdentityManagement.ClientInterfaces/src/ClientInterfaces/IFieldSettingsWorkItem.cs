namespace Torderel.Security.IdentityManagement.ClientInterfaces
{
    /// <summary>
    /// Reset the settings for fields to standard according to the customer's production environment
    /// </summary>
    public interface IFieldSettingsWorkItem
    {
        /// <summary>
        /// Reset the settings for fields to standard according to the customer's production environment.
        /// </summary>
        void ResetStandardSettings();
    }
}
