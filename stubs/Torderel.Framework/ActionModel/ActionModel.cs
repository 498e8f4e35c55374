/*
 * Stand-in for the host framework's action model: a page's handler offers commands through
 * [ActionTarget(action)] methods and answers their status through [ActionStatus(action)] methods.
 */
using System;
using System.Collections.Generic;
using Torderel.Arbeitsplatz.Core.Business;
using Torderel.Arbeitsplatz.Core.Context;

namespace Torderel.Framework.ActionModel
{
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public sealed class ActionTargetAttribute : Attribute
    {
        public ActionTargetAttribute(string action)
        {
            this.Action = action;
        }

        public string Action { get; }
    }

    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public sealed class ActionStatusAttribute : Attribute
    {
        public ActionStatusAttribute(string action)
        {
            this.Action = action;
        }

        public string Action { get; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActionContextAttribute : Attribute
    {
        public ActionContextAttribute(string name)
        {
            this.Name = name;
        }

        public string Name { get; }
    }

    public class CommandStatusQueryResult
    {
        public bool Visible { get; set; }

        public bool Executable { get; set; }
    }

    public interface IActionContextAwareHandler
    {
        void SetActionObjectContext(IList<IActiveObjectContext> activeObjectContexts);

        void SetActiveContext(IContext context);
    }

    public interface IActionManager
    {
        void QueryStatus();

        /// <summary>
        /// The active page's command, or null when it offers none of that name.
        /// </summary>
        IAction GetAction(string action);
    }

    public interface IAction
    {
        CommandStatusQueryResult Status { get; }

        void Execute();
    }
}
