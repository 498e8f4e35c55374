/*
 * Stand-in for the host framework's keyed object: a marker the host finds work items by; the work
 * item's ID is the key.
 */
namespace Torderel.Framework.Collections
{
    public interface IKeyedObject
    {
    }
}
