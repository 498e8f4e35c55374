/*
 * Implements ISimpleSearchProvider with empty members, so search, filter and reset requests sent
 * to it are accepted but leave the list and its filter unchanged.
 */
using Torderel.Framework.ObjectBuilder;
using Torderel.Framework.PresentationModel;
using Torderel.Framework.Windows.Controls;

namespace Torderel.Security.IdentityManagement.Presentation
{
    /// <summary>
    /// Stub-Implementation for Injecting Search Functionality.
    /// </summary>
    public sealed class SimpleSearchProviderStub : ISimpleSearchProvider
    {
        public void SimpleSearch(string filterText, string[] columnKeys)
        {
        }

        public void SimpleSearch(string filterText, ColumnInfo[] searchColumns, bool hideChildRows)
        {
        }

        public void ResetFilter()
        {
        }
    }
}
