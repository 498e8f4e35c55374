/*
 * The dialog for adding or editing one consultant-number password: number, password and comment,
 * the time and user of the last change when editing, and OK, Apply and Cancel. It is bound to its
 * controller, which validates and saves.
 */
using System;
using System.Windows.Forms;
using Torderel.Framework.ObjectBuilder;
using Torderel.Framework.PresentationModel.SmartParts;
using Torderel.Framework.Windows.Forms;
using Torderel.Security.Dcpm.Interface;

namespace Torderel.Security.Dcpm.Presentation
{
	[SmartPart("Torderel.Security.Dcpm.Presentation.ConsultantNumberPasswordDialog")]
	public class ConsultantNumberPasswordDialog : SmartPartBase, ISmartPartInfoProvider
	{
		/// <summary>
		/// The text boxes limit both the number and the password to seven characters.
		/// </summary>
		private readonly TextBox consultantNumber = new TextBox { Name = "consultantNumber", MaxLength = 7 };
		private readonly TextBox password = new TextBox { Name = "password", MaxLength = 7 };
		private readonly TextBox comment = new TextBox { Name = "comment", MaxLength = 255 };
		private readonly Label modified = new Label { Name = "modified", AutoSize = true };
		/// <summary>
		/// Kept so that its visibility can be switched together with the change label.
		/// </summary>
		private readonly Label modifiedCaption;
		private readonly WindowSmartPartInfo windowSmartPartInfo = new WindowSmartPartInfo();
		private ConsultantNumberPasswordDialogController controller;

		public ConsultantNumberPasswordDialog()
		{
			this.Size = new System.Drawing.Size(420, 190);
			// Captions go in a fixed 120-pixel column and inputs fill the rest; AddRow fills the
			// cells in the order it is called.
			var layout = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 2, Padding = new Padding(8) };
			layout.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 120));
			layout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
			this.AddRow(layout, "Beraternummer", this.consultantNumber);
			this.AddRow(layout, "Passwort", this.password);
			this.AddRow(layout, "Bemerkung", this.comment);
			this.modifiedCaption = this.AddRow(layout, "Geändert", this.modified);
			// With right-to-left flow, the first button added ends up rightmost, so the buttons
			// read OK, Übernehmen, Abbrechen from left to right.
			var buttons = new FlowLayoutPanel { Dock = DockStyle.Fill, FlowDirection = FlowDirection.RightToLeft, AutoSize = true };
			buttons.Controls.Add(this.NewButton("Abbrechen", (sender, e) => this.Controller.PasswordDialogWorkItem.CloseDialog()));
			buttons.Controls.Add(this.NewButton("Übernehmen", (sender, e) => this.Controller.Save()));
			buttons.Controls.Add(this.NewButton("OK", (sender, e) => this.Controller.SaveAndClose()));
			// The lookup by name works because NewButton sets each button's Name to its text.
			this.windowSmartPartInfo.AcceptButton = (IButtonControl)buttons.Controls["OK"];
			this.windowSmartPartInfo.CancelButton = (IButtonControl)buttons.Controls["Abbrechen"];
			layout.Controls.Add(buttons);
			layout.SetColumnSpan(buttons, 2);
			this.Controls.Add(layout);
		}

		[Dependency(NotPresentBehavior = NotPresentBehavior.CreateNew)]
		public ConsultantNumberPasswordDialogController Controller
		{
			get
			{
				return this.controller;
			}
			set
			{
				this.controller = value;
				// NewPassword decides both the title and whether the number field starts empty.
				this.windowSmartPartInfo.Title = value.NewPassword ? "Neues Beraternummer-Passwort" : "Beraternummer-Passwort bearbeiten";
				this.consultantNumber.Text = value.NewPassword ? string.Empty : value.ConsultantNumber.ToString();
				// The handler is subscribed after Text is set, so the initial value is not written
				// back; text that does not parse, such as "12a", sets the number to 0.
				this.consultantNumber.TextChanged += (sender, e) =>
				{
					int number;
					value.ConsultantNumber = int.TryParse(this.consultantNumber.Text, out number) ? number : 0;
				};
				// Password and comment update the controller on every keystroke through two-way
				// binding, while the integer number is converted by hand.
				this.password.DataBindings.Add("Text", value, "Password", false, DataSourceUpdateMode.OnPropertyChanged);
				this.comment.DataBindings.Add("Text", value, "Comment", false, DataSourceUpdateMode.OnPropertyChanged);
				this.modified.Text = string.Format("{0:dd.MM.yyyy HH:mm:ss} {1}", value.ModifiedDateTime, value.ModifiedUsername);
				// The caption and its value are shown or hidden together.
				this.modified.Visible = this.modifiedCaption.Visible = value.ModifiedGroupBoxVisible;
				this.FindButton("Übernehmen").Visible = value.ApplyButtonVisible;
			}
		}

		public override string Title
		{
			get { return this.windowSmartPartInfo.Title; }
			set { this.windowSmartPartInfo.Title = value; }
		}

		public ISmartPartInfo GetSmartPartInfo(Type smartPartInfoType)
		{
			// Returns the window info only when the requested type accepts it, and null otherwise.
			return smartPartInfoType.IsInstanceOfType(this.windowSmartPartInfo) ? this.windowSmartPartInfo : null;
		}

		private Label AddRow(TableLayoutPanel layout, string caption, Control control)
		{
			var label = new Label { Text = caption, AutoSize = true, Anchor = AnchorStyles.Left };
			control.Dock = DockStyle.Fill;
			layout.Controls.Add(label);
			layout.Controls.Add(control);
			return label;
		}

		private Button NewButton(string text, EventHandler click)
		{
			var button = new Button { Text = text, Name = text, AutoSize = true };
			button.Click += click;
			return button;
		}

		private Control FindButton(string name)
		{
			// The search includes nested controls; the [0] index throws if no control has that
			// name.
			return this.Controls.Find(name, true)[0];
		}
	}
}
