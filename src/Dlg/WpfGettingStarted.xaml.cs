using System.Windows;

namespace DRABELIO.Dlg
{
    /// <summary>
    /// Interaction logic for WpfGettingStarted.xaml
    /// </summary>
    public partial class WpfGettingStarted : Window
    {
        /// <summary>
        /// Only loads the markup, which is an empty grid.
        /// </summary>
        public WpfGettingStarted()
        {
            InitializeComponent();
        }
    }
}
