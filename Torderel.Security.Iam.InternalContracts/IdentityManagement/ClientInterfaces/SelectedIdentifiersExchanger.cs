/*
 * Hands the identifiers selected on one IAM page to another (e.g. the subject chosen in the
 * identity management to the rights administration): the last identifiers sent to a target are
 * updated until the target receives them.
 */
using System.Collections.Generic;
using System.Linq;

namespace Torderel.Security.IdentityManagement.ClientInterfaces.ViewStateExchanger
{
    public enum IamTargetWorkItems
    {
        IdentityManagement
    }

    public interface ISelectedIdentifiersExchanger
    {
        void SendSelectedIdentifiers(IamTargetWorkItems target, IEnumerable<string> identifiers);

        bool AreSelectedIdentifiersUpdated(IamTargetWorkItems target);

        IEnumerable<string> ReceiveSelectedIdentifiers(IamTargetWorkItems target);
    }

    public class SelectedIdentifiersExchanger : ISelectedIdentifiersExchanger
    {
        private readonly Dictionary<IamTargetWorkItems, List<string>> updated = new Dictionary<IamTargetWorkItems, List<string>>();

        public void SendSelectedIdentifiers(IamTargetWorkItems target, IEnumerable<string> identifiers)
        {
            this.updated[target] = identifiers.ToList();
        }

        public bool AreSelectedIdentifiersUpdated(IamTargetWorkItems target)
        {
            return this.updated.ContainsKey(target);
        }

        public IEnumerable<string> ReceiveSelectedIdentifiers(IamTargetWorkItems target)
        {
            List<string> identifiers;
            this.updated.TryGetValue(target, out identifiers);
            this.updated.Remove(target);
            return identifiers ?? Enumerable.Empty<string>();
        }
    }
}
