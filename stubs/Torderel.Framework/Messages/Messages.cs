/*
 * Stand-in for the host framework's message manager: a message id is the name of a string in one
 * of the plug-ins' resources; its text, formatted with the arguments, is shown in a message box.
 */
using System;
using System.Collections;
using System.Linq;
using System.Resources;
using System.Windows.Forms;
using Torderel.Framework.Host;

namespace Torderel.Framework.Messages
{
    public enum MessageResult
    {
        None,
        OK,
        Cancel,
        Yes,
        No
    }

    public enum MessageSeverity
    {
        Information,
        Warning,
        Error
    }

    public interface IMessageManager
    {
        void Show(object owner, string messageId, params object[] args);

        TResult Show<TResult>(object owner, string messageId, params object[] args);
    }

    /// <summary>
    /// A message looked up by its id.
    /// </summary>
    public interface IMessageObject
    {
        string MessageId { get; }
    }

    public static class MessageManagerExtensions
    {
        private sealed class MessageObject : IMessageObject
        {
            public string MessageId { get; set; }
        }

        /// <summary>
        /// The message of the id; null when no resource has its text.
        /// </summary>
        public static IMessageObject GetMessageObject(this IMessageManager messageManager, string messageId)
        {
            return MessageManager.GetText(messageId) == messageId ? null : new MessageObject { MessageId = messageId };
        }

        public static void Show(this IMessageManager messageManager, object owner, IMessageObject message)
        {
            messageManager.Show(owner, message.MessageId);
        }

        /// <summary>
        /// Asks a question that belongs to no window.
        /// </summary>
        public static TResult Show<TResult>(this IMessageManager messageManager, string messageId)
        {
            return messageManager.Show<TResult>(null, messageId);
        }
    }

    public class MessageManager : IMessageManager
    {
        public void Show(object owner, string messageId, params object[] args)
        {
            MessageBox.Show(GetText(messageId, args), messageId);
        }

        /// <summary>
        /// Asks a question: Yes and No for a <see cref="MessageResult"/>, OK otherwise.
        /// </summary>
        public TResult Show<TResult>(object owner, string messageId, params object[] args)
        {
            var buttons = typeof(TResult) == typeof(MessageResult) ? MessageBoxButtons.YesNo : MessageBoxButtons.OK;
            var result = MessageBox.Show(GetText(messageId, args), messageId, buttons);
            return (TResult)Enum.Parse(typeof(MessageResult), result.ToString(), true);
        }

        /// <summary>
        /// Finds the text of the id in the string resources of the loaded assemblies; the id itself
        /// when none has it.
        /// </summary>
        public static string GetText(string messageId, params object[] args)
        {
            foreach (var assembly in TypeCatalog.LoadedAssemblies)
            {
                foreach (var name in assembly.GetManifestResourceNames().Where(n => n.EndsWith(".resources")))
                {
                    ResourceReader reader;
                    try
                    {
                        reader = new ResourceReader(assembly.GetManifestResourceStream(name));
                    }
                    catch (NotSupportedException)
                    {
                        // Written for another reader, as resources with images are; messages are strings.
                        continue;
                    }
                    using (reader)
                    {
                        foreach (DictionaryEntry entry in reader)
                        {
                            if ((string)entry.Key == messageId && entry.Value is string)
                            {
                                return args.Length == 0 ? (string)entry.Value : string.Format((string)entry.Value, args);
                            }
                        }
                    }
                }
            }
            return messageId;
        }
    }
}
