using System.Net;
using System.Security.Principal;
using Torderel.Security.IdentityManagement.WindowsIdentityProvider.ActiveDirectory.DataContracts;
using Torderel.Security.IdentityManagement.WindowsIdentityProvider.Common;
using Torderel.Security.IdentityManagement.WindowsIdentityProvider.Local;

namespace Torderel.Security.IdentityManagement.WindowsIdentityProvider
{
    /// <summary>
    /// Exchange Identity Provider
    /// </summary>
    public interface IExchangeIdentityProvider
    {
        /// <summary>
        /// Get exchange mailbox database
        /// </summary>
        /// <param name="ldapserverroot">root path</param>
        /// <param name="networkCredential">if not null: search in domain with this credentials</param>
        /// <returns><see cref="ResponseObjects{T}"/></returns>
        ResponseObjects<ExchangeDatabase> GetExchangeDatabases(string ldapserverroot = null, NetworkCredential networkCredential = null);

        /// <summary>
        /// check if exchange exists
        /// </summary>
        /// <param name="ldapserverroot">root path</param>
        /// <param name="networkCredential">if not null: search in domain with this credentials</param>
        /// <returns><see cref="bool"/></returns>
        bool CheckExchangeDatabaseExists(string ldapserverroot = null, NetworkCredential networkCredential = null);

        /// <summary>
        /// check if an email address is in the mailbox database
        /// </summary>
        /// <param name="mailboxDbDn">mailbox database distinguished name</param>
        /// <param name="emailaddress">ad object email</param>
        /// <param name="networkCredential">if not null: search in domain with this credentials</param>
        /// <returns><see cref="bool"/></returns>
        bool IsEMailAddressInMailBoxDatabase(string mailboxDbDn, string emailaddress, NetworkCredential networkCredential = null);

        /// <summary>
        /// check if the actual ad user has a mailbox in the mailbox database
        /// </summary>
        /// <param name="mailboxDbDn">mailbox database distinguished name </param>
        /// <returns><see cref="bool"/></returns>
        bool IsActuelAdUsersMailBoxInMailBoxDatabase(string mailboxDbDn);

        /// <summary>
        /// check if the ad user has a mailbox in the mailbox database
        /// </summary>
        /// <param name="mailboxDbDn">mailbox database distinguished name</param>
        /// <param name="usersid">ad object security identifier</param>
        /// <param name="networkCredential">if not null: search in domain with this credentials</param>
        /// <returns><see cref="bool"/></returns> 
        bool IsAdUsersMailBoxInMailBoxDatabase(string mailboxDbDn, SecurityIdentifier usersid, NetworkCredential networkCredential = null);

        /// <summary>
        /// check if the ad user has a mailbox in the mailbox database
        /// </summary>
        /// <param name="mailboxDbDn">mailbox database distinguished name</param>
        /// <param name="userguid">ad object guid</param>
        /// <param name="networkCredential">if not null: search in domain with this credentials</param>
        /// <returns><see cref="bool"/></returns> 
        bool IsAdUsersMailBoxInMailBoxDatabase(string mailboxDbDn, System.Guid userguid, NetworkCredential networkCredential = null);

        /// <summary>
        /// check if the ad user has a mailbox in the mailbox database
        /// </summary>
        /// <param name="mailboxDbDn">mailbox database distinguished name</param>
        /// <param name="logonname">ad object login name</param>
        /// <param name="networkCredential">if not null: search in domain with this credentials</param>
        /// <returns><see cref="bool"/></returns> 
        bool IsAdUsersMailBoxInMailBoxDatabase(string mailboxDbDn, string logonname, NetworkCredential networkCredential = null);

        /// <summary>
        /// Create mailbox for ad user
        /// </summary>
        /// <param name="usersMailBox">requested mailbox properties</param>
        /// <param name="networkCredential">if not null: search in domain with this credentials</param>
        /// <returns><see cref="AdUser"/></returns>
        AdUser CreateMailBoxForAdUser(ExchangeMailBox usersMailBox, NetworkCredential networkCredential = null);

        /// <summary>
        /// Update mailbox for an ad user
        /// </summary>
        /// <param name="usersMailBox"><see cref="ExchangeMailBox"/>requested mailbox properties</param>
        /// <param name="networkCredential">if not null: search in domain with this credentials</param>
        /// <returns><see cref="AdUser"/></returns>
        AdUser UpdateMailBoxForAdUser(ExchangeMailBox usersMailBox, NetworkCredential networkCredential = null);
    }
}
