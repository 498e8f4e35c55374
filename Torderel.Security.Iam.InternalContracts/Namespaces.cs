/*
 * Product namespaces that the plug-ins import but take no type from; a namespace exists for the
 * compiler only while it holds a type.
 */
namespace Torderel.Security.Iam.Contracts.Extension
{
    internal static class NamespaceMarker
    {
    }
}

namespace Torderel.Security.Iam.ClientInterfaces
{
    internal static class NamespaceMarker
    {
    }
}

namespace Torderel.Security.Iam.Presentation
{
    internal static class NamespaceMarker
    {
    }
}

namespace Torderel.Security.IdentityManagement.ClientInterfaces.Exceptions
{
    internal static class NamespaceMarker
    {
    }
}

namespace Torderel.Security.IdentityManagement.DataContracts.Messages
{
    internal static class NamespaceMarker
    {
    }
}
