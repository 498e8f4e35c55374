/*
 * Stand-in for the host framework's command bars: a host per key and work item whose context menu
 * offers the commands of the active action context.
 */
using System;
using System.Collections.Generic;
using Torderel.Framework.EventModel;
using Torderel.Framework.WorkItemModel;

namespace Torderel.Framework.PresentationModel.CommandBars
{
    public enum CommandBarHostOption
    {
        Host,
        Complex
    }

    public interface ICommandBarControlTemplate
    {
        IEnumerable<ControlTemplate> ControlTemplates { get; }
    }

    /// <summary>
    /// An entry of a command bar: the command it runs and its text.
    /// </summary>
    public class ControlTemplate
    {
        public string Name { get; set; }

        public string Text { get; set; }
    }

    public interface ICommandBarHost
    {
        event EventHandler<DataEventArgs<ICommandBarControlTemplate>> BeforeContextMenuShowing;
    }

    public interface ICommandBarManager
    {
        ICommandBarHost GetHost(string key, WorkItem workItem);

        ICommandBarHost AddNewHost(string key, WorkItem workItem, string templateKey);
    }
}
