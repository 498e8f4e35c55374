/*
 * The workplace's resource trees: its programs, functions and data resources, each a node with its
 * path in the tree. The policy management fills them when it loads.
 */
using System.Collections.Generic;
using System.Linq;

namespace Torderel.Security.AccessManagement.PolicyManagement
{
    public static class ResourceTreesContainer
    {
        public static List<ResourceNode> Nodes { get; } = new List<ResourceNode>();

        public static ResourceNode FindNodeForComponentId(string componentId)
        {
            return Nodes.FirstOrDefault(node => node.ComponentId == componentId);
        }

        public static ResourceNode FindNodeByResourceId(string resourceId)
        {
            return Nodes.FirstOrDefault(node => node.Identifier == resourceId);
        }
    }

    public class ResourceNode
    {
        public string Identifier { get; set; }

        /// <summary>
        /// The component the resource belongs to, e.g. K0005000.
        /// </summary>
        public string ComponentId { get; set; }

        /// <summary>
        /// The display names from the tree's root to the resource, separated by "\".
        /// </summary>
        public string ResourcePath { get; set; }

        public ResourceDescriptionEntry ResourceDescriptionEntry { get; set; }
    }

    public class ResourceDescriptionEntry
    {
        public string Displayname { get; set; }

        /// <summary>
        /// "Function", "Data" (a data resource, whose rights may be restricted to values) or, by default, a program.
        /// </summary>
        public string Type { get; set; }

        public bool IsProgram()
        {
            return !this.IsFunction() && !this.IsDataResource();
        }

        public bool IsFunction()
        {
            return this.Type == "Function";
        }

        public bool IsDataResource()
        {
            return this.Type == "Data";
        }
    }
}
