using System.Windows;
using DRABELIO.Composite;

namespace DRABELIO.Dlg
{
    /// <summary>
    /// Dialog that lets the user either open an existing surface analysis of a report or have a new
    /// one created. The caller creates the new one when the dialog answers false.
    /// </summary>
    public partial class WpfSelectSurfaceAnalysisControl
    {
        /// <summary>
        /// Defaults to true, so the "open existing" radio button starts checked; the combo box is
        /// enabled only while this is true.
        /// </summary>
        public static readonly DependencyProperty ActivateSurfaceAnalysisProperty =
            DependencyProperty.Register("ActivateSurfaceAnalysis",
            typeof(bool), typeof(WpfSelectSurfaceAnalysisControl), new PropertyMetadata(true));

        public bool ActivateSurfaceAnalysis
        {
            get
            {
                return (bool)GetValue(ActivateSurfaceAnalysisProperty);
            }
            set
            {
                SetValue(ActivateSurfaceAnalysisProperty, value);
            }
        }

        #region DrabelioReport

        /// <summary>
        /// The report whose surface analyses are offered.
        /// </summary>
        public DrabelioReport DrabelioReport
        {
            get;

            set;
        }

        /// <summary>
        /// The selected surface analysis item.
        /// </summary>
        public DrabelioSurfaceAnalysis SelectedSurfaceAnalysis
        {
            get;

            set;
        }
        #endregion DrabelioReport

        /// <summary>
        /// The constructor for the dialog.
        /// </summary>
        public WpfSelectSurfaceAnalysisControl(DrabelioReport drabelioReport)
        {
            // Set before InitializeComponent so the bindings find their values when the XAML loads.
            DrabelioReport = drabelioReport;
            if (drabelioReport.SurfaceAnalyses.Count > 0)
            {
                // The first analysis is preselected so OK in "open" mode has an item to mark.
                SelectedSurfaceAnalysis = drabelioReport.SurfaceAnalyses[0];
            }

            InitializeComponent();
        }

        private void BtnOkClick(object sender, RoutedEventArgs e)
        {
            // Opening selects the analysis in the tree and answers true; creating answers false,
            // and the caller adds the new analysis.
            if (ActivateSurfaceAnalysis)
            {
                SelectedSurfaceAnalysis.IsSelected = true;
                DialogResult = true;
            }
            else
            {
                DialogResult = false;
            }
            Close();
        }
    }
}
