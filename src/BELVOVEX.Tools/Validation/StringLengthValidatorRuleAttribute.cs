/*
 * Stores inclusive length bounds that Validator<T> checks against the named property's text; a
 * null value passes only when the minimum is zero.
 */
namespace BELVOVEX.Tools.Validation
{
    public sealed class StringLengthValidatorRuleAttribute : ValidatorRuleAttribute
    {
        public StringLengthValidatorRuleAttribute(string propertyName, int min, int max, string message)
            : base(propertyName, message)
        {
            MinLength = min;
            MaxLength = max;
        }

        public int MinLength { get; set; }
        public int MaxLength { get; set; }
    }
}
