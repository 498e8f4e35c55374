/*
 * Stand-in for host framework namespaces that the plug-ins import but take no type from; a
 * namespace exists for the compiler only while it holds a type.
 */
namespace Torderel.Framework.Resources
{
    internal static class NamespaceMarker
    {
    }
}

namespace Torderel.Framework.ObjectBuilder.Sites
{
    internal static class NamespaceMarker
    {
    }
}

namespace Torderel.Arbeitsplatz.Core.Interface
{
    internal static class NamespaceMarker
    {
    }
}

namespace Torderel.Framework.UIContext
{
    internal static class NamespaceMarker
    {
    }
}

namespace Torderel.Arbeitsplatz.Core.Interface.ViewProviders
{
    internal static class NamespaceMarker
    {
    }
}

namespace Torderel.Framework.Toolkit
{
    internal static class NamespaceMarker
    {
    }
}

namespace Torderel.Framework.PresentationStateModel
{
    internal static class NamespaceMarker
    {
    }
}

namespace Infragistics.Win.UltraWinGrid
{
    /// <summary>
    /// Here this namespace holds only an empty marker, whereas in the Infragistics library it holds
    /// the grid types, such as UltraGrid.
    /// </summary>
    internal static class NamespaceMarker
    {
    }
}

namespace Torderel.Framework.MicroKernel
{
    internal static class NamespaceMarker
    {
    }
}

namespace Torderel.Framework.Windows.Controls.ComplexControls
{
    internal static class NamespaceMarker
    {
    }
}

namespace Torderel.Framework.Windows.Controls.ExtendedControls
{
    internal static class NamespaceMarker
    {
    }
}

namespace Torderel.Framework.Windows.Controls.Interface
{
    internal static class NamespaceMarker
    {
    }
}

namespace Torderel.ConfigDB.Interfaces
{
    internal static class NamespaceMarker
    {
    }
}
