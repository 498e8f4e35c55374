/*
 * The grid handling of the IAM lists: it takes one band of a view's grid, applies the user's saved
 * layout of the grid (by the grid's key) whenever a data source is bound, then formats the columns
 * (derived classes do), and saves the layout when the view goes.
 */
namespace Torderel.Security.IdentityManagement.ClientInterfaces
{
    using System;
    using System.Windows.Forms;
    using Torderel.Framework.PresentationModel;
    using Torderel.Framework.SettingsModel;
    using Torderel.Framework.Windows.Controls;

    /// <summary>
    /// Where a grid's layout came from.
    /// </summary>
    public enum GridSettingsLoadedFrom
    {
        None,
        Default,
        User
    }

    /// <summary>
    /// The grid base of the IAM lists.
    /// </summary>
    public class IamGridBase
    {
        private ISettingsManager settingsManager;

        public IamGridBase(UserControl implementation, UIWorkItem workItem)
        {
        }

        public ExtendedGrid Grid { get; private set; }

        public int RelevantBand { get; private set; }

        public GridSettingsLoadedFrom GridSettingsLoaded { get; private set; }

        public void SubscribeGrid(UserControl implementation, UIWorkItem workItem, ExtendedGrid gridToSubscribe, int band)
        {
            this.Grid = gridToSubscribe;
            this.RelevantBand = band;
            this.settingsManager = workItem.Services.Get<ISettingsManager>();
            gridToSubscribe.InitializeLayout += this.InitializeLayout;
            implementation.HandleDestroyed += (sender, e) => this.settingsManager?.WriteSettings(this.Grid.SaveSettings(this.Grid), this.Grid.Key);
        }

        public virtual void InitializeLayout(object sender, EventArgs e)
        {
            var settings = this.settingsManager?.ReadSettings<GridSettings>(this.settingsManager.ActiveSettingsContextKey, this.Grid.Key, false);
            if (settings != null)
            {
                this.Grid.LoadSettings(this.Grid, settings);
                this.GridSettingsLoaded = GridSettingsLoadedFrom.User;
            }
            this.FormatGridColumns();
        }

        public virtual void FormatGridColumns()
        {
        }
    }
}
