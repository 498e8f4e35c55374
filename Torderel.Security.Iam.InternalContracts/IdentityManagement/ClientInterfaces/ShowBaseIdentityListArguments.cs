/*
 * What a list of base identities shows: the providers whose identities it lists, the extra
 * attribute columns and whether it is the narrow view.
 */
using System.Collections.Generic;
using Torderel.Security.IdentityManagement.DataContracts;

namespace Torderel.Security.IdentityManagement.ClientInterfaces
{
    public class ShowBaseIdentityListArguments
    {
        public IList<IdentityColumn> AdditionalBaseIdentityAttributes { get; } = new List<IdentityColumn>();

        public IList<IdentityProviderInfo> IdentityProviderInfos { get; } = new List<IdentityProviderInfo>();

        /// <summary>
        /// Shows only the names of the identities.
        /// </summary>
        public bool NarrowView { get; set; }

        /// <summary>
        /// The title of the list's window.
        /// </summary>
        public string WindowTitle { get; set; }
    }
}
