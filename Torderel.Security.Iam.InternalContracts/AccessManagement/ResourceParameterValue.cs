/*
 * A restriction value of a right on a data resource, as the ordinal-entry dialog returns it.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;

namespace Torderel.Security.AccessManagement.DataContracts
{
    public class ResourceParameterValue
    {
        public string Value { get; set; }

        /// <summary>
        /// The values of a text such as "1000, 1001" (separated by commas or semicolons).
        /// </summary>
        public static Collection<ResourceParameterValue> Parse(string text)
        {
            return new Collection<ResourceParameterValue>((text ?? string.Empty).Split(new[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(value => value.Trim()).Where(value => value.Length > 0).Select(value => new ResourceParameterValue { Value = value }).ToList());
        }

        public override string ToString()
        {
            return this.Value;
        }
    }
}
