/*
 * A one-way converter that turns a control's validation errors into one newline-separated string.
 * Because it is a MarkupExtension, it can be written inline in a binding and yields a new instance
 * each time.
 */
using System;
using System.Linq;
using System.Globalization;
using System.Collections.ObjectModel;
using System.Windows.Data;
using System.Windows.Controls;
using System.Windows.Markup;

namespace DRABELIO.ValueConverters
{
    [ValueConversion(typeof(ReadOnlyObservableCollection<ValidationError>), typeof(String))]
    class ValidationErrorsToStringConverter : MarkupExtension, IValueConverter
    {
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return new ValidationErrorsToStringConverter();
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var input = value as ReadOnlyObservableCollection<ValidationError>;

            if (input == null)
                return String.Empty;

            // ErrorContent that is not a string becomes null, and string.Join writes it as an
            // empty line.
            return string.Join("\n", input.Select(e => e.ErrorContent as string).ToArray());
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
