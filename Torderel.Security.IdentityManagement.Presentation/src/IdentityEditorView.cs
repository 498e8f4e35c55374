/*
 * The identity editor's dialog: a provider plug-in's view above the OK and Cancel buttons; closing
 * it with OK (its own button or one of the plug-in's) saves the account, and stays open when the
 * account cannot be saved.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Torderel.Framework.PresentationModel.SmartParts;
using Torderel.Framework.Windows.Forms;

namespace Torderel.Security.IdentityManagement.Presentation
{
    public class IdentityEditorView : UserControl, ISmartPartInfoProvider
    {
        private readonly WindowSmartPartInfo info;
        private readonly Func<bool> save;

        public IdentityEditorView(Control plugInView, string title, Func<bool> save)
        {
            this.save = save;
            var ok = new Button { Name = "OK", Text = Resource.Ok, DialogResult = DialogResult.OK };
            var cancel = new Button { Name = "Cancel", Text = Resource.Cancel, DialogResult = DialogResult.Cancel };
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, AutoSize = true };
            buttons.Controls.AddRange(new Control[] { cancel, ok });
            plugInView.Dock = DockStyle.Fill;
            this.Controls.Add(plugInView);
            this.Controls.Add(buttons);
            this.Size = new Size(plugInView.Width, plugInView.Height + 40);
            this.info = new WindowSmartPartInfo { Title = title, AcceptButton = ok, CancelButton = cancel, MinimumSize = new Size(600, 400) };
        }

        public ISmartPartInfo GetSmartPartInfo(Type smartPartInfoType)
        {
            return smartPartInfoType.IsInstanceOfType(this.info) ? this.info : null;
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            var form = this.FindForm();
            form.FormClosing += (sender, args) => args.Cancel = form.DialogResult == DialogResult.OK && !this.save();
        }
    }
}
