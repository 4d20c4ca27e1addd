/*
 * Stores an inclusive numeric range; Validator<T> parses the named property's text as a double and
 * fails it when it is null, unparsable or outside the range.
 */
namespace BELVOVEX.Tools.Validation
{
    public sealed class NumberValidatorRuleAttribute : ValidatorRuleAttribute
    {
        public NumberValidatorRuleAttribute(string propertyName, double min, double max, string message)
            : base(propertyName, message)
        {
            Minimum = min;
            Maximum = max;
        }

        public double Minimum { get; set; }
        public double Maximum { get; set; }

    }
}
