/*
 * Adapts the shared IamGridBase grid handling to lists of identities. SubscribeGrid stores the
 * GetBaseIdentityEventArgs that every later step reads, so it must run before InitializeLayout or
 * FormatGridColumns. InitializeLayout sets the selection mode and editability, leaving at most the
 * RowChecked checkbox editable. FormatGridColumns sets captions, alignment, comparers and checkbox
 * styles, hides columns that a single provider type does not fill, and maps the caller's extra
 * attributes onto numbered spare columns by data type. Visibility is forced only when the layout
 * did not come from user settings, so a user's saved column choices survive.
 */
namespace Torderel.Security.IdentityManagement.ClientInterfaces
{
    using System;
    using System.Collections.Generic;
    using System.Windows.Forms;

    using Torderel.Framework.PresentationModel;
    using Torderel.Framework.Security.IdentityManagement;
    using Torderel.Framework.Windows.Controls;

    /// <summary>
    /// The base identity grid base.
    /// </summary>
    public sealed class BaseIdentityGridBase : IamGridBase
    {
        #region Fields

        /// <summary>
        /// The get base identity event args.
        /// </summary>
        private GetBaseIdentityEventArgs myGetBaseIdentityEventArgs;

        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the BaseIdentityGridBase class.
        /// </summary>
        /// <param name="implementation">
        /// The implementation.
        /// </param>
        /// <param name="workItem">
        /// The work item.
        /// </param>
        public BaseIdentityGridBase(UserControl implementation, UIWorkItem workItem)
            : base(implementation, workItem)
        {
        }

        #endregion

        #region Public Methods and Operators

        /// <summary>
        /// Subscribe a grid.
        /// </summary>
        /// <param name="implementation">
        /// The implementation.
        /// </param>
        /// <param name="workItem">
        /// The work item.
        /// </param>
        /// <param name="getBaseIdentityEventArgs">
        /// The get base identity event args.
        /// </param>
        /// <param name="gridToSubscribe">
        /// The grid to subscribe.
        /// </param>
        public void SubscribeGrid(
            UserControl implementation,
            UIWorkItem workItem,
            GetBaseIdentityEventArgs getBaseIdentityEventArgs,
            ExtendedGrid gridToSubscribe)
        {
            // Targets band 0, the grid's root band.
            this.SubscribeGrid(implementation, workItem, getBaseIdentityEventArgs, gridToSubscribe, 0);
        }

        /// <summary>
        /// Subscribe a grid.
        /// </summary>
        /// <param name="implementation">
        /// The implementation.
        /// </param>
        /// <param name="workItem">
        /// The work item.
        /// </param>
        /// <param name="getBaseIdentityEventArgs">
        /// The get base identity event args.
        /// </param>
        /// <param name="gridToSubscribe">
        /// The grid to subscribe.
        /// </param>
        /// <param name="band">The band.</param>
        public void SubscribeGrid(
            UserControl implementation,
            UIWorkItem workItem,
            GetBaseIdentityEventArgs getBaseIdentityEventArgs,
            ExtendedGrid gridToSubscribe,
            int band)
        {
            // A null argument is rejected here because the layout and formatting methods
            // dereference the stored arguments without checking them.
            if (getBaseIdentityEventArgs == null)
            {
                throw new ArgumentNullException("getBaseIdentityEventArgs");
            }

            // The arguments are stored before the base subscription, so any layout work that the
            // base call starts already finds them.
            this.myGetBaseIdentityEventArgs = getBaseIdentityEventArgs;
            base.SubscribeGrid(implementation, workItem, gridToSubscribe, band);
        }

        /// <summary>
        /// Initializes the layout.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        public override void InitializeLayout(object sender, EventArgs e)
        {
            // The base layout runs first, so the settings below override it.
            base.InitializeLayout(sender, e);

            // The multi-selection setting is applied only when this instance handles band 0, so an
            // instance for a child band leaves the grid's selection mode alone.
            if (this.RelevantBand == 0)
            {
                this.Grid.MultiSelect = this.myGetBaseIdentityEventArgs.MultiSelection;
            }

            // A checkbox column needs an editable grid, so showing RowChecked overrides ReadOnly.
            if (this.myGetBaseIdentityEventArgs.ShowRowCheckedColumn)
            {
                this.Grid.ReadOnly = false;
            }

            // In an editable grid, every cell in the band is disabled first and RowChecked alone
            // is re-enabled, so the checkbox is the only cell users can edit. A grid that was made
            // editable elsewhere still gets all its cells disabled.
            if (!this.Grid.ReadOnly)
            {
                foreach (var column in this.Grid.GetColumns(this.RelevantBand))
                {
                    column.CellActivation = Activation.Disabled;
                }

                if (this.myGetBaseIdentityEventArgs.ShowRowCheckedColumn)
                {
                    this.Grid.GetColumn(this.RelevantBand, "RowChecked").CellActivation = Activation.AllowEdit;
                }
            }
        }

        /// <summary>
        /// Fix grid columns.
        /// </summary>
        public override void FormatGridColumns()
        {
            var gridColumns = this.Grid.GetColumns(this.RelevantBand);
            // Nothing is formatted while the band has no columns; the base formatting is skipped
            // too.
            if (gridColumns == null || gridColumns.Count == 0)
            {
                return;
            }

            // The base formatting runs before the settings specific to identities, so everything
            // set below takes precedence.
            base.FormatGridColumns();

            var additionalBaseIdentityAttributes =
                this.myGetBaseIdentityEventArgs.ShowBaseIdentityListArguments.AdditionalBaseIdentityAttributes;

            var rowChecked = this.Grid.GetColumn(this.RelevantBand, "RowChecked");

            // Spare object columns whose alignment is still NotSet get a StringComparer for
            // sorting and for grouping. Comparers that are already set are kept, and keys missing
            // from the band are skipped.
            var index = 1;

            while (index <= BaseIdentityPresentation.AdditionalColumnObjectCount)
            {
                var column = this.Grid.GetColumn(this.RelevantBand, "AdditionalColumnObject" + index);

                if (column != null && column.DataAlignment == Alignment.NotSet)
                {
                    if (column.SortComparer == null)
                    {
                        column.SortComparer = new StringComparer();
                    }

                    if (column.GroupByComparer == null)
                    {
                        column.GroupByComparer = new StringComparer();
                    }
                }

                index++;
            }

            index = 1;

            // Spare list columns get the same comparers whatever their alignment.
            while (index <= BaseIdentityPresentation.AdditionalColumnListCount)
            {
                var column = this.Grid.GetColumn(this.RelevantBand, "AdditionalColumnList" + index);

                if (column != null)
                {
                    if (column.SortComparer == null)
                    {
                        column.SortComparer = new StringComparer();
                    }

                    if (column.GroupByComparer == null)
                    {
                        column.GroupByComparer = new StringComparer();
                    }
                }

                index++;
            }

            // RowChecked and every spare bool column show as checkboxes backed by a true/false
            // value list, with 'An' and 'Aus' as the display texts.
            if (rowChecked != null)
            {
                var trueItem = new ValueListItem(true, "An");
                var falseItem = new ValueListItem(false, "Aus");
                rowChecked.SetValueList(new[] { trueItem, falseItem });
                rowChecked.ColumnStyle = GridColumnStyle.CheckBox;
            }

            index = 1;

            while (index <= BaseIdentityPresentation.AdditionalColumnBoolCount)
            {
                var column = this.Grid.GetColumn(this.RelevantBand, "AdditionalColumnBool" + index);

                if (column != null)
                {
                    var trueItem = new ValueListItem(true, "An");
                    var falseItem = new ValueListItem(false, "Aus");
                    column.SetValueList(new[] { trueItem, falseItem });
                    column.ColumnStyle = GridColumnStyle.CheckBox;
                }

                index++;
            }

            var showNarrowView = this.myGetBaseIdentityEventArgs.ShowBaseIdentityListArguments.NarrowView;

            if (this.myGetBaseIdentityEventArgs.ShowRowCheckedColumn)
            {
                // A null title is replaced by an empty caption.
                this.Grid.GetColumn(this.RelevantBand, "RowChecked").Caption =
                    this.myGetBaseIdentityEventArgs.RowCheckedColumnTitle ?? string.Empty;
            }

            // Captions come from resources, and the Domain column is captioned as the provider.
            // Status is centered and the text columns are left-aligned.
            this.Grid.GetColumn(this.RelevantBand, "Status").Caption = Properties.Resources.Status;
            this.Grid.GetColumn(this.RelevantBand, "Status").DataAlignment = Alignment.Center;
            this.Grid.GetColumn(this.RelevantBand, "LastName").Caption = Properties.Resources.LastName;
            this.Grid.GetColumn(this.RelevantBand, "LastName").DataAlignment = Alignment.Left;
            this.Grid.GetColumn(this.RelevantBand, "FirstName").Caption = Properties.Resources.FirstName;
            this.Grid.GetColumn(this.RelevantBand, "FirstName").DataAlignment = Alignment.Left;
            this.Grid.GetColumn(this.RelevantBand, "LogonName").Caption = Properties.Resources.LogonName;
            this.Grid.GetColumn(this.RelevantBand, "LogonName").DataAlignment = Alignment.Left;
            this.Grid.GetColumn(this.RelevantBand, "Domain").Caption = Properties.Resources.Provider;
            this.Grid.GetColumn(this.RelevantBand, "Domain").DataAlignment = Alignment.Left;
            this.Grid.GetColumn(this.RelevantBand, "DisplayName").Caption = Properties.Resources.DisplayName;
            this.Grid.GetColumn(this.RelevantBand, "DisplayName").DataAlignment = Alignment.Left;
            this.Grid.GetColumn(this.RelevantBand, "Telefon").Caption = Properties.Resources.Phone;
            this.Grid.GetColumn(this.RelevantBand, "Telefon").DataAlignment = Alignment.Left;
            this.Grid.GetColumn(this.RelevantBand, "Email").Caption = Properties.Resources.EMail;
            this.Grid.GetColumn(this.RelevantBand, "Email").DataAlignment = Alignment.Left;
            this.Grid.GetColumn(this.RelevantBand, "Title").Caption = Properties.Resources.Title;
            this.Grid.GetColumn(this.RelevantBand, "Title").DataAlignment = Alignment.Left;
            this.Grid.GetColumn(this.RelevantBand, "TorderelIdentityDisplayName").Caption =
                Properties.Resources.TorderelIdentityDisplayName;

            this.Grid.GetColumn(this.RelevantBand, "TorderelIdentityDisplayName").DataAlignment =
                Alignment.Left;

            if (rowChecked != null)
            {
                rowChecked.ExcludeFromSettingsDialog = true;
            }

            // Tag and BaseIdentity are never offered in the settings dialog. Domain and
            // TorderelIdentityDisplayName are left out of it exactly when the arguments deny them.
            this.Grid.GetColumn(this.RelevantBand, "Tag").ExcludeFromSettingsDialog = true;
            this.Grid.GetColumn(this.RelevantBand, "BaseIdentity").ExcludeFromSettingsDialog = true;

            this.Grid.GetColumn(this.RelevantBand, "Domain").ExcludeFromSettingsDialog =
                this.myGetBaseIdentityEventArgs.DenyShowDomainColumn;

            this.Grid.GetColumn(this.RelevantBand, "TorderelIdentityDisplayName").ExcludeFromSettingsDialog =
                this.myGetBaseIdentityEventArgs.DenyShowTorderelIdentityDisplayNameColumn;

            // Denied columns are hidden whatever the source of the settings, so user settings
            // cannot bring them back.
            if (this.myGetBaseIdentityEventArgs.DenyShowDomainColumn)
            {
                this.Grid.GetColumn(this.RelevantBand, "Domain").Visible = false;
            }

            if (this.myGetBaseIdentityEventArgs.DenyShowTorderelIdentityDisplayNameColumn)
            {
                this.Grid.GetColumn(this.RelevantBand, "TorderelIdentityDisplayName").Visible = false;
            }

            if (this.myGetBaseIdentityEventArgs.ShowRowCheckedColumn)
            {
                // When requested, RowChecked is made visible, moved to the first position and
                // fixed, so it stays at the left edge while the grid scrolls.
                this.Grid.GetColumn(this.RelevantBand, "RowChecked").Visible = true;
                this.Grid.GetColumn(this.RelevantBand, "RowChecked").DisplayIndex = 0;
                this.Grid.GetColumn(this.RelevantBand, "RowChecked").Fixed = true;
            }

            // The BaseIdentity column is always hidden.
            this.Grid.GetColumn(this.RelevantBand, "BaseIdentity").Visible = false;

            // User settings keep the user's visibility and only hide Tag. Default settings also
            // hide Identifier. With no settings, the full default set is applied: for example,
            // with NarrowView true, LastName, FirstName and LogonName show while DisplayName,
            // Telefon, Title and Status are hidden.
            switch (this.GridSettingsLoaded)
            {
                case GridSettingsLoadedFrom.User:
                    this.Grid.GetColumn(this.RelevantBand, "Tag").Visible = false;
                    break;
                case GridSettingsLoadedFrom.Default:
                    this.Grid.GetColumn(this.RelevantBand, "Identifier").Visible = false;
                    this.Grid.GetColumn(this.RelevantBand, "Tag").Visible = false;
                    break;
                case GridSettingsLoadedFrom.None:
                    this.Grid.GetColumn(this.RelevantBand, "Identifier").Visible = false;
                    this.Grid.GetColumn(this.RelevantBand, "Tag").Visible = false;
                    this.Grid.GetColumn(this.RelevantBand, "LastName").Visible = true;
                    this.Grid.GetColumn(this.RelevantBand, "FirstName").Visible = true;
                    this.Grid.GetColumn(this.RelevantBand, "LogonName").Visible = true;
                    this.Grid.GetColumn(this.RelevantBand, "DisplayName").Visible = !showNarrowView;
                    this.Grid.GetColumn(this.RelevantBand, "Telefon").Visible = !showNarrowView;
                    this.Grid.GetColumn(this.RelevantBand, "Email").Visible = !showNarrowView;
                    this.Grid.GetColumn(this.RelevantBand, "Title").Visible = !showNarrowView;
                    this.Grid.GetColumn(this.RelevantBand, "Status").Visible = !showNarrowView;

                    // The initial visibility flags apply only to columns that are not denied,
                    // because denied columns were already hidden above.
                    if (!this.myGetBaseIdentityEventArgs.DenyShowDomainColumn)
                    {
                        this.Grid.GetColumn(this.RelevantBand, "Domain").Visible =
                            this.myGetBaseIdentityEventArgs.InitialShowDomainColumn;
                    }

                    if (!this.myGetBaseIdentityEventArgs.DenyShowTorderelIdentityDisplayNameColumn)
                    {
                        this.Grid.GetColumn(
                            this.RelevantBand,
                            "TorderelIdentityDisplayName").Visible =
                            this.myGetBaseIdentityEventArgs.InitialShowTorderelIdentityDisplayNameColumn;
                    }

                    break;
            }

            // With exactly one provider, the columns that provider type leaves empty are hidden
            // and removed from the dialog. A LocalComputerUsers list, for example, hides
            // FirstName, DisplayName, Telefon, Email and Title. Any other provider type, or more
            // than one provider, keeps every column.
            if (this.myGetBaseIdentityEventArgs.ShowBaseIdentityListArguments.IdentityProviderInfos.Count
                == 1)
            {
                switch (
                    this.myGetBaseIdentityEventArgs.ShowBaseIdentityListArguments.IdentityProviderInfos[0]
                        .ProviderIdentifier.ProviderType)
                {
                    case ProviderType.ActiveDirectoryLightweightBaseIdentity:
                    {
                        var columns = new List<string> { "LogonName", "DisplayName", "Telefon", "Email", "Title" };
                        this.SetColumnVisibility(this.Grid, columns);
                    }

                        break;
                    case ProviderType.LocalComputerUsers:
                    {
                        var columns = new List<string> { "FirstName", "DisplayName", "Telefon", "Email", "Title" };
                        this.SetColumnVisibility(this.Grid, columns);
                    }

                        break;
                    case ProviderType.NukoCoreUser:
                    {
                        var columns = new List<string> { "LogonName", "DisplayName", "Title" };
                        this.SetColumnVisibility(this.Grid, columns);
                    }

                        break;
                }
            }

            // Every spare column starts out excluded from the dialog and, unless user settings
            // were loaded, hidden. Only the slots claimed by an attribute further down are set up
            // again.
            for (var i = 1; i <= BaseIdentityPresentation.AdditionalColumnObjectCount; i++)
            {
                this.Grid.GetColumn(this.RelevantBand, "AdditionalColumnObject" + i).ExcludeFromSettingsDialog
                    = true;
            }

            if (this.GridSettingsLoaded != GridSettingsLoadedFrom.User)
            {
                for (var i = 1; i <= BaseIdentityPresentation.AdditionalColumnObjectCount; i++)
                {
                    this.Grid.GetColumn(this.RelevantBand, "AdditionalColumnObject" + i).Visible = false;
                }
            }

            for (var i = 1; i <= BaseIdentityPresentation.AdditionalColumnListCount; i++)
            {
                this.Grid.GetColumn(this.RelevantBand, "AdditionalColumnList" + i).ExcludeFromSettingsDialog =
                    true;
            }

            if (this.GridSettingsLoaded != GridSettingsLoadedFrom.User)
            {
                for (var i = 1; i <= BaseIdentityPresentation.AdditionalColumnListCount; i++)
                {
                    this.Grid.GetColumn(this.RelevantBand, "AdditionalColumnList" + i).Visible = false;
                }
            }

            for (var i = 1; i <= BaseIdentityPresentation.AdditionalColumnBoolCount; i++)
            {
                this.Grid.GetColumn(this.RelevantBand, "AdditionalColumnBool" + i).ExcludeFromSettingsDialog =
                    true;
            }

            if (this.GridSettingsLoaded != GridSettingsLoadedFrom.User)
            {
                for (var i = 1; i <= BaseIdentityPresentation.AdditionalColumnBoolCount; i++)
                {
                    this.Grid.GetColumn(this.RelevantBand, "AdditionalColumnBool" + i).Visible = false;
                }
            }

            // Attributes are assigned to spare columns in order, with a separate counter for each
            // kind. A bool goes to AdditionalColumnBool, a List<string> to AdditionalColumnList,
            // and any other type to AdditionalColumnObject. For example, [bool, string, bool]
            // fills Bool1, Object1 and Bool2.
            if (additionalBaseIdentityAttributes != null)
            {
                var stringIndex = 0;
                var stringListIndex = 0;
                var boolIndex = 0;
                foreach (var identityColumn in additionalBaseIdentityAttributes)
                {
                    if (identityColumn.DataType == typeof(bool))
                    {
                        // When a kind has no free slot left, the whole method returns, so later
                        // attributes of every kind keep the state set above. With
                        // AdditionalColumnBoolCount 2, a third bool attribute stops the mapping at
                        // that point.
                        if (boolIndex == BaseIdentityPresentation.AdditionalColumnBoolCount)
                        {
                            return;
                        }

                        // Each counter is incremented before use, so slots are numbered from 1,
                        // matching the column keys.
                        boolIndex++;

                        this.SetColumnProperties(this.Grid, boolIndex, identityColumn, "AdditionalColumnBool");
                    }
                    else if (identityColumn.DataType == typeof(List<string>))
                    {
                        if (stringListIndex == BaseIdentityPresentation.AdditionalColumnListCount)
                        {
                            return;
                        }

                        stringListIndex++;

                        this.SetColumnProperties(this.Grid, stringListIndex, identityColumn, "AdditionalColumnList");
                    }
                    else
                    {
                        if (stringIndex == BaseIdentityPresentation.AdditionalColumnObjectCount)
                        {
                            return;
                        }

                        stringIndex++;

                        this.SetColumnProperties(this.Grid, stringIndex, identityColumn, "AdditionalColumnObject");
                    }
                }
            }
        }

        /// <summary>
        /// Sets column properties by identifier type.
        /// </summary>
        /// <param name="grid">The grid.</param>
        /// <param name="index">The index.</param>
        /// <param name="identityColumn">The identity column.</param>
        /// <param name="columnKey">The column key.</param>
        private void SetColumnProperties(
            ExtendedGrid grid,
            int index,
            IdentityColumn identityColumn,
            string columnKey)
        {
            // User settings control visibility; otherwise the attribute's Visible flag decides it.
            if (this.GridSettingsLoaded != GridSettingsLoadedFrom.User)
            {
                this.Grid.GetColumn(this.RelevantBand, columnKey + index).Visible =
                    identityColumn.Visible;
            }

            // Dialog exclusion, the caption (taken from Alias) and the alignment always come from
            // the attribute, even when user settings were loaded.
            grid.GetColumn(this.RelevantBand, columnKey + index).ExcludeFromSettingsDialog =
                identityColumn.ExcludeFromSettingsDialog;

            grid.GetColumn(this.RelevantBand, columnKey + index).Caption = identityColumn.Alias;

            grid.GetColumn(this.RelevantBand, columnKey + index).DataAlignment = identityColumn.DataAlignment;
        }

        /// <summary>
        /// The set column visibility.
        /// </summary>
        /// <param name="grid">
        /// The grid.
        /// </param>
        /// <param name="columnKeys">
        /// The column keys.
        /// </param>
        private void SetColumnVisibility(ExtendedGrid grid, IList<string> columnKeys)
        {
            // Each listed column is always excluded from the dialog, so a user cannot show it
            // again there. It is also hidden unless user settings were loaded.
            foreach (var columnKey in columnKeys)
            {
                grid.GetColumn(this.RelevantBand, columnKey).ExcludeFromSettingsDialog = true;
                if (this.GridSettingsLoaded != GridSettingsLoadedFrom.User)
                {
                    grid.GetColumn(this.RelevantBand, columnKey).Visible = false;
                }
            }
        }

        #endregion
    }
}
