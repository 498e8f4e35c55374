/*
 * The IAM server's message about an answer or one of its items, e.g. the error IDM29006 of an
 * identity whose group memberships were changed outside IAM.
 */
using Torderel.Security.IdentityManagement.DataContracts.Enumerations;

namespace Torderel.Security.IdentityManagement.DataContracts
{
    public class ReturnMessage
    {
        public string MessageId { get; set; }

        public ReturnMessageType MessageType { get; set; }

        public string MessageText { get; set; }

        /// <summary>
        /// Whether the account carries an error.
        /// </summary>
        public static bool IsError(BaseIdentity baseIdentity)
        {
            return baseIdentity.ReturnMessage?.MessageType == ReturnMessageType.Error;
        }
    }
}
