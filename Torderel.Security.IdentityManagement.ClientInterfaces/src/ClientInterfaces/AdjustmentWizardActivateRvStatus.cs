namespace Torderel.Security.IdentityManagement.ClientInterfaces
{
    /// <summary>
    /// enum for mgmtagent settings during nuko base identity import
    /// </summary>
    public enum AdjustmentWizardActivateRvStatus
    {
        /// <summary>
        /// rv has already been activated
        /// </summary>
        RvAlreadyActivated = 0x200000,

        /// <summary>
        /// activation succeeded
        /// </summary>
        RvActivationSucceeded = 0x300000,

        /// <summary>
        /// activation failed
        /// </summary>
        RvActivationFailed = 0x100000,

        /// <summary>
        /// not done yet
        /// </summary>
        RvActivationSkipped = 0x000000,
    }
}
