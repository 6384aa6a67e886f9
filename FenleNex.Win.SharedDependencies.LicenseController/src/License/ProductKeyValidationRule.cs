using System.Globalization;
using System.Text.RegularExpressions;
using System.Windows.Controls;

namespace FenleNex.Win.SharedDependencies.LicenseController.License
{
    /// <summary>
    /// Checks the form of a product key before it is sent: groups of letters and digits joined by
    /// single dashes. Whether the key is valid only the licence server can tell.
    /// </summary>
    public class ProductKeyValidationRule : ValidationRule
    {
        private static readonly Regex _productKeyForm = new Regex("^[A-Za-z0-9]+(-[A-Za-z0-9]+)*$");

        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            return _productKeyForm.IsMatch(value as string ?? string.Empty)
                ? ValidationResult.ValidResult
                : new ValidationResult(false, "Invalid product key");
        }
    }
}
