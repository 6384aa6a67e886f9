/*
 * WPF binding validation rule that passes a value only when it is a string that the
 * DataAnnotations EmailAddressAttribute accepts as an email address.
 */
using System.ComponentModel.DataAnnotations;
using System.Windows.Controls;
using ValidationResult = System.Windows.Controls.ValidationResult;

namespace FenleNex.Win.SharedDependencies.Utilities.Validation
{
    public class EmailValidationRule : ValidationRule
    {
        public override ValidationResult Validate(object value, System.Globalization.CultureInfo cultureInfo)
        {
            // A null or non-string value fails the type pattern and falls through to the error
            // result.
            if (value is string email && new EmailAddressAttribute().IsValid(email))
            {
                return ValidationResult.ValidResult;
            }
            return new ValidationResult(false, "Invalid email address");
        }
    }
}
