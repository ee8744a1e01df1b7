/*
 * Two result types whose values are fixed at construction. The constructor does not derive IsValid
 * from Errors, so the two can disagree, and Errors may be null.
 */
using System.Collections.Generic;

namespace EvviNo.IntelligentHub.Modules.Infra.Contract.Models
{
    public class ValidationError
    {
        public ValidationError(string propertyName, string error)
        {
            this.PropertyName = propertyName;
            this.Error = error;
        }

        public string PropertyName { get; private set; }
        public string Error { get; private set; }
    }

    public class ValidationResult
    {
        public ValidationResult(bool isValid, IEnumerable<ValidationError> error)
        {
            this.IsValid = isValid;
            // The sequence is stored as given, so a lazy query runs again on each enumeration.
            this.Errors = error;
        }

        public bool IsValid { get; private set; }
        public IEnumerable<ValidationError> Errors { get; private set; }
    }
}
