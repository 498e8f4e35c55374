/*
 * Stand-in for the host's action manager: it knows the active page's commands, asks their status
 * and runs them; the shell shows them as buttons.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using Torderel.Arbeitsplatz.Core.Context;
using Torderel.Framework.Messages;

namespace Torderel.Framework.ActionModel
{
    public class ActionManager : IActionManager
    {
        private ActionContextInfo active;

        /// <summary>
        /// Raised when the commands or their status may have changed.
        /// </summary>
        public event EventHandler StatusChanged;

        public ActionContextInfo Active
        {
            get
            {
                return this.active;
            }
            set
            {
                this.active = value;
                this.QueryStatus();
            }
        }

        public IEnumerable<string> Actions => this.Methods<ActionTargetAttribute>().Select(pair => pair.Key.Action).Distinct();

        /// <summary>
        /// The caption of a command: the text of the resource named action + "_Text", or the action.
        /// </summary>
        public string GetText(string action)
        {
            var text = MessageManager.GetText(action + "_Text");
            return text == action + "_Text" ? action : text;
        }

        public void QueryStatus()
        {
            this.StatusChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Asks the handler's [ActionStatus] methods; a command without one is visible and executable.
        /// </summary>
        public CommandStatusQueryResult GetStatus(string action)
        {
            var status = new CommandStatusQueryResult { Visible = true, Executable = true };
            foreach (var pair in this.Methods<ActionStatusAttribute>().Where(pair => pair.Key.Action == action))
            {
                this.Call(pair.Value, status);
            }
            return status;
        }

        public IAction GetAction(string action)
        {
            return this.Actions.Contains(action) ? new Action(this, action) : null;
        }

        public void Execute(string action)
        {
            if (this.GetStatus(action).Executable)
            {
                foreach (var pair in this.Methods<ActionTargetAttribute>().Where(pair => pair.Key.Action == action))
                {
                    this.Call(pair.Value);
                }
            }
            this.QueryStatus();
        }

        private sealed class Action : IAction
        {
            private readonly ActionManager manager;
            private readonly string name;

            public Action(ActionManager manager, string name)
            {
                this.manager = manager;
                this.name = name;
            }

            public CommandStatusQueryResult Status => this.manager.GetStatus(this.name);

            public void Execute()
            {
                this.manager.Execute(this.name);
            }
        }

        /// <summary>
        /// The handler's methods with their own attributes: asked with inheritance, Mono answers the
        /// attributes of a method declared in a base class twice, and the command would run twice.
        /// </summary>
        private IEnumerable<KeyValuePair<TAttribute, MethodInfo>> Methods<TAttribute>()
            where TAttribute : Attribute
        {
            var handler = this.active?.Handler;
            return handler == null
                ? Enumerable.Empty<KeyValuePair<TAttribute, MethodInfo>>()
                : handler.GetType().GetMethods().SelectMany(method => method.GetCustomAttributes<TAttribute>(false)
                    .Select(attribute => new KeyValuePair<TAttribute, MethodInfo>(attribute, method)));
        }

        private void Call(MethodInfo method, params object[] arguments)
        {
            try
            {
                method.Invoke(this.active.Handler, arguments);
            }
            catch (TargetInvocationException exception)
            {
                ExceptionDispatchInfo.Capture(exception.InnerException).Throw();
            }
        }
    }
}
