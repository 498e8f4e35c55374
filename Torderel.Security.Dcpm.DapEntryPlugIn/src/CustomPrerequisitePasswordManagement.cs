/*
 * Keeps the work item, IAM environment and configuration database given by its creator so that
 * Check can evaluate the access conditions again later. The base class receives the component ID
 * and the function keys to lock when the check fails.
 */
namespace Torderel.Security.Dcpm.DapEntryPlugIn
{
    using System.Collections.Generic;
    using Torderel.Arbeitsplatz.Core.PlugIns;
    using Torderel.ConfigDB;
    using Torderel.Framework.Security.Authorization;
    using Torderel.Framework.WorkItemModel;
    using Torderel.Security.Iam.InternalContracts;
    using Torderel.Security.IdentityManagement;

    /// <summary>
    ///     Verifies if policy management is active, the user is allowed to use DCPM and no offline token can be used
    /// </summary>
    public class CustomPrerequisitePasswordManagement : Prerequisite
    {
        private readonly IIamEnvironment iamEnvironment;

        private readonly IConfigDB ConfigDb;

        public CustomPrerequisitePasswordManagement(
            string componentId,
            IList<string> functionKeysToLockOnFailure,
            WorkItem workItem,
            IIamEnvironment iamEnvironment,
            IConfigDB configDb)
            : base(componentId, functionKeysToLockOnFailure)
        {
            WorkItem = workItem;
            this.iamEnvironment = iamEnvironment;
            ConfigDb = configDb;
        }

        private WorkItem WorkItem { get; }

        public override void Check()
        {
            // IsFulfilled starts true and is cleared if any condition fails; the access lookup and
            // offline token test run only when the earlier tests pass.
            base.IsFulfilled = true;

            if (!Utils.PolicyManagementActive() || !ApplicationAccess.IsAllowed(WorkItem) ||
                iamEnvironment.CanUseOfflineToken(ConfigDb))
            {
                base.IsFulfilled = false;
            }
        }
    }
}
