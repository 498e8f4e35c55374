/*
 * The identity management's options page: a field for each option the logged-on user may see (by
 * the controller's …Visible members), bound to the options controller; OK saves the options when
 * they are valid and otherwise marks each invalid field with its messages.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Torderel.Framework.PresentationModel.SmartParts;
using Torderel.Framework.Validation;
using Torderel.Framework.Windows.Forms;

namespace Torderel.Security.IdentityManagement.Presentation
{
    /// <summary>
    /// The fields are built once, in the constructor, so an option whose visibility member is false
    /// at that moment never gets a field, even if that member changes later.
    /// </summary>
    public class OptionsView : UserControl, ISmartPartInfoProvider
    {
        private readonly OptionsController controller;
        private readonly Panel fields = new Panel { Dock = DockStyle.Fill, AutoScroll = true };
        internal readonly ErrorProvider errors = new ErrorProvider();
        private readonly WindowSmartPartInfo info;

        public OptionsView(OptionsController controller, Func<IValidationResultCollection> save)
        {
            this.controller = controller;
            // String choices are bound on Text, and the default DropDown style lets the user type
            // a value that is not in the list.
            this.Add(nameof(controller.ParentContainer), Choice(controller.OuContainers), "Text", nameof(controller.ParentContainerVisible));
            this.Add(nameof(controller.LdapFilter), new TextBox(), "Text", nameof(controller.AdReadOnlyVisible));
            var universalGroupName = Choice(controller.UniversalGroupNames);
            // Enabled is read once here and is not bound, so it keeps the controller's value from
            // the time the view was built.
            universalGroupName.Enabled = controller.UniversalGroupNameEnabled;
            this.Add(nameof(controller.UniversalGroupName), universalGroupName, "Text", nameof(controller.UniversalGroupNameVisible));
            this.Add(nameof(controller.MultiDomainEnvironment), new CheckBox(), "Checked", nameof(controller.SwitchSingleMultiDomainVisible));
            this.Add(nameof(controller.AutomaticTorderelUserCreationAllowed), new CheckBox(), "Checked", nameof(controller.AutomaticTorderelUserCreationAllowedVisible));
            this.Add(nameof(controller.NukoSync), new CheckBox(), "Checked", nameof(controller.NukoSyncVisible));
            // DropDownList allows only the rows of the enumeration table, and the field is bound
            // on SelectedValue, so the option gets the enumeration value rather than the resource
            // text.
            var defaultNukoRightsLogic = new ComboBox
            {
                DataSource = controller.NukoRightLogicTable,
                ValueMember = "Value",
                DisplayMember = "Text",
                DropDownStyle = ComboBoxStyle.DropDownList
            };
            this.Add(nameof(controller.DefaultNukoRightsLogic), defaultNukoRightsLogic, "SelectedValue", nameof(controller.DefaultNukoRightsLogicVisible));
            this.Add(nameof(controller.AdReadOnly), new CheckBox(), "Checked", nameof(controller.AdReadOnlyVisible));
            this.Add(nameof(controller.NewWindowsProvider), new CheckBox(), "Checked", nameof(controller.NewWindowsProviderVisible));
            this.Add(nameof(controller.MoreThanOneEoDatapath), new CheckBox(), "Checked", nameof(controller.MoreThanOneEoDatapathVisible));
            this.Add(nameof(controller.AdjustmentWizardAutostart), new CheckBox(), "Checked", nameof(controller.AdjustmentWizardAutostartVisible));
            this.Add(nameof(controller.AreServiceFunctionsActivated), new CheckBox(), "Checked", nameof(controller.IsServiceFunctionsActivatedCheckboxVisible));
            // A null visibility always shows the field; both cascading options are shown disabled,
            // so they can be seen but not changed.
            this.Add(nameof(controller.CascadingBaseIdentityDelete), new CheckBox { Enabled = false }, "Checked", null);
            this.Add(nameof(controller.CascadingBaseIdentityUpdate), new CheckBox { Enabled = false }, "Checked", null);
            var ok = new Button { Name = "OK", Text = Resource.Ok };
            var cancel = new Button { Name = "Cancel", Text = Resource.Cancel, DialogResult = DialogResult.Cancel };
            ok.Click += (sender, e) =>
            {
                var results = save();
                foreach (var field in this.fields.Controls.Cast<Control>().ToList())
                {
                    // Each control in the panel, labels too, gets the messages whose
                    // ValidationItemName equals its Name, which Add set to the option's name; a
                    // field with no failed check gets an empty text, which clears a mark left by
                    // an earlier OK.
                    this.errors.SetError(field, string.Join(Environment.NewLine, results.Where(result => result.ValidationItemName == field.Name).Select(result => Resource.ResourceManager.GetString(result.MessageId))));
                }
                // The form stays open while any check fails, so the user can correct the marked
                // fields.
                if (!results.Any())
                {
                    this.FindForm().DialogResult = DialogResult.OK;
                }
            };
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, AutoSize = true };
            buttons.Controls.AddRange(new Control[] { cancel, ok });
            this.Controls.Add(this.fields);
            this.Controls.Add(buttons);
            this.Size = new Size(640, 480);
            this.info = new WindowSmartPartInfo { Title = Resource.OptionsTitle, AcceptButton = ok, CancelButton = cancel, MinimumSize = new Size(480, 320) };
        }

        public ISmartPartInfo GetSmartPartInfo(Type smartPartInfoType)
        {
            return smartPartInfoType.IsInstanceOfType(this.info) ? this.info : null;
        }

        private static ComboBox Choice(IEnumerable<string> names)
        {
            var choice = new ComboBox();
            // A null list gives an empty choice.
            choice.Items.AddRange((names ?? new string[0]).ToArray<object>());
            return choice;
        }

        /// <summary>
        /// Adds the option's field (named as the option) when the visibility member (if any) allows it.
        /// </summary>
        private void Add(string option, Control field, string fieldProperty, string visibility)
        {
            // The visibility member is read by reflection and must be a bool property of
            // OptionsController; a missing member or a non-bool value throws.
            if (visibility != null && !(bool)typeof(OptionsController).GetProperty(visibility).GetValue(this.controller))
            {
                return;
            }
            // Every shown option adds a label and a field, so half the panel's count is the row
            // index: the fourth shown option finds 6 controls and gets top 10 + 3 * 28 = 94.
            var top = 10 + (this.fields.Controls.Count / 2 * 28);
            field.Name = option;
            field.SetBounds(290, top, 300, 24);
            // An option without a setter is bound with Never, so the field shows the value but the
            // binding never tries to write it back.
            var readOnly = typeof(OptionsController).GetProperty(option).SetMethod == null;
            // OnPropertyChanged writes each change into the controller at once, so the values are
            // current when OK validates them.
            field.DataBindings.Add(fieldProperty, this.controller, option, false, readOnly ? DataSourceUpdateMode.Never : DataSourceUpdateMode.OnPropertyChanged);
            // The label text is the resource Option_ plus the option name, e.g. Option_NukoSync,
            // and it sits 4 pixels lower to line up with the field's text.
            this.fields.Controls.Add(new Label { Text = Resource.ResourceManager.GetString("Option_" + option), Location = new Point(10, top + 4), AutoSize = true });
            this.fields.Controls.Add(field);
        }
    }
}
