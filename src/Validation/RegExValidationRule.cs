/*
 * WPF binding validation rule that requires a non-empty string matching a case-insensitive regular
 * expression, and accepts any value while a given parent control is disabled or hidden. Pattern
 * must be set before Validate sees a non-empty string, since the Regex is built only in its
 * setter.
 */
using System;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;


namespace DRABELIO.Validation
{
    class RegexValidationRule : ValidationRule
    {
        private string _strPattern;
        private Regex _regex;

        public string Pattern
        {
            get { return _strPattern; }
            // Each set rebuilds the regex, and an invalid pattern throws here.
            set { _strPattern = value; _regex = new Regex(_strPattern, RegexOptions.IgnoreCase); }
        }

        public string ControlName { get; set; }
        
        public UIElement ParentControl { get; set; }

        public RegexValidationRule(){ }

        public override ValidationResult Validate(object value, System.Globalization.CultureInfo ultureInfo)
        {
            if (ParentControl != null)
            {
                // A disabled or hidden parent means the value is accepted whatever it is.
                if (!ParentControl.IsEnabled || !ParentControl.IsVisible)
                {
                    return new ValidationResult(true, null);
                }
            }
           
            if (value is string)
            {
                var str = value as string;
                if (ParentControl == null ||
                   ParentControl.IsEnabled)
                {
                    if (!string.IsNullOrEmpty(str))
                    {
                        if (!(_regex.Match(value.ToString()).Success))
                            return new ValidationResult(false, "The value is not a valid " + ControlName);
                    }
                    else
                    {
                        // An empty string fails, so the rule also makes the value required.
                        return new ValidationResult(false, "The value is not a valid " + ControlName);
                    }
                    return new ValidationResult(true, null);
                }
                return new ValidationResult(true, null);
            }
            else
            {
                // Non-string values, null included, are rejected.
                return new ValidationResult(false, "This is not valid String Value");
            }
        }
    }
}
