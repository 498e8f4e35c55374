/*
 * Stand-in for the host framework's window information of a smart part: what a window showing it
 * uses as title, description, default buttons and taskbar entry.
 */
using System.Windows.Forms;
using Torderel.Framework.PresentationModel.SmartParts;

namespace Torderel.Framework.Windows.Forms
{
    public class WindowSmartPartInfo : ISmartPartInfo
    {
        public string Title { get; set; }

        public string Description { get; set; }

        public IButtonControl AcceptButton { get; set; }

        public IButtonControl CancelButton { get; set; }

        public bool ShowInTaskbar { get; set; }
    }
}
