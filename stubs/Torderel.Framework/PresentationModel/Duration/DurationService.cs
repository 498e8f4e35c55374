/*
 * Stand-in for the host framework's duration service: while a page sets a blocking behavior (e.g.
 * its load prompt), the application shows the wait cursor.
 */
using System.Collections.Generic;
using System.Windows.Forms;

namespace Torderel.Framework.PresentationModel.Duration
{
    public enum Behavior
    {
        CustomPrompt,
        WaitCursor,

        /// <summary>
        /// The application is not blocked while the page opens a window of its own (e.g. a dialog).
        /// </summary>
        CancelDurationOnBlur
    }

    public interface IDurationService
    {
        void SetBehavior(Behavior behavior);

        void ResetBehavior(Behavior behavior);
    }

    public class DurationService : IDurationService
    {
        private readonly HashSet<Behavior> behaviors = new HashSet<Behavior>();

        public void SetBehavior(Behavior behavior)
        {
            this.behaviors.Add(behavior);
            Application.UseWaitCursor = !this.behaviors.Contains(Behavior.CancelDurationOnBlur);
        }

        public void ResetBehavior(Behavior behavior)
        {
            this.behaviors.Remove(behavior);
            Application.UseWaitCursor = this.behaviors.Count > 0 && !this.behaviors.Contains(Behavior.CancelDurationOnBlur);
        }
    }
}
