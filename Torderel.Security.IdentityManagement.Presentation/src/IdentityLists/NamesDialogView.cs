/*
 * The names dialog: first name and last name. OK saves them through the dialog work item,
 * Abbrechen closes the dialog.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Torderel.Framework.ObjectBuilder;
using Torderel.Framework.PresentationModel.SmartParts;
using Torderel.Framework.Windows.Forms;

namespace Torderel.Security.IdentityManagement.Presentation.IdentityLists
{
    [SmartPart(Id)]
    public sealed class NamesDialogView : SmartPartBase, ISmartPartInfoProvider
    {
        public const string Id = "Torderel.Security.IdentityManagement.Presentation.IdentityLists.NamesDialogView";

        /// <summary>
        /// Created once with the dialog title; the constructor then adds the OK and Abbrechen
        /// buttons to it, and GetSmartPartInfo hands out this same instance.
        /// </summary>
        private readonly WindowSmartPartInfo windowSmartPartInfo = new WindowSmartPartInfo { Title = Resource.NamesDialogTitle };

        /// <summary>
        /// The text boxes start with the names the work item holds when the view is built, null for
        /// a new identity.
        /// </summary>
        public NamesDialogView([Dependency] NamesDialogWorkItem workItem)
        {
            var firstName = new TextBox { Name = "firstName", Dock = DockStyle.Fill, Text = workItem.FirstName };
            var lastName = new TextBox { Name = "lastName", Dock = DockStyle.Fill, Text = workItem.LastName };
            var ok = new Button { Name = "OK", Text = "OK" };
            var cancel = new Button { Name = "Abbrechen", Text = "Abbrechen" };
            // OK passes the boxes' texts as they stand, with no check, so empty names are saved as
            // empty strings; Abbrechen closes without setting Saved.
            ok.Click += (sender, e) => workItem.Save(firstName.Text, lastName.Text);
            cancel.Click += (sender, e) => workItem.Close();
            this.windowSmartPartInfo.AcceptButton = ok;
            this.windowSmartPartInfo.CancelButton = cancel;
            var buttons = new FlowLayoutPanel { FlowDirection = FlowDirection.RightToLeft, Dock = DockStyle.Fill, AutoSize = true };
            // With right-to-left flow the first control added sits rightmost: Abbrechen at the
            // right edge, OK to its left.
            buttons.Controls.AddRange(new Control[] { cancel, ok });
            // Column 0 uses the default column style, which sizes it to its labels; column 1 takes
            // all the remaining width. The rows hold first name, last name, then the buttons under
            // the text boxes.
            var table = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 2, Padding = new Padding(10) };
            table.ColumnStyles.Add(new ColumnStyle());
            table.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            table.Controls.Add(new Label { Text = Resource.FirstName, AutoSize = true }, 0, 0);
            table.Controls.Add(firstName, 1, 0);
            table.Controls.Add(new Label { Text = Resource.LastName, AutoSize = true }, 0, 1);
            table.Controls.Add(lastName, 1, 1);
            table.Controls.Add(buttons, 1, 2);
            this.Controls.Add(table);
            this.Size = new Size(420, 130);
        }

        /// <summary>
        /// The requested info type is ignored: every request returns the one window info.
        /// </summary>
        public ISmartPartInfo GetSmartPartInfo(Type smartPartInfoType)
        {
            return this.windowSmartPartInfo;
        }
    }
}
