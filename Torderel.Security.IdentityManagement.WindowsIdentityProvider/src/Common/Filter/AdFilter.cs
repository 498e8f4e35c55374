/*
 * Says which directory users or groups a list or count query asks for. Keys of one kind or of
 * several kinds are OR-ed; the expression is AND-ed to them.
 */
using System;
using System.Collections.Generic;
using System.Security.Principal;
using Torderel.Security.IdentityManagement.WindowsIdentityProvider.Common;

namespace Torderel.Security.IdentityManagement.WindowsIdentityProvider.Common.Filter
{
    public class AdFilter
    {
        /// <summary>
        /// At most this many objects are answered; 0 means no limit.
        /// </summary>
        public int NumberLimit { get; set; }

        public List<string> LogonNames { get; } = new List<string>();

        public List<Guid> ObjectGuids { get; } = new List<Guid>();

        public List<SecurityIdentifier> ObjectSids { get; } = new List<SecurityIdentifier>();

        /// <summary>
        /// Attribute answers the objects; the other kinds only count them.
        /// </summary>
        public SubjectType SubjectType { get; set; }

        public LdapFilterExpression LdapFilterExpression { get; set; }

        public SpecialParametersFromAdFilter SpecialParametersFromAdFilter { get; } = new SpecialParametersFromAdFilter();
    }
}
