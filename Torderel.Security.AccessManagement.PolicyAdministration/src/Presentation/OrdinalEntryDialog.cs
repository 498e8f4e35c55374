/*
 * The ordinal-entry dialog: the effect and the restriction values (separated by commas) of a right
 * on a data resource. It shows the entry its work item puts into State and, on OK, puts the entered
 * one there: an OrdinalDialogResult with the values it replaces and the new ones.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Torderel.Framework.PresentationModel.SmartParts;
using Torderel.Framework.Security.Authorization;
using Torderel.Framework.ServiceModel;
using Torderel.Framework.WorkItemModel;
using Torderel.Security.AccessManagement.DataContracts;

namespace Torderel.Security.AccessManagement.PolicyAdministration.Presentation
{
    [SmartPart("Torderel.Security.AccessManagement.PolicyAdministration.Presentation.OrdinalEntryDialog")]
    public class OrdinalEntryDialog : SmartPartBase
    {
        /// <summary>
        /// Must equal UserTabeWorkItem.OrdinalEntryKey: the work item puts the entry here before
        /// showing the dialog and reads it back after, taking a different object as the entered
        /// result.
        /// </summary>
        private const string OrdinalEntryKey = "Torderel.Security.AccessManagement.OrdinalEntry";
        private readonly ComboBox effect = new ComboBox { Name = "effect", DropDownStyle = ComboBoxStyle.DropDownList, Location = new Point(150, 12), Width = 230 };
        private readonly TextBox values = new TextBox { Name = "values", Location = new Point(150, 44), Width = 230 };

        public OrdinalEntryDialog()
        {
            this.Title = Common.Column_RestrictionValues;
            this.Size = new Size(392, 112);
            // Items go in the order Permit, Deny because SelectedIndex is cast straight to Effect
            // and back, so index 0 and 1 stand for the Effect values 0 and 1.
            this.effect.Items.AddRange(new object[] { Common.Effect_Permit, Common.Effect_Deny });
            var ok = new Button { Name = "OK", Text = "OK", DialogResult = DialogResult.OK, Location = new Point(224, 78) };
            // On OK, puts a new result into State with the chosen effect, the old values carried
            // over unchanged from the shown entry, and the new values parsed from the text.
            // Because it is a new object, ShowOrdinalDialog can tell OK from Cancel, which leaves
            // the shown entry in place.
            ok.Click += (sender, e) => this.WorkItem.State[OrdinalEntryKey] = new OrdinalDialogResult((Effect)this.effect.SelectedIndex,
                ((OrdinalDialogResult)this.WorkItem.State[OrdinalEntryKey]).OldResourceParameterValues, ResourceParameterValue.Parse(this.values.Text));
            this.Controls.AddRange(new Control[]
            {
                new Label { Text = Common.Column_Effect, Location = new Point(12, 15), AutoSize = true }, this.effect,
                new Label { Text = Common.Column_RestrictionValues, Location = new Point(12, 47), AutoSize = true }, this.values,
                ok, new Button { Name = "Abbrechen", Text = "Abbrechen", DialogResult = DialogResult.Cancel, Location = new Point(305, 78) }
            });
        }

        [ServiceDependency]
        public WorkItem WorkItem { get; set; }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            var entry = (OrdinalDialogResult)this.WorkItem.State[OrdinalEntryKey];
            // The reverse of the cast in the OK handler: the entry's Effect becomes the combo box
            // index.
            this.effect.SelectedIndex = (int)entry.Effect;
            // The old values are shown joined by ", ", so a new entry starts with an empty box and
            // OK parses the edited text back into values.
            this.values.Text = string.Join(", ", entry.OldResourceParameterValues);
        }
    }
}
