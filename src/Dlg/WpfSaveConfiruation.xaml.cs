using System.Windows;
using DRABELIO.Commands;

namespace DRABELIO.Dlg
{
    /// <summary>
    /// Interaction logic for WpfSaveConfiruation.xaml
    /// </summary>
    public partial class WpfSaveConfiruation
    {
        public static readonly DependencyProperty ConfigurationNameProperty =
            DependencyProperty.Register("ConfigurationName", typeof(string), typeof(WpfSaveConfiruation),
                                        new PropertyMetadata(string.Empty, ConfigurationNameChanged));

        /// <summary>
        /// The name the column mapping is saved under; the caller reads it after ShowDialog returns true.
        /// </summary>
        public string ConfigurationName
        {
            get { return (string)GetValue(ConfigurationNameProperty); }
            set { SetValue(ConfigurationNameProperty, value); }
        }

        public RelayCommand SaveCommand { get; set; }

        public WpfSaveConfiruation()
        {
            SaveCommand = new RelayCommand(SaveChanges, null);
            InitializeComponent();
        }

        private void SaveChanges(object obj)
        {
            DialogResult = true;
        }

        private static void ConfigurationNameChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // OK is enabled only while a name is given.
            var window = (WpfSaveConfiruation)d;
            window.SaveCommand.IsEnabled = !string.IsNullOrWhiteSpace(e.NewValue as string);
        }
    }
}
