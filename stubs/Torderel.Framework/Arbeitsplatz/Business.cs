/*
 * Stand-in for the workplace host's active objects: what a content page has selected, by key, with
 * string data the commands read.
 */
using System.Collections.Generic;

namespace Torderel.Arbeitsplatz.Core.Business
{
    public interface IActiveObjectContext
    {
        string Key { get; }

        IDictionary<string, string> Data { get; }
    }

    public class ActiveObjectContext : IActiveObjectContext
    {
        public string Key { get; set; }

        public string Type { get; set; }

        public IDictionary<string, string> Data { get; } = new Dictionary<string, string>();
    }
}
