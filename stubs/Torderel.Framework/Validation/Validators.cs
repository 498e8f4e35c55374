/*
 * Stand-in for the host framework's validation attributes: the checks a property of a controller
 * is marked with, and what the validation manager reports when one fails.
 */
using System;
using System.Collections.Generic;
using Torderel.Framework.ObjectBuilder;
using Torderel.Framework.WorkItemModel;

namespace Torderel.Framework.Validation
{
    public enum CompositionType
    {
        And,
        Or
    }

    public enum CompositionResultStyle
    {
        All,
        FirstFailure
    }

    public enum CustomValidationCreationType
    {
        Service,
        Customized
    }

    public interface IValidationResult
    {
        string ValidationItemName { get; }

        string MessageId { get; }
    }

    public interface IValidationResultCollection : IEnumerable<IValidationResult>
    {
    }

    public interface IValidationManager
    {
        /// <summary>
        /// Runs the checks on the object's properties and returns the failed ones.
        /// </summary>
        IValidationResultCollection Validate(object target);

        /// <summary>
        /// Runs the checks of one property, on the new value instead of its own when one is given.
        /// </summary>
        IValidationResultCollection ValidateMember(object target, string memberName);

        IValidationResultCollection ValidateMember(object target, string memberName, object newValue);
    }

    public class ValidationResult : IValidationResult
    {
        internal ValidationResult(object parentItem, string validationItemName, string messageId)
        {
            this.ParentItem = parentItem;
            this.ValidationItemName = validationItemName;
            this.MessageId = messageId;
        }

        /// <summary>
        /// The validated object.
        /// </summary>
        public object ParentItem { get; }

        /// <summary>
        /// The name of the validated property.
        /// </summary>
        public string ValidationItemName { get; }

        public string MessageId { get; }
    }

    public class CustomValidationEventArgs : EventArgs
    {
        internal CustomValidationEventArgs(object targetObjectValue, ValidationResult validationResult)
        {
            this.TargetObjectValue = targetObjectValue;
            this.ValidationResult = validationResult;
        }

        public object TargetObjectValue { get; }

        public ValidationResult ValidationResult { get; }

        public bool IsValid { get; set; } = true;
    }

    /// <summary>
    /// How the checks of a property are combined: each must pass; FirstFailure stops at the first
    /// failed one.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class ValidatorCompositionAttribute : Attribute
    {
        public ValidatorCompositionAttribute(CompositionType compositionType, CompositionResultStyle resultStyle)
        {
            this.CompositionType = compositionType;
            this.ResultStyle = resultStyle;
        }

        public CompositionType CompositionType { get; }

        public CompositionResultStyle ResultStyle { get; }

        public bool ValidationNullable { get; set; }
    }

    public abstract class ValidatorAttribute : Attribute
    {
        /// <summary>
        /// Whether a null value passes this check; the not-null check always fails on null.
        /// </summary>
        public bool ValidationNullable { get; set; }

        /// <summary>
        /// The message reported when the check fails.
        /// </summary>
        public string ValidationMessageId { get; set; }

        internal abstract bool IsValid(object value, ValidationResult result, WorkItem workItem);
    }

    [AttributeUsage(AttributeTargets.Property)]
    public sealed class NotNullValidatorAttribute : ValidatorAttribute
    {
        internal override bool IsValid(object value, ValidationResult result, WorkItem workItem)
        {
            return value != null;
        }
    }

    /// <summary>
    /// Checks the length of the value's text, e.g. the digits of a number.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = true)]
    public sealed class StringLengthValidatorAttribute : ValidatorAttribute
    {
        private readonly int lowerBound;
        private readonly int upperBound;

        public StringLengthValidatorAttribute(int upperBound)
            : this(0, upperBound)
        {
        }

        public StringLengthValidatorAttribute(int lowerBound, int upperBound)
        {
            this.lowerBound = lowerBound;
            this.upperBound = upperBound;
        }

        /// <summary>
        /// Whether the check fails when the length lies inside the bounds instead.
        /// </summary>
        public bool ValidationNegated { get; set; }

        internal override bool IsValid(object value, ValidationResult result, WorkItem workItem)
        {
            var length = value.ToString().Length;
            return (length >= this.lowerBound && length <= this.upperBound) != this.ValidationNegated;
        }
    }

    /// <summary>
    /// Calls the method void M(object sender, CustomValidationEventArgs e) of a validator object,
    /// built in the validated controller's work item so that its dependencies are injected.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = true)]
    public sealed class CustomValidatorAttribute : ValidatorAttribute
    {
        private readonly Type validatorType;
        private readonly string methodName;

        public CustomValidatorAttribute(Type validatorType, string methodName, CustomValidationCreationType creationType)
        {
            this.validatorType = validatorType;
            this.methodName = methodName;
        }

        internal override bool IsValid(object value, ValidationResult result, WorkItem workItem)
        {
            var validator = Activator.CreateInstance(this.validatorType);
            if (workItem != null)
            {
                Builder.BuildUp(validator, workItem);
            }
            var e = new CustomValidationEventArgs(value, result);
            this.validatorType.GetMethod(this.methodName).Invoke(validator, new[] { result.ParentItem, e });
            return e.IsValid;
        }
    }
}
