/*
 * This prerequisite tests only the offline token condition, without the policy and authorization
 * tests of the password management prerequisite. The base receives the component ID and the
 * function keys to lock on failure.
 */
namespace Torderel.Security.Dcpm.DapEntryPlugIn
{
    using System.Collections.Generic;
    using Torderel.Arbeitsplatz.Core.PlugIns;
    using Torderel.ConfigDB;
    using Torderel.Security.Iam.InternalContracts;

    /// <summary>
    ///     Deactivates DCPM if the Offline Mode is Active.
    /// </summary>
    public class OfflineModusActivePrerequisite : Prerequisite
    {
        private readonly IIamEnvironment iamEnvironment;

        private readonly IConfigDB ConfigDb;

        public OfflineModusActivePrerequisite(
            string componentId,
            IList<string> functionKeysToLockOnFailure,
            IIamEnvironment iamEnvironment,
            IConfigDB configDb)
            : base(componentId, functionKeysToLockOnFailure)
        {
            this.iamEnvironment = iamEnvironment;
            ConfigDb = configDb;
        }

        public override void Check()
        {
            // Each Check resets the flag to true first, so the result reflects only the current
            // offline token answer and never an earlier call.
            base.IsFulfilled = true;

            if (iamEnvironment.CanUseOfflineToken(ConfigDb))
            {
                base.IsFulfilled = false;
            }
        }
    }
}
