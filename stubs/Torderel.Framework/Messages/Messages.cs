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

    public interface IMessageManager
    {
        void Show(object owner, string messageId, params object[] args);

        TResult Show<TResult>(object owner, string messageId, params object[] args);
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
                    using (var reader = new ResourceReader(assembly.GetManifestResourceStream(name)))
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
