/*
 * A base policy of a role: its main rule on one resource.
 */
namespace Torderel.Security.AccessManagement.DataContracts
{
    public class BasePolicy
    {
        public PolicyRule MainRule { get; set; }
    }
}
