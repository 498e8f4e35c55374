/*
 * Stand-in for the host framework's extended layout controls (a panel and a table layout panel) and
 * the tab information that error marks are tied to.
 */
using System.ComponentModel;
using System.Windows.Forms;

namespace Torderel.Framework.Windows.Controls
{
    public class ExtendedPanel : Panel, ISupportInitialize
    {
        public ExtendedPanel(IContainer container)
        {
            container.Add(this);
        }

        /// <summary>
        /// Whether nested controls are resized with the panel.
        /// </summary>
        public bool FixNestedResizing { get; set; }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }
    }

    public class ExtendedTableLayoutPanel : TableLayoutPanel
    {
    }

    /// <summary>
    /// The tab page a control's error marks belong to.
    /// </summary>
    public class ExtendedTabInfo
    {
        public TabPage TabPage { get; set; }
    }
}
