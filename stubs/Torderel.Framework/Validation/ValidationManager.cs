/*
 * Stand-in for the host framework's validation manager: runs the validation attributes of an
 * object's properties in their order and reports each failed check.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Torderel.Framework.PresentationModel;

namespace Torderel.Framework.Validation
{
    public class ValidationManager : IValidationManager
    {
        public IValidationResultCollection Validate(object target)
        {
            return this.Validate(target, target.GetType().GetProperties(), null);
        }

        public IValidationResultCollection ValidateMember(object target, string memberName)
        {
            return this.ValidateMember(target, memberName, null);
        }

        public IValidationResultCollection ValidateMember(object target, string memberName, object newValue)
        {
            return this.Validate(target, new[] { target.GetType().GetProperty(memberName) }, newValue);
        }

        private IValidationResultCollection Validate(object target, IEnumerable<PropertyInfo> properties, object newValue)
        {
            var results = new ValidationResultCollection();
            var workItem = (target as Controller)?.WorkItem;
            foreach (var property in properties)
            {
                var validators = property.GetCustomAttributes<ValidatorAttribute>().ToList();
                if (validators.Count == 0)
                {
                    continue;
                }
                var firstFailure = property.GetCustomAttribute<ValidatorCompositionAttribute>()?.ResultStyle == CompositionResultStyle.FirstFailure;
                var value = newValue ?? property.GetValue(target);
                foreach (var validator in validators)
                {
                    var result = new ValidationResult(target, property.Name, validator.ValidationMessageId);
                    var valid = value == null && !(validator is NotNullValidatorAttribute) ? validator.ValidationNullable : validator.IsValid(value, result, workItem);
                    if (!valid)
                    {
                        results.Add(result);
                        if (firstFailure)
                        {
                            break;
                        }
                    }
                }
            }
            return results;
        }

        private sealed class ValidationResultCollection : List<IValidationResult>, IValidationResultCollection
        {
        }
    }
}
