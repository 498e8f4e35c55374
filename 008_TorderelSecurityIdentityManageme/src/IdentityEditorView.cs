/*
 * The identity editor's dialog: a provider plug-in's view above the OK and Cancel buttons; OK
 * reports that the account is to be saved.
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

        public IdentityEditorView(Control plugInView, string title)
        {
            var ok = new Button { Name = "OK", Text = Resource.Ok, DialogResult = DialogResult.OK };
            var cancel = new Button { Name = "Cancel", Text = Resource.Cancel, DialogResult = DialogResult.Cancel };
            ok.Click += (sender, e) => this.Saved?.Invoke(this, EventArgs.Empty);
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, AutoSize = true };
            buttons.Controls.AddRange(new Control[] { cancel, ok });
            plugInView.Dock = DockStyle.Fill;
            this.Controls.Add(plugInView);
            this.Controls.Add(buttons);
            this.Size = new Size(plugInView.Width, plugInView.Height + 40);
            this.info = new WindowSmartPartInfo { Title = title, AcceptButton = ok, CancelButton = cancel, MinimumSize = new Size(600, 400) };
        }

        public event EventHandler Saved;

        public ISmartPartInfo GetSmartPartInfo(Type smartPartInfoType)
        {
            return smartPartInfoType.IsInstanceOfType(this.info) ? this.info : null;
        }
    }
}
