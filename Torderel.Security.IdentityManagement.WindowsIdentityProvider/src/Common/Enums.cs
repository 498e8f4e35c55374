/*
 * Defines the enumerations shared by the filter and group code: comparison operators for LDAP
 * search entries, the kind of subject a filter entry names, two internal selectors and the group
 * type flags. ComparisonOperator, SubjectType, UserOrGroup and ObjectsMember all start at 0, so an
 * unset field of these types reads as StartsWith, Attribute, User or None. GroupType is a uint
 * flag set because SecurityGroup uses the top bit, 0x80000000, which an int cannot hold as a
 * positive value. A global security group combines GlobalScope and SecurityGroup to 0x80000002.
 */
using System;

namespace Torderel.Security.IdentityManagement.WindowsIdentityProvider.Common
{
    /// <summary>
    /// LDAP Search comparison operators
    /// </summary>
    public enum ComparisonOperator
    {
        /// <summary>
        /// begin comparison
        /// </summary>
        StartsWith = 0,

        /// <summary>
        /// have a left side attribute, a right side value and middle is a comparison operator
        /// </summary>
        Contains,

        /// <summary>
        /// exactly comparison
        /// </summary>
        Equals,

        /// <summary>
        /// difference comparison
        /// </summary>
        NotEquals,

        /// <summary>
        /// negated contains comparison
        /// </summary>
        NotContains,

        /// <summary>
        /// negated begin comparison
        /// </summary>
        NotStartsWith
    }

    /// <summary>
    /// Types of <see cref="LdapFilterEntry"/> set to a <see cref="LdapFilterExpression"/>
    /// </summary>
    public enum SubjectType
    {
        /// <summary>
        ///     Used if a LdapFilterEntry is a attribute
        /// </summary>
        Attribute = 0,

        /// <summary>
        ///     Used if a LdapFilterEntry is a user
        /// </summary>
        User,

        /// <summary>
        ///      Used if a LdapFilterEntry is a group
        /// </summary>
        Group,
    }

    internal enum UserOrGroup
    {
        User = 0,
        Group,
    }

    /// <summary>
    /// None is 0, so a default-initialized field of this type means None rather than Direct or
    /// Nested.
    /// </summary>
    internal enum ObjectsMember
    {
        None = 0,
        Direct,
        Nested,
    }

    /// <summary>
    /// Specifies the scope of a security group.<br/>
    /// Flags enumeration, multiple scope possible
    /// </summary>
    [Flags]
    public enum GroupType : uint
    {
        /// <summary>
        /// This is a Builtin Group, which was predefined during Installation.
        /// </summary>
        CreatedBySystem = 0x00000001,

        /// <summary>
        /// This is a Global Group.
        /// </summary>
        GlobalScope = 0x00000002,

        /// <summary>
        /// This is a Domain Local Group.
        /// </summary>
        DomainLocalScope = 0x00000004,

        /// <summary>
        /// This is a Universal Group.
        /// </summary>
        UniversalScope = 0x00000008,

        /// <summary>
        /// This is an application basic group.
        /// </summary>
        AppBasic = 0x00000010,

        /// <summary>
        /// This is an application query group.
        /// </summary>
        AppQuery = 0x00000020,

        /// <summary>
        /// If true, this is a Security Group. If false, it is a Distribution Group.
        /// </summary>
        SecurityGroup = 0x80000000
    }
}
