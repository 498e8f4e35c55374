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
            var results = new ValidationResultCollection();
            var workItem = (target as Controller)?.WorkItem;
            foreach (var property in target.GetType().GetProperties())
            {
                var validators = property.GetCustomAttributes<ValidatorAttribute>().ToList();
                if (validators.Count == 0)
                {
                    continue;
                }
                var firstFailure = property.GetCustomAttribute<ValidatorCompositionAttribute>()?.ResultStyle == CompositionResultStyle.FirstFailure;
                var value = property.GetValue(target);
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
