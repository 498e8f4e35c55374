/*
 * A restriction value of a right on a data resource, as the ordinal-entry dialog returns it.
 */
namespace Torderel.Security.AccessManagement.DataContracts
{
    public class ResourceParameterValue
    {
    }
}
