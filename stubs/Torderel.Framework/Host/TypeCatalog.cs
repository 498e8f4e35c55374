/*
 * Stand-in for the host's type catalog: the types of the program's folder, where the host finds
 * plug-ins' work items, smart parts and resources by their ids; as a service, the work items by id.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Torderel.Arbeitsplatz.Core.PlugIns;
using Torderel.Framework.WorkItemModel;

namespace Torderel.Framework.Host
{
    public class TypeCatalog : ITypeCatalog
    {
        private static readonly Lazy<Assembly[]> Assemblies = new Lazy<Assembly[]>(() =>
        {
            foreach (var file in Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory, "Torderel.*.dll"))
            {
                Assembly.Load(AssemblyName.GetAssemblyName(file));
            }
            return AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic).ToArray();
        });

        public static Assembly[] LoadedAssemblies => Assemblies.Value;

        /// <summary>
        /// The first type with the attribute whose id is the given one.
        /// </summary>
        public static Type Find<TAttribute>(Func<TAttribute, string> id, string value)
            where TAttribute : Attribute
        {
            return LoadedAssemblies.SelectMany(Types).FirstOrDefault(t => t.GetCustomAttributes<TAttribute>(false).Any(a => id(a) == value));
        }

        public Type GetRegisteredType(string id)
        {
            return Find<WorkItemAttribute>(attribute => attribute.Id, id);
        }

        internal static Type[] Types(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException exception)
            {
                return exception.Types.Where(t => t != null).ToArray();
            }
        }
    }
}
