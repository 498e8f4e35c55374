/*
 * Stand-in for the host framework's object builder policies, given to a plug-in when it is added.
 */
namespace Torderel.Framework.ObjectBuilder
{
    public class PolicyList
    {
    }
}
