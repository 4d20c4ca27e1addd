/*
 * Marks the named property as required: Validator<T> rejects null and empty text.
 */
namespace BELVOVEX.Tools.Validation
{
    public sealed class RequiredValidatorRuleAttribute : ValidatorRuleAttribute
    {
        public RequiredValidatorRuleAttribute(string propertyName, string message)
            : base(propertyName, message)
        {
        }
    }
}
