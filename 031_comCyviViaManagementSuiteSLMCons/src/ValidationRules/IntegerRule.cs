/*
 * WPF validation rule that accepts text parsing to a non-negative int: "0" and "42" pass, while
 * "-3" and "4.5" fail with a message.
 */
using System;
using System.Windows.Controls;
using System.Globalization;

namespace com.CyviVia.ManagementSuite.SLM.Console.View.ValidationRules
{
	public class IntegerRule : ValidationRule
	{
		public override ValidationResult Validate(object value, CultureInfo cultureInfo)
		{
			string inString = value.ToString();
			int inInteger = -1;
			
			bool isInteger = int.TryParse(inString, out inInteger);
			if(! isInteger) {
				return new ValidationResult(false, "Value must be an integer");
			}
			
			if(inInteger < 0) 
			{
				return new ValidationResult(false, "Value must be positive");
			}
			
			return new ValidationResult(true, null);
		}
	}
}
