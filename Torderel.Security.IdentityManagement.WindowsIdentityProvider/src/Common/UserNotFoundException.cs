/*
 * Is thrown when no directory user has the given key, naming that key.
 */
using System;

namespace Torderel.Security.IdentityManagement.WindowsIdentityProvider.Common
{
    public class UserNotFoundException : Exception
    {
        public UserNotFoundException(string message) : base(message)
        {
        }

        /// <summary>
        /// Names the key that found nothing: the GUID, else the SID, else the logon name.
        /// </summary>
        public static UserNotFoundException GetUserNotFoundException(SingleKeyAttribute keys)
        {
            var key = keys.Guid != Guid.Empty ? "GUID '" + keys.Guid + "'" : keys.Sid != null ? "SID '" + keys.Sid + "'" : "logon name '" + keys.Logonname + "'";
            return new UserNotFoundException("No user with " + key + " was found.");
        }
    }
}
