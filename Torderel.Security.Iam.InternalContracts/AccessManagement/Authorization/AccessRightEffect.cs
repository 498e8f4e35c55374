/*
 * How a role's rule on a resource is shown: the right exists (possibly restricted) or is deleted.
 */
using System;

namespace Torderel.Security.AccessManagement.Authorization
{
    [Flags]
    public enum AccessRightEffect
    {
        None = 0,
        RightExists = 1,
        Restricted = 2,
        RightIsDeleted = 4
    }
}
