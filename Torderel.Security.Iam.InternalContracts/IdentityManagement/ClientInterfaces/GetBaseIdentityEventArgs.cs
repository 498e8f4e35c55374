/*
 * How a grid of base identities is laid out: selection of one or several rows, the check box
 * column, the provider (domain) and TORDEREL identity columns (denied, or shown at first), and the
 * list's arguments.
 */
using System;

namespace Torderel.Security.IdentityManagement.ClientInterfaces
{
    public class GetBaseIdentityEventArgs : EventArgs
    {
        public bool MultiSelection { get; set; }

        public bool ShowRowCheckedColumn { get; set; }

        public string RowCheckedColumnTitle { get; set; }

        public bool DenyShowDomainColumn { get; set; }

        public bool DenyShowTorderelIdentityDisplayNameColumn { get; set; }

        public bool InitialShowDomainColumn { get; set; }

        public bool InitialShowTorderelIdentityDisplayNameColumn { get; set; }

        public ShowBaseIdentityListArguments ShowBaseIdentityListArguments { get; } = new ShowBaseIdentityListArguments();
    }
}
