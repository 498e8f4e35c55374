/*
 * An attribute of the base identities shown as an extra column of an identity list: the provider it
 * belongs to, the attribute's name, the column's caption (the name unless set), alignment, data type
 * and visibility.
 */
using System;
using Torderel.Framework.Windows.Controls;
using Torderel.Security.IdentityManagement.DataContracts;

namespace Torderel.Security.IdentityManagement.ClientInterfaces
{
    public class IdentityColumn
    {
        public IdentityColumn(IdentityProviderInfo providerInfo, string attributeName)
        {
            this.ProviderInfo = providerInfo;
            this.AttributeName = attributeName;
            this.Alias = attributeName;
        }

        public IdentityProviderInfo ProviderInfo { get; }

        public string AttributeName { get; }

        public string Alias { get; set; }

        public Alignment DataAlignment { get; set; }

        /// <summary>
        /// bool and List&lt;string&gt; values get columns of their own kind; any other type is shown as text.
        /// </summary>
        public Type DataType { get; set; } = typeof(string);

        public bool Visible { get; set; } = true;

        public bool ExcludeFromSettingsDialog { get; set; }
    }
}
