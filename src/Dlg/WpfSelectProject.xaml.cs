/*
 * A dialog that offers only projects that are neither new nor dirty. The chosen project is exposed
 * through a dependency property. The save command is enabled once the selection changes, and it
 * closes the dialog with a true result.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using DRABELIO.Commands;
using DRABELIO.Composite;

namespace DRABELIO.Dlg
{
    /// <summary>
    /// Interaction logic for WpfSelectProject.xaml
    /// </summary>
    public partial class WpfSelectProject
    {
        public List<DrabelioProject> ProjectItems { get; set; }
        public DrabelioProject SelectedProject
        {
            get { return (DrabelioProject) GetValue(SelectedProjectProperty); }
            set { SetValue(SelectedProjectProperty, value); }
        }

        public RelayCommand SaveCommand { get; set; }

        public WpfSelectProject(IEnumerable<DrabelioProject> items)
        {
            // Unsaved projects are left out; if every project is new or dirty, the list is empty.
            var savedProjects = items.Where(m=>m.IsNew == false && m.IsDirty == false);          
            ProjectItems = new List<DrabelioProject>(savedProjects);
            Owner = DrabelioEnvironment.Instance.MainWindow;
            SaveCommand = new RelayCommand(SaveChanges, null);
            InitializeComponent();
        }
        
        private void SaveChanges(object obj)
        {
            DialogResult = true;
        }

       /// <summary>
       /// The default is null, so SelectedProject stays null until the user picks an entry.
       /// </summary>
       public static readonly DependencyProperty SelectedProjectProperty =
           DependencyProperty.Register("SelectedProject", typeof (DrabelioProject),
                                       typeof (WpfSelectProject), new PropertyMetadata(null, null));

        private void _cmbProjec_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // Nothing here disables the command again, so it stays enabled after the first
            // selection change.
            SaveCommand.IsEnabled = true;
        }

    }
}
