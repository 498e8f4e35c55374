/*
 * The dialog of a TORDEREL group: its name and description. OK saves the group through the dialog
 * work item, Abbrechen closes the dialog.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Torderel.Framework.ObjectBuilder;
using Torderel.Framework.PresentationModel.SmartParts;
using Torderel.Framework.StateModel;
using Torderel.Framework.Windows.Forms;
using Torderel.Security.IdentityManagement.ClientInterfaces;
using Torderel.Security.IdentityManagement.DataContracts;
using Torderel.Security.IdentityManagement.Globals;

namespace Torderel.Security.IdentityManagement.Presentation.Groups
{
    /// <summary>
    /// TorderelGroupWorkItem builds the view by passing this Id to AddNewSmartPart.
    /// </summary>
    [SmartPart(Id)]
    public sealed class TorderelGroupView : SmartPartBase, ISmartPartInfoProvider
    {
        public const string Id = "Torderel.Security.IdentityManagement.Presentation.Groups.TorderelGroupView";

        /// <summary>
        /// Injected by the builder; the buttons call its Save and Close.
        /// </summary>
        private readonly ITorderelGroupWorkItem workItem;
        private readonly TextBox name = new TextBox { Name = "name", Dock = DockStyle.Fill };
        private readonly TextBox description = new TextBox { Name = "description", Dock = DockStyle.Fill };
        /// <summary>
        /// GetSmartPartInfo returns this object, so the title and the accept and cancel buttons set
        /// in the constructor travel with it to the workspace.
        /// </summary>
        private readonly WindowSmartPartInfo windowSmartPartInfo = new WindowSmartPartInfo { Title = "TORDEREL-Gruppe" };
        /// <summary>
        /// Null while a new group is created; then Save sends a null identifier.
        /// </summary>
        private TorderelGroup torderelGroup;

        public TorderelGroupView([Dependency] ITorderelGroupWorkItem workItem)
        {
            this.workItem = workItem;
            var ok = new Button { Name = "OK", Text = "OK" };
            var cancel = new Button { Name = "Abbrechen", Text = "Abbrechen" };
            ok.Click += (sender, e) => this.Save();
            cancel.Click += (sender, e) => this.workItem.Close();
            this.windowSmartPartInfo.AcceptButton = ok;
            this.windowSmartPartInfo.CancelButton = cancel;
            var buttons = new FlowLayoutPanel { FlowDirection = FlowDirection.RightToLeft, Dock = DockStyle.Fill, AutoSize = true };
            // With right-to-left flow the first control added ends up rightmost, so Abbrechen sits
            // on the right and OK to its left.
            buttons.Controls.AddRange(new Control[] { cancel, ok });
            // Column 0 sizes to the labels and column 1 takes the rest of the width. Rows 0 and 1
            // hold name and description, and the buttons go in column 1 of row 2.
            var table = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 2, Padding = new Padding(10) };
            table.ColumnStyles.Add(new ColumnStyle());
            table.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            table.Controls.Add(new Label { Text = Resource.GroupName, AutoSize = true }, 0, 0);
            table.Controls.Add(this.name, 1, 0);
            table.Controls.Add(new Label { Text = Resource.Description, AutoSize = true }, 0, 1);
            table.Controls.Add(this.description, 1, 1);
            table.Controls.Add(buttons, 1, 2);
            this.Controls.Add(table);
            this.Size = new Size(420, 130);
        }

        /// <summary>
        /// The group to edit; null for a new group.
        /// </summary>
        [State(StateKeys.TorderelGroup)]
        public TorderelGroup TorderelGroup
        {
            get
            {
                return this.torderelGroup;
            }
            set
            {
                // Setting the group through the state also fills both text boxes; a null group
                // clears them.
                this.torderelGroup = value;
                this.name.Text = value?.GetStringValue("name");
                this.description.Text = value?.GetStringValue("description");
            }
        }

        public ISmartPartInfo GetSmartPartInfo(Type smartPartInfoType)
        {
            return this.windowSmartPartInfo;
        }

        private void Save()
        {
            // A fresh group is built from the text boxes. It takes only the edited group's
            // identifier; that group's other attributes and members are not copied into it.
            var group = new TorderelGroup { Identifier = this.torderelGroup?.Identifier };
            group.IdentityAttributes["name", true].Value = this.name.Text;
            group.IdentityAttributes["description", true].Value = this.description.Text;
            // The work item stores the group through the IAM manager and then closes the dialog.
            this.workItem.Save(group);
        }
    }
}
