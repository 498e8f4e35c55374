/*
 * One change of a role: what, when and by whom.
 */
using System;

namespace Torderel.Security.AccessManagement.DataContracts
{
    public class ChangeEntry
    {
        public ChangeEntryType ChangeEntryType { get; set; }

        public string Description { get; set; }

        public TorderelIdentityRepresent TorderelIdentityRepresent { get; set; }

        public DateTime Timestamp { get; set; }
    }
}
