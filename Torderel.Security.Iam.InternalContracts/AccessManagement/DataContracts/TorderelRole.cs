/*
 * A role of the policy management: the base policies (rules per resource) that its subjects hold;
 * its subjects and change history are added on request.
 */
using System.Collections.Generic;

namespace Torderel.Security.AccessManagement.DataContracts
{
    public class TorderelRole
    {
        public string Identifier { get; set; }

        public string Displayname { get; set; }

        public string Description { get; set; }

        public List<BasePolicy> BasePolicies { get; set; } = new List<BasePolicy>();

        public TorderelRoleSubjects Subjects { get; set; }

        public ChangeHistory ChangeHistory { get; set; }
    }
}
