/*
 * Stores a regular expression; Validator<T> passes the named property only when its non-null text
 * contains a match.
 */
namespace BELVOVEX.Tools.Validation
{
    public sealed class RegularExpressionRuleAttribute : ValidatorRuleAttribute
    {
        public RegularExpressionRuleAttribute(string propertyName, string regularExpression, string message)
            : base(propertyName, message)
        {
            RegularExpression = regularExpression;
        }

        public string RegularExpression { get; set; }
    }
}
