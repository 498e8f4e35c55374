/*
 * The data of an item selector's row for a base identity (e.g. a group): the identity and the texts
 * of its visible attributes after the first (which is the row's text), for up to four attributes.
 */
using Torderel.Security.IdentityManagement.DataContracts;

namespace Torderel.Security.IdentityManagement.Presentation.ItemSelector
{
    public class BaseIdentityItemSelectorData
    {
        public BaseIdentity BaseIdentity { get; set; }

        public string StringProperty1 { get; set; }

        public string StringProperty2 { get; set; }

        public string StringProperty3 { get; set; }
    }
}
