/*
 * Product namespaces that the main work item imports but takes no type from; a namespace exists for
 * the compiler only while it holds a type.
 */
namespace Torderel.Security.AccessManagement.PolicyAdministration.ForeignObjectManager
{
    internal static class NamespaceMarker
    {
    }
}
