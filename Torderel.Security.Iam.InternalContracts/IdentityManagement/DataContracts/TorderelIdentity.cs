/*
 * A TORDEREL identity: one person with an account (base identity) at each of its identity providers.
 */
using System.Collections.Generic;
using Torderel.Security.IdentityManagement.DataContracts.Enumerations;

namespace Torderel.Security.IdentityManagement.DataContracts
{
    public class TorderelIdentity
    {
        public string Identifier { get; set; }

        public string Givenname { get; set; }

        public string Surname { get; set; }

        public List<BaseIdentity> BaseIdentities { get; set; } = new List<BaseIdentity>();

        /// <summary>
        /// The server's message about the identity, e.g. an error; null when there is none.
        /// </summary>
        public ReturnMessage ReturnMessage { get; set; }

        public bool IsError()
        {
            return this.ReturnMessage != null && this.ReturnMessage.MessageType == ReturnMessageType.Error;
        }
    }
}
