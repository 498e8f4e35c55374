using Torderel.Security.IdentityManagement.WindowsIdentityProvider.Common;

namespace Torderel.Security.IdentityManagement.WindowsIdentityProvider.Common.Filter
{
    /// <summary>
    /// <see cref="LdapFilterExpression.ExpressionOperator"/> of <see cref="LdapFilterEntry"/>.
    /// </summary>
    /// <example>
    /// Combination with <see cref="ComparisonOperator"/>:<br/>
    /// (&amp;(a=b)(c=d))<br/>
    /// <see cref="LogicalOperator.And"/> and <see cref="ComparisonOperator.Equals"/><br/><br/>
    /// (|(a=b)(c&lt;=d))<br/>
    /// <see cref="LogicalOperator.Or"/> and <see cref="ComparisonOperator.Contains"/> 
    /// </example>
    public enum LogicalOperator
    {
        /// <summary>
        ///     Logical and <see cref="LdapFilterExpression"/>
        /// </summary>
        And = 0,

        /// <summary>
        ///     Logical or <see cref="LdapFilterExpression"/>
        /// </summary>
        Or,

        /// <summary>
        ///     Logical not <see cref="LdapFilterExpression"/>
        /// </summary>
        Not
    }
}
