/*
 * The role details (quick info) as its views see it.
 */
using System.Data;

namespace Torderel.Security.AccessManagement.PolicyAdministration
{
    public interface ITorderelRoleDetailsWorkItem
    {
        /// <summary>
        /// Shows the restriction values of the base-rule row's resource.
        /// </summary>
        void ResourceSelectedInDetails(DataRow selectedRow);
    }
}
