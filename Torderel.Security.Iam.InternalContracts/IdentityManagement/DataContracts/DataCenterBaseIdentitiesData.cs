/*
 * The data-centre users (their base identities) and the display names of the TORDEREL identities
 * linked to them, by the identities' GUIDs.
 */
using System;
using System.Collections.Generic;

namespace Torderel.Security.IdentityManagement.DataContracts
{
    public class DataCenterBaseIdentitiesData
    {
        public IEnumerable<BaseIdentity> BaseIdentities { get; set; } = new List<BaseIdentity>();

        public IDictionary<Guid, string> TorderelUserDisplayNamesWithLinkedDataCenterUser { get; set; } = new Dictionary<Guid, string>();
    }
}
