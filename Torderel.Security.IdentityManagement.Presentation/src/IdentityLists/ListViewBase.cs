/*
 * The base of the identity management's list views: a list browser (search and grid) fills the
 * view under a bar for the view's own controls; the grid is named by the view's smart part id.
 * With a caption prefix, the grid's columns are captioned by the resource named prefix + column
 * key, and columns without one are hidden.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Torderel.Arbeitsplatz.Presentation.Common;
using Torderel.Framework.PresentationModel.SmartParts;
using Torderel.Framework.Windows.Controls;
using Torderel.Framework.WorkItemModel;

namespace Torderel.Security.IdentityManagement.Presentation.IdentityLists
{
    public abstract class ListViewBase : SmartPartBase
    {
        protected ListViewBase(ISmartPartManager smartPartManager, WorkItem workItem, string captionPrefix)
        {
            this.ListBrowser = smartPartManager.AddNewSmartPart<IListBrowserSmartPart>(null, workItem);
            this.Grid = (ExtendedGrid)this.ListBrowser.PlatformGrid;
            this.Grid.Key = this.GetType().GetCustomAttribute<SmartPartAttribute>().Id;
            var listBrowser = (Control)this.ListBrowser;
            listBrowser.Dock = DockStyle.Fill;
            this.Controls.AddRange(new[] { listBrowser, this.Bar });
            if (captionPrefix != null)
            {
                this.Grid.InitializeLayout += (sender, e) =>
                {
                    foreach (var column in this.Grid.GetColumns(0))
                    {
                        var caption = Resource.ResourceManager.GetString(captionPrefix + column.Key);
                        column.Caption = caption;
                        column.Visible = caption != null;
                    }
                };
            }
        }

        protected IListBrowserSmartPart ListBrowser { get; }

        protected ExtendedGrid Grid { get; }

        protected FlowLayoutPanel Bar { get; } = new FlowLayoutPanel { Dock = DockStyle.Top, AutoSize = true };

        protected int VisibleRowCount
        {
            get { return this.Grid.GetVisibleRows(0).Count; }
        }

        /// <summary>
        /// The values of the column in the selected rows.
        /// </summary>
        protected IList<T> SelectedValues<T>(string key)
        {
            return this.Grid.Selection.Rows.Select(row => (T)row.GridCellsEx[key].Value).ToList();
        }

        /// <summary>
        /// Searches the columns for the text, under the prompt.
        /// </summary>
        protected void SearchIn(string prompt, params string[] keys)
        {
            this.ListBrowser.FormattedSearchPrompt = prompt;
            this.ListBrowser.SetSearchColumnKeys(keys);
        }

        /// <summary>
        /// A double-click or Enter on a row opens it; if given, the add link adds and the Delete key deletes.
        /// </summary>
        protected void AddCommands(string addCaption, Action add, Action open, Action delete)
        {
            if (add != null)
            {
                this.ListBrowser.AddNewLinkCaption = addCaption;
                this.ListBrowser.AddNew += (sender, e) => add();
            }
            this.ListBrowser.GridDialogEventActionMappings.RowDoubleClickAction = DialogEventActions.TriggerEvent;
            this.ListBrowser.GridDialogEventActionMappings.RowKeyCodeEnterAction = DialogEventActions.TriggerEvent;
            this.ListBrowser.NewListBrowserResult += (sender, e) => open();
            this.Grid.KeyDown += (sender, e) =>
            {
                if (e.KeyCode == Keys.Delete)
                {
                    delete?.Invoke();
                }
            };
        }

        /// <summary>
        /// Check boxes for the controller's grouping (ViewGroupField) and hidden search (EditSearch),
        /// which the list browser follows.
        /// </summary>
        protected void AddToggles(INotifyPropertyChanged controller)
        {
            this.AddToggle(Resource.ViewGroupField, controller, "ViewGroupField", value => this.ListBrowser.AllowGroupBy = value);
            this.AddToggle(Resource.EditSearch, controller, "EditSearch", value => this.ListBrowser.IsSearchVisible = !value);
        }

        /// <summary>
        /// A check box that sets the controller's flag and follows its changes.
        /// </summary>
        private void AddToggle(string text, INotifyPropertyChanged controller, string flag, Action<bool> apply)
        {
            var property = TypeDescriptor.GetProperties(controller)[flag];
            var toggle = new CheckBox { Text = text, AutoSize = true };
            toggle.CheckedChanged += (sender, e) =>
            {
                property.SetValue(controller, toggle.Checked);
                apply(toggle.Checked);
            };
            controller.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == flag)
                {
                    toggle.Checked = (bool)property.GetValue(controller);
                }
            };
            this.Bar.Controls.Add(toggle);
        }
    }
}
