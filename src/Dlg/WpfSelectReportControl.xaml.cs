using System.Windows;
using DRABELIO.Dlg;
using DRABELIO.Projects.Entities;

namespace DRABELIO.Dlg
{
    /// <summary>
    /// Dialog that lets the user either activate an existing report of a project or create a new one.
    /// </summary>
    public partial class WpfSelectReportControl
    {   
        /// <summary>
        /// Defaults to true, so the "open existing" radio button starts checked; the combo box is
        /// enabled only while this is true.
        /// </summary>
        public static readonly DependencyProperty ActivateReportProperty =
            DependencyProperty.Register("ActivateReport",
            typeof(bool), typeof(WpfSelectReportControl), new PropertyMetadata(true));

        public bool ActivateReport
        {
            get
            {
                return (bool)GetValue(ActivateReportProperty);
            }
            set
            {
                SetValue(ActivateReportProperty, value);
            }
        }

        #region DrabelioProject

        /// <summary>
        /// Value to be set as the DrabelioProject for the report.
        /// </summary>
        public Composite.DrabelioProject DrabelioProject
        {
            get;

            set;
        }

        /// <summary>
        /// The selected report item.
        /// </summary>
        public Composite.DrabelioComposite SelectedDrabelioReport
        {
            get;

            set;
        }
        #endregion DrabelioProject

        /// <summary>
        /// The constructor for the dialog.
        /// </summary>
        public WpfSelectReportControl(Composite.DrabelioProject drabelioProject)
        {
            // Set before InitializeComponent so the bindings to DrabelioProject and SelectedDrabelioReport
            // find their values when the XAML loads; these are plain properties and raise no
            // change notice later.
            DrabelioProject = drabelioProject;
            if (drabelioProject.Children.Count > 0)
            {
                // The first child is preselected so OK in "open" mode has a report to mark.
                SelectedDrabelioReport = drabelioProject.Children[0];
            }

            InitializeComponent();
        }

        private void BtnOkClick(object sender, RoutedEventArgs e)
        {
            // DialogResult is set before acting on the choice.
            DialogResult = true;
            if (ActivateReport)
                SelectedDrabelioReport.IsSelected = true;
            else
                DrabelioEnvironment.Instance.MainWindow.CreateNewReport(DrabelioProject.ProjectEntity);
            Close();
        }
    }
}
