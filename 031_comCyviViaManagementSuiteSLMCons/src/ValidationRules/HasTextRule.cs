/*
 * WPF binding validation rule that accepts any non-empty string, including whitespace, and rejects
 * null or empty input with a fixed message.
 */
using System;
using System.Globalization;
using System.Windows.Controls;

namespace com.CyviVia.ManagementSuite.SLM.Console.View.ValidationRules
{
    public class HasTextRule : ValidationRule
    {
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            if (!String.IsNullOrEmpty((string)value))
                return ValidationResult.ValidResult;

            return new ValidationResult(false, "Please enter a value.");
        }
    }
}
