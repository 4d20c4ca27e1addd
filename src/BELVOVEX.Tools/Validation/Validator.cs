/*
 * Checks an object against rule attributes placed on its class rather than on its properties. Each
 * ValidatorRuleAttribute found on T, inherited ones included, names a public property. That
 * property's value is read by reflection and passed to the check for the rule's type, which judges
 * the value's ToString text. The first failing rule makes the whole result false.
 */
using System;
using System.Reflection;
using System.Text.RegularExpressions;

namespace BELVOVEX.Tools.Validation
{
    public class Validator<T>
    {
        private readonly Type type;

        public Validator()
        {
            type = typeof(T);
        }

        public bool IsValid(T item)
        {
            foreach (ValidatorRuleAttribute rule in type.GetCustomAttributes(typeof(ValidatorRuleAttribute), true))
            {
                if (!IsValid(rule, item)) { return false; }
            }

            return true;
        }

        private bool IsValid(ValidatorRuleAttribute rule, T item)
        {
            var p = type.GetProperty(rule.PropertyName);

            // A rule naming a property that T lacks throws instead of counting as a failure.
            if (p == null) { throw new CustomAttributeFormatException("Property name not found."); }

            var value = p.GetValue(item, null);

            switch (rule)
            {
                case RequiredValidatorRuleAttribute _:
                    return IsRequiredValidatorValid(value);
                case StringLengthValidatorRuleAttribute _:
                    return IsStringLengthValidatorValid(value, (rule as StringLengthValidatorRuleAttribute).MinLength, (rule as StringLengthValidatorRuleAttribute).MaxLength);
                case NumberValidatorRuleAttribute _:
                    return IsNumberValidatorValid(value, (rule as NumberValidatorRuleAttribute).Minimum, (rule as NumberValidatorRuleAttribute).Maximum);
                default:
                    // Rule types other than the four known ones count as passed.
                    return !(rule is RegularExpressionRuleAttribute) ||
                        IsRegularExpressionValidatorValid(value, (rule as RegularExpressionRuleAttribute).RegularExpression);
            }
        }

        private static bool IsRequiredValidatorValid(object value)
        {
            // Only null and empty text fail: 0, false and a single space all pass.
            return value != null && !string.IsNullOrEmpty(value.ToString());
        }

        private static bool IsStringLengthValidatorValid(object value, int min, int max)
        {
            // Both bounds are inclusive and apply to the text length, so the number 12345 has
            // length 5.
            return value == null ? min == 0 :
                (value.ToString().Length >= min && !(value.ToString().Length > max));
        }

        private static bool IsNumberValidatorValid(object value, double min, double max)
        {
            if (value == null) { return false; }

            // Parsing uses the current culture; with min 0 and max 10, a value of 10 passes and
            // abc fails.
            if (double.TryParse(value.ToString(), out var d) && d >= min && d <= max)
            {
                return true;
            }

            return false;
        }

        private static bool IsRegularExpressionValidatorValid(object value, string expression)
        {
            if (value == null) { return false; }
            var expr = new Regex(expression);

            // IsMatch searches anywhere in the text, so an unanchored \d+ accepts ab1.
            return expr.IsMatch(value.ToString());
        }
    }
}
