/*
 * Stand-in for the host framework's IAM roles of a user (here from the settings, Users/User/IamRoles).
 */
using System;

namespace Torderel.Framework.Security.IdentityManagement
{
    [Flags]
    public enum IamRole
    {
        None = 0,
        PolicyAdmin = 1,
        IamAdmin = 2,
        IamServer = 4,
        ActiveDirectory = 8,
        TorderelGroupManagement = 16,
        IdentityConfirmer = 32
    }
}
