/*
 * WPF validation rule that accepts strings double.TryParse can read with the current culture,
 * ignoring the culture argument, and when AllowEmptyString is set also accepts empty input.
 */
using System;
using System.Globalization;
using System.Windows.Controls;

namespace DRABELIO.Validation
{
    internal class NumberValidatiaon : ValidationRule
    {
        // Methods
        public override ValidationResult Validate(object value, CultureInfo ultureInfo)
        {
            // A non-string value becomes null through the as cast, so with AllowEmptyString true
            // an int 5 passes here; with it false, 5 reaches the final String Value error.
            if (string.IsNullOrEmpty(value as string) && _allowEmptyString)
            {
                return new ValidationResult(true, null);
            }

            if (value is string)
            {
                double number;

                // Default number styles apply, so "1e3" and "-2.5" pass while "abc" fails.
                if (double.TryParse((string)value, out number))
                {
                    // value convert to double successfullY
                    return new ValidationResult(true, null);
                }
                else
                {
                    // value convert to double not successfully
                    return new ValidationResult(false, "This is not valid numerical Value");
                }
            }

            return new ValidationResult(false, "This is not valid String Value");
        }

        // Properties
        public bool AllowEmptyString
        {
            get
            {
                return this._allowEmptyString;
            }
            set
            {
                this._allowEmptyString = value;
            }
        }

        // Fields        
        private bool _allowEmptyString;
    }
}
