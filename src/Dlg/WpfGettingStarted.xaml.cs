using System.Windows;

namespace DRABELIO.Dlg
{
    /// <summary>
    /// Interaction logic for WpfGettingStarted.xaml
    /// </summary>
    public partial class WpfGettingStarted : Window
    {
        /// <summary>
        /// Only loads the markup: the first steps of a new user, and a Close button.
        /// </summary>
        public WpfGettingStarted()
        {
            InitializeComponent();
        }
    }
}
