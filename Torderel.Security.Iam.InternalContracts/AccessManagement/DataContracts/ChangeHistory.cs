/*
 * The changes made to a role.
 */
using System.Collections.Generic;

namespace Torderel.Security.AccessManagement.DataContracts
{
    public class ChangeHistory
    {
        public List<ChangeEntry> ChangeEntries { get; set; } = new List<ChangeEntry>();
    }
}
