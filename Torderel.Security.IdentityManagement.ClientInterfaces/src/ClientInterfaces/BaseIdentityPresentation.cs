/*
 * A row of a list of base identities: the account's status image (its tool tip in Tag), names,
 * provider endpoint (Domain), contact data and the TORDEREL identity it belongs to, and the values
 * of the list's identity columns in the spare columns of their kind (flags, lists, other values),
 * numbered in the order of the columns as BaseIdentityGridBase maps them.
 */
namespace Torderel.Security.IdentityManagement.ClientInterfaces
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using Torderel.Framework.WorkItemModel;
    using Torderel.Security.IdentityManagement.DataContracts;
    using Torderel.Security.IdentityManagement.Messages;

    /// <summary>
    /// The presentation of a <see cref="BaseIdentity"/> in a grid.
    /// </summary>
    public class BaseIdentityPresentation
    {
        /// <summary>
        /// The three counts match the numbered spare properties declared below:
        /// AdditionalColumnObject1 and 2, AdditionalColumnList1 and AdditionalColumnBool1.
        /// </summary>
        public const int AdditionalColumnObjectCount = 2;

        public const int AdditionalColumnListCount = 1;

        public const int AdditionalColumnBoolCount = 1;

        /// <summary>
        /// A row made this way has no owner work item and no identity columns, so it fills no spare
        /// columns. Before an account with LinkedTo is filled, OwnerWorkItem has to be set.
        /// </summary>
        public BaseIdentityPresentation()
        {
        }

        public BaseIdentityPresentation(WorkItem ownerWorkItem, IList<IdentityColumn> identityColumns)
        {
            this.OwnerWorkItem = ownerWorkItem;
            // The caller's list is copied, so later changes to it do not change which columns this
            // row fills or how they are numbered.
            this.IdentityColumns = new List<IdentityColumn>(identityColumns);
        }

        /// <summary>
        /// Its services find the TORDEREL identity the account belongs to.
        /// </summary>
        [Browsable(false)]
        public WorkItem OwnerWorkItem { private get; set; }

        /// <summary>
        /// The order of this list decides the numbering: the n-th column of a kind fills that
        /// kind's n-th spare property.
        /// </summary>
        [Browsable(false)]
        public IList<IdentityColumn> IdentityColumns { get; } = new List<IdentityColumn>();

        public Bitmap Status { get; private set; }

        public string LastName { get; private set; }

        public string FirstName { get; private set; }

        public string LogonName { get; private set; }

        public string Domain { get; private set; }

        public string DisplayName { get; private set; }

        public string Telefon { get; private set; }

        public string Email { get; private set; }

        public string Title { get; private set; }

        public string TorderelIdentityDisplayName { get; private set; }

        public string Tag { get; private set; }

        public BaseIdentity BaseIdentity { get; private set; }

        public string Identifier { get; private set; }

        public object AdditionalColumnObject1 { get; private set; }

        public object AdditionalColumnObject2 { get; private set; }

        public string AdditionalColumnList1 { get; private set; }

        public bool AdditionalColumnBool1 { get; private set; }

        public void FillItemFromBaseIdentity(BaseIdentity baseIdentity)
        {
            this.BaseIdentity = baseIdentity;
            this.Identifier = baseIdentity.Identifier;
            // Tag gets the tool tip only when the image's Tag is an ImageAdditionals; otherwise it
            // stays null.
            this.Status = (Bitmap)baseIdentity.GetStatusImage();
            this.Tag = (this.Status.Tag as ImageAdditionals)?.ToolTip;
            this.LastName = baseIdentity.GetStringValue("lastname");
            this.FirstName = baseIdentity.GetStringValue("firstname");
            this.LogonName = baseIdentity.GetStringValue("logonname");
            // Domain comes from the provider identifier, not from an identity attribute as the
            // names do.
            this.Domain = baseIdentity.ProviderIdentifier.ProviderEndpoint;
            this.DisplayName = baseIdentity.GetStringValue("displayname");
            this.Telefon = baseIdentity.GetStringValue("telefon");
            this.Email = baseIdentity.GetStringValue("email");
            this.Title = baseIdentity.GetStringValue("title");
            // Only a linked account costs a call to the identity manager. The name is Givenname
            // and Surname joined by one space, so an empty part leaves a stray space.
            if (!string.IsNullOrEmpty(baseIdentity.LinkedTo))
            {
                var identity = this.OwnerWorkItem.Services.Get<IIdentityManager>(true).GetTorderelIdentity(new TorderelIdentityRequest { TorderelIdentityIdentifier = baseIdentity.LinkedTo }).TorderelIdentity;
                this.TorderelIdentityDisplayName = identity.Givenname + " " + identity.Surname;
            }
            // One counter per kind, starting at zero; the pre-increment below turns it into a
            // 1-based suffix.
            var used = new Dictionary<string, int> { { "AdditionalColumnBool", 0 }, { "AdditionalColumnList", 0 }, { "AdditionalColumnObject", 0 } };
            foreach (var column in this.IdentityColumns)
            {
                var value = baseIdentity.IdentityAttributes[column.AttributeName, false]?.Value;
                // For columns typed string, bool and int in that order, the kinds are Object, Bool
                // and Object, and the slots become AdditionalColumnObject1, AdditionalColumnBool1
                // and AdditionalColumnObject2.
                var kind = column.DataType == typeof(bool) ? "AdditionalColumnBool" : column.DataType == typeof(List<string>) ? "AdditionalColumnList" : "AdditionalColumnObject";
                // A column past a kind's count asks for a property that does not exist, such as
                // AdditionalColumnObject3. GetProperty then returns null and the value is not set.
                var slot = this.GetType().GetProperty(kind + ++used[kind]);
                // A missing attribute in a bool column becomes false through
                // Convert.ToBoolean(null). A sequence of strings is joined, so ["a","b"] becomes
                // "a, b". A plain string is not an IEnumerable<string>, so it is stored unchanged.
                slot?.SetValue(this, kind == "AdditionalColumnBool" ? Convert.ToBoolean(value) : value is IEnumerable<string> ? string.Join(", ", (IEnumerable<string>)value) : value);
            }
        }
    }
}
