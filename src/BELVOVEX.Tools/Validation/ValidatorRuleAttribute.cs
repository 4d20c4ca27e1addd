/*
 * Base for all rules: each names a public property of the class it decorates and carries a message
 * that Validator<T> never reads.
 */
using System;

namespace BELVOVEX.Tools.Validation
{
    public abstract class ValidatorRuleAttribute : Attribute
    {
        protected ValidatorRuleAttribute(string propertyName, string message)
        {
            PropertyName = propertyName;
            Message = message;
        }

        public string PropertyName { get; set; }
        public string Message { get; set; }
    }
}
