/*
 * A prerequisite that always reports fulfilled. The constructor and Check both assign IsFulfilled
 * from CheckActualUser, which returns true for every user, so the function keys it lists are never
 * locked because of it.
 */
#region Using Directives

using System.Collections.Generic;

using Torderel.Arbeitsplatz.Core.PlugIns;
using Torderel.Security.Iam.InternalContracts;
#endregion
namespace Torderel.Security.AccessManagement.PolicyAdministration.DapEntryPlugIn
{
    /// <summary>
    /// Defines the <see cref="RvIsAllowedPrerequisite"/> class.
    /// </summary>
    public class RvIsAllowedPrerequisite : Prerequisite
    {
        #region Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the <see cref="RvIsAllowedPrerequisite"/> class.
        /// </summary>
        /// <param name="componentId">
        /// The component ID.
        /// </param>
        /// <param name="functionKeysToLockOnFailure">
        /// The function keys to lock on failure.
        /// </param>
        public RvIsAllowedPrerequisite(string componentId, IList<string> functionKeysToLockOnFailure)
            : base(componentId, functionKeysToLockOnFailure)
        {
            // Evaluated already at construction, so the state is set even if Check is never
            // called.
            this.IsFulfilled = CheckActualUser();
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Check this instance.
        /// </summary>
        public override void Check()
        {
            // Re-evaluation gives the same result each time, because CheckActualUser takes no
            // input.
            this.IsFulfilled = CheckActualUser();
        }

        #endregion

        #region Methods

        /// <summary>
        /// The check actual user.
        /// </summary>
        /// <returns>
        /// The <see cref="bool"/>.
        /// </returns>
        private static bool CheckActualUser()
        {
            // Rechteverwalter ist ab jetzt für alle Benutzer zugänglich
            return true;
        }

        #endregion
    }
}
