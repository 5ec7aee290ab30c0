using System.Windows;

namespace DRABELIO.Validation
{
    /// <summary>
    /// A dependency object so ControlEnabled can be bound in XAML, for instance from a validation
    /// rule.
    /// </summary>
    class ValidationControl : DependencyObject
    {
        /// <summary>
        /// Defaults to true through the registered metadata.
        /// </summary>
        public bool ControlEnabled
        {
            get { return (bool)GetValue(ControlEnabledProperty); }
            set { SetValue(ControlEnabledProperty, value); }
        }

        // Using a DependencyProperty as the backing store for ControlEnabled.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty ControlEnabledProperty =
            DependencyProperty.Register("ControlEnabled", typeof(bool), typeof(ValidationControl), new PropertyMetadata(true));
    }
}
