/*
 * An identity provider's own data: its policy, a list of named assertions (e.g. DefaultUsersContainer,
 * AdReadOnly).
 */
using System.Collections.Generic;

namespace Torderel.Security.IdentityManagement.DataContracts
{
    public class ProviderSpecificData
    {
        public ProviderPolicy ProviderPolicy { get; set; } = new ProviderPolicy();
    }

    public class ProviderPolicy
    {
        public List<PolicyAssertion> PolicyAssertions { get; set; } = new List<PolicyAssertion>();
    }

    public class PolicyAssertion
    {
        public string Name { get; set; }

        public object Value { get; set; }
    }
}
