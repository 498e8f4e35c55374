/*
 * Stand-in for the host framework's window information of a smart part: what a window showing it
 * uses as title, description, default buttons, taskbar entry, size and position; and the window
 * size the settings keep.
 */
using System.Drawing;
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

        public bool ShowIcon { get; set; }

        public bool MaximizeBox { get; set; }

        public bool MinimizeBox { get; set; }

        public bool Modal { get; set; }

        /// <summary>
        /// The size of the window's content; empty for the smart part's own size.
        /// </summary>
        public Size Size { get; set; }

        /// <summary>
        /// The window's smallest size; a window with one can be resized.
        /// </summary>
        public Size MinimumSize { get; set; }

        public FormStartPosition StartPosition { get; set; }
    }

    /// <summary>
    /// A window's size, kept by the settings manager.
    /// </summary>
    public class WindowSettings
    {
        public Size Size { get; set; }
    }
}
