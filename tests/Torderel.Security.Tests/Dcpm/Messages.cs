using System.Collections.Generic;
using Torderel.Framework.Messages;

namespace Torderel.Security.Tests.Dcpm
{
    /// <summary>
    /// The host's message manager as a test double: records the message ids and answers Yes.
    /// </summary>
    internal sealed class Messages : IMessageManager
    {
        public readonly List<string> Shown = new List<string>();

        public void Show(object owner, string messageId, params object[] args)
        {
            Shown.Add(messageId);
        }

        public TResult Show<TResult>(object owner, string messageId, params object[] args)
        {
            Shown.Add(messageId);
            return (TResult)(object)MessageResult.Yes;
        }
    }
}
