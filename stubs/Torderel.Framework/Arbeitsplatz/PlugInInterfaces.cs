/*
 * Stand-in for the workplace host's context links: an object provider offers a link, and a
 * validator decides from the active objects whether it is enabled and visible.
 */
using System.Collections.Generic;
using Torderel.Arbeitsplatz.Core.Business;

namespace Torderel.Arbeitsplatz.Core.PlugInInterfaces
{
    public interface IObjectProvider
    {
        IList<ObjectProviderProperty> Properties { get; }
    }

    public class ObjectProviderProperty
    {
        public string Name { get; set; }

        public object Value { get; set; }
    }

    public class ContextEntryValidation
    {
        public bool IsEnabled { get; set; }

        public bool IsVisible { get; set; }
    }

    public interface IContextEntryValidater
    {
        ContextEntryValidation EntryIsValid(IList<IActiveObjectContext> activeObjectContexts, IObjectProvider objectProvider);
    }
}
