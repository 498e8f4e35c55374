/*
 * Stand-in for the host framework's extender providers: an error provider whose marks belong to a
 * tab, the marker of legacy and note fields, and the validation provider of bound controls with its
 * owner work item (the plug-ins here bind no control through it, so it reports nothing).
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Torderel.Framework.Validation;
using Torderel.Framework.WorkItemModel;

namespace Torderel.Framework.Windows.Controls.ExtenderProviders
{
    public class ExtendedErrorProvider : ErrorProvider
    {
        public ExtendedErrorProvider(IContainer container)
            : base(container)
        {
        }

        public enum ErrorType
        {
            Default,
            Icon
        }

        public ExtendedTabInfo ExtendedTabInfo { get; set; }

        public ErrorType ErrorTyp { get; set; }
    }

    public class MarkerProvider : Component, ISupportInitialize
    {
        public Color LegacyFieldColor { get; set; }

        public Color NoteFieldColor { get; set; }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }
    }

    public class BindingValidatedEventArgs : EventArgs
    {
        public BindingValidatedEventArgs(Control control, IValidationResultCollection validationResults)
        {
            this.Control = control;
            this.ValidationResults = validationResults;
        }

        public Control Control { get; }

        public IValidationResultCollection ValidationResults { get; }
    }

    public class ValidationProvider : Component, ISupportInitialize
    {
        public ValidationProvider(IContainer container)
        {
            container.Add(this);
        }

        public event EventHandler<BindingValidatedEventArgs> BindingValidated;

        public WorkItem OwnerWorkItem { get; set; }

        public bool ValidateEmptyValues { get; set; }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }
    }
}
