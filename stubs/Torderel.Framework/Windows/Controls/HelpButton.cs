/*
 * Stand-in for the host framework's help button: an image button of a work item's view; the help
 * system it opens is not part of the host stand-in.
 */
using System.Windows.Forms;
using Torderel.Framework.PresentationModel.Help;
using Torderel.Framework.WorkItemModel;

namespace Torderel.Framework.Windows.Controls
{
    public class HelpButton : Button
    {
        public IHelpManager HelpManager { get; set; }

        public WorkItem WorkItem { get; set; }
    }
}

namespace Torderel.Framework.PresentationModel.Help
{
    /// <summary>
    /// The host's help system.
    /// </summary>
    public interface IHelpManager
    {
    }
}
