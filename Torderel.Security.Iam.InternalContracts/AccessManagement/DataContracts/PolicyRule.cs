/*
 * A rule: permits or denies a resource, a permit possibly restricted to restriction values.
 */
using Torderel.Framework.Security.Authorization;

namespace Torderel.Security.AccessManagement.DataContracts
{
    public class PolicyRule
    {
        public RuleResource Resource { get; set; }

        public Effect Effect { get; set; }

        public bool Restricted { get; set; }
    }
}
