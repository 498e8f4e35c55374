/*
 * A prerequisite that blocks the rights tool when the central policy system is inactive or an
 * offline token can be used. It keeps the environment and ConfigDB it was constructed with, and
 * Check queries both again on every call, so its result follows their current state.
 */
using System.Collections.Generic;

using Torderel.Arbeitsplatz.Core.PlugIns;
using Torderel.ConfigDB;
using Torderel.Security.Iam.InternalContracts;

namespace Torderel.Security.AccessManagement.PolicyAdministration.DapEntryPlugIn
{
    /// <summary>
    /// Überprüft ob der Rechteverwalter in dieser Umgebung verwendbar ist.
    /// </summary>
    public class RvIsActiveAndOfflineModusActivePrerequisite : Prerequisite
    {
        /// <summary>
        /// Die ConfigDb
        /// </summary>
        private readonly IConfigDB ConfigDb;

        /// <summary>
        /// Initializes a new instance of the <see cref="RvIsActiveAndOfflineModusActivePrerequisite"/> class.
        /// </summary>
        /// 
        /// <param name="componentId">Component ID</param>
        /// 
        /// <param name="functionKeysToLockOnFailure">Function Keys to lock on failure</param>
        public RvIsActiveAndOfflineModusActivePrerequisite(string componentId,
            IList<string> functionKeysToLockOnFailure,
            IIamEnvironment iamEnvironment,
            IConfigDB configDb)
            : base(componentId, functionKeysToLockOnFailure)
        {
            // Publicly settable, so assigning another environment changes what the next Check
            // asks.
            IamEnvironment = iamEnvironment;
            // Readonly after construction; it is passed on unchanged to CanUseOfflineToken.
            ConfigDb = configDb;
        }

        /// <summary>
        /// Gets the Iamenvironment
        /// </summary>
        public IIamEnvironment IamEnvironment { get; set; }

        /// <summary>
        /// Überporüft ob man den Rechteverwalter verwenden kann
        /// </summary>
        public override void Check()
        {
            // Starting at true, the check fails when policy management is inactive or an offline
            // token is usable, as the preset in GetPrerequisites does.
            this.IsFulfilled = true;

            // Ist das Hauptsystem der IamApp nicht aktiv oder kann man den Offline-Token verwenden?
            if (this.IamEnvironment.PolicyManagementActive() == false ||
                this.IamEnvironment.CanUseOfflineToken(ConfigDb))
            {
                // dann kann man den Rechteverwalter nicht verwenden
                this.IsFulfilled = false;
            }
        }
    }
}
