/*
 * Code-behind for a WPF dialog that edits one downhole analysis entity owned by a
 * DrabelioDownHoleSurfaceAnalysis node. The constructor takes the node's entity, creates and binds
 * routed commands, and loads column definitions, samples, sample preps and assays for the entity's
 * template id through UpdateDialogData. It then builds the XAML and wires two validators from the
 * resource dictionary. Editor buttons and import commands open modal dialogs and then call
 * UpdateDialogData, so the bound collections are refilled from the database. Validation events
 * keep the entity's IsInvalidElements list of failing controls, and that list feeds IsValid and
 * the Save command's enabled state.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Markup;
using log4net;
using DRABELIO.Composite;
using DRABELIO.database;
using DRABELIO.database.DRABELIODataSetTableAdapters;
using DRABELIO.Projects.Editors;
using DRABELIO.Projects.Entities;
using DRABELIO.Validation;
using DRABELIO.enums;

namespace DRABELIO.Projects
{
    /// <summary>
    /// Interaction logic for WpfdownholeAnalysis.xaml
    /// </summary>
    public partial class WpfdownholeAnalysis
    {
        /// <summary>
        /// Shared by all instances; every exception caught in this class is written here at Error
        /// level and then swallowed, so the dialog stays open.
        /// </summary>
        private static readonly ILog Log = LogManager.GetLogger(typeof(WpfdownholeAnalysis));
        /// <summary>
        /// Source of the project, report and template ids that every editor dialog, import and the
        /// Back command pass on or search by.
        /// </summary>
        private readonly DrabelioDownHoleSurfaceAnalysis _drabelioDownHoleSurfaceAnalysis;
        /// <summary>
        /// Default is Hidden, but the constructor sets Collapsed. This property and
        /// FileNameVisibility are always switched as a pair: when one is Visible the other is
        /// Collapsed.
        /// </summary>
        public static readonly DependencyProperty FileNameEditorVisibilityProperty =
                DependencyProperty.Register("FileNameEditorVisibility", typeof(Visibility), typeof(WpfdownholeAnalysis),
                                            new PropertyMetadata(Visibility.Hidden));



        public static readonly DependencyProperty FileNameVisibilityProperty =
                DependencyProperty.Register("FileNameVisibility", typeof(Visibility), typeof(WpfdownholeAnalysis),
                                            new PropertyMetadata(Visibility.Hidden));

        public string DialogTitle { get; private set; }
        public int SelectedReportTypeIndex { get; set; }

        /// <summary>
        /// Only the constructor writes this property (false). The Save and Cancel commands check
        /// the entity's own IsDirty, not this one.
        /// </summary>
        public bool IsDirty { get; set; }
        public RoutedCommand SaveReport { get; set; }
        public RoutedCommand CancelTemplateCommand { get; set; }
        public RoutedCommand ImportDataCommand { get; set; }
        public RoutedCommand BackCommand { get; set; }
        public RoutedCommand ImportDataQaCommand { get; set; }
        /// <summary>
        /// Column definitions for the main import (template type DownholeAnalysis). QaDataColumns
        /// holds those for the QA import (DSurfaceAnalysisQa). UpdateDialogData clears and refills
        /// both for the entity's template id.
        /// </summary>
        public DRABELIODataSet.DataColumnsDataTable DataColumns { get; set; }
        public DRABELIODataSet.DataColumnsDataTable QaDataColumns { get; set; }
        public Visibility FileNameEditorVisibility
        {
            get { return (Visibility)GetValue(FileNameEditorVisibilityProperty); }
            set { SetValue(FileNameEditorVisibilityProperty, value); }
        }

        public Visibility FileNameVisibility
        {
            get { return (Visibility)GetValue(FileNameVisibilityProperty); }
            set { SetValue(FileNameVisibilityProperty, value); }
        }
        /// <summary>
        /// These collections are created once and then cleared and refilled in place, never
        /// replaced, so any control bound to them keeps the same instance and gets its change
        /// events.
        /// </summary>
        public ObservableCollection<ChemisterySampleEntity> ChemistreySamples { get; set; }
        public ObservableCollection<SamplePrepsEntity> SamplesPreps { get; set; }
        public ObservableCollection<AssaysEntity> AssaysEntities { get; set; }
        public DownholeSurfaceEntity DownholeSurfaceEntity { get; set; }
        /// <summary>
        /// Steps run in a set order. The entity and collections must exist before UpdateDialogData
        /// fills them. InitializeComponent must come before the resource lookups, because the
        /// resources come from the XAML. Validity is checked last, once everything is loaded.
        /// </summary>
        public WpfdownholeAnalysis(DrabelioDownHoleSurfaceAnalysis drabelioDownHoleSurfaceAnalysis)
        {
            _drabelioDownHoleSurfaceAnalysis = drabelioDownHoleSurfaceAnalysis;
            DownholeSurfaceEntity = _drabelioDownHoleSurfaceAnalysis.DownholeSurfaceEntity;
            DialogTitle = "Down hole Analysis/ Geochemistry";
            FileNameVisibility = Visibility.Visible;
            FileNameEditorVisibility = Visibility.Collapsed;
            ChemistreySamples = new ObservableCollection<ChemisterySampleEntity>();
            AssaysEntities = new ObservableCollection<AssaysEntity>();
            SamplesPreps = new ObservableCollection<SamplePrepsEntity>();
            QaDataColumns = new DRABELIODataSet.DataColumnsDataTable();
            DataColumns = new DRABELIODataSet.DataColumnsDataTable();
            SaveReport = new RoutedCommand();
            CancelTemplateCommand = new RoutedCommand();
            ImportDataCommand = new RoutedCommand();
            ImportDataQaCommand = new RoutedCommand();
            BackCommand = new RoutedCommand();
            BindCommands();
            // Relies on DownholeSurfaceEntity (set above) for the template id and on the five
            // collections and tables created above; a null entity here throws outside
            // UpdateDialogData's try block.
            UpdateDialogData();
            InitializeComponent();
            // If the key is missing or holds another type, the is-check fails and the wiring is
            // skipped with no error.
            object resource = Resources["_labJobNumberValidation"];
            if (resource is RegexValidationRule)
            {
                var regexValidationRule = resource as RegexValidationRule;
                if (regexValidationRule != null)
                {
                    // Gives the rule a reference to the job-number text box it validates.
                    regexValidationRule.ParentControl = _txtLabJobNumber;
                }
            }

            resource = Resources["_geoChemValidator"];
            if (resource is GeoChemistryFileNameVerification)
            {
                var geoChemistryFileNameVerification = resource as GeoChemistryFileNameVerification;
                // The lookup below uses First, so a report with no hole location whose template id
                // matches throws InvalidOperationException out of the constructor.
                if (geoChemistryFileNameVerification != null)
                {
                    // The file name validator checks against the hole location that owns this
                    // analysis.
                    geoChemistryFileNameVerification.DrabelioHoleLocation =
                            DrabelioEnvironment.Instance.GetReport(
                                DrabelioEnvironment.Instance.GetProject(_drabelioDownHoleSurfaceAnalysis.TemplateEntity.ProjectId),
                                _drabelioDownHoleSurfaceAnalysis.TemplateEntity.ReportId).HoleLocations.First(p => p.TemplateEntity.TemplateId == _drabelioDownHoleSurfaceAnalysis.TemplateEntity.TemplateId);

                    // The validator is given this entity's template id as its own identifier.
                    geoChemistryFileNameVerification.GeoChemsiteryId =
                            _drabelioDownHoleSurfaceAnalysis.DownholeSurfaceEntity.TemplateId;
                }
            }

            // Also writes the result onto the node's entity, through IsValid.
            DownholeSurfaceEntity.IsValid = IsValid();
            IsDirty = false;
        }
        /// <summary>
        /// Save and Cancel have CanExecute handlers; Import, Import QA and Back are always enabled.
        /// WPF re-queries CanExecute often, so CanExecuteSaveReport runs IsValid on each re-query.
        /// </summary>
        private void BindCommands()
        {
            CommandBindings.Add(new CommandBinding(SaveReport, ExecutedSaveReport, CanExecuteSaveReport));
            CommandBindings.Add(new CommandBinding(CancelTemplateCommand, ExecutedCancelTemplateCommand, CanExecuteCancelTemplateCommand));
            CommandBindings.Add(new CommandBinding(ImportDataCommand, ExecutedImportDataCommand, ((p, e) => { e.CanExecute = true; })));
            CommandBindings.Add(new CommandBinding(BackCommand, ExecutedBackCommand, ((p, e) => { e.CanExecute = true; })));
            CommandBindings.Add(new CommandBinding(ImportDataQaCommand, ExecutedImportDataQaCommand, ((p, e) => { e.CanExecute = true; })));

        }

        /// <summary>
        /// Each table adapter loads its whole table with GetData and filters in memory. Rows are
        /// kept when the template id matches, the row is not IsNew, and the type is
        /// DownholeAnalysis. Any exception is logged and stops the later steps, so collections
        /// cleared before the failure stay empty or partly filled.
        /// </summary>
        private void UpdateDialogData()
        {
            try
            {
                using (var columnsTableAdapter = new DataColumnsTableAdapter())
                {
                    DataColumns.Clear();
                    // The enum is cast to short to match the adapter's parameter type; the same
                    // adapter fills both tables, one per template type.
                    columnsTableAdapter.FillByTemplateIdAndTemplateTypeId(DataColumns, DownholeSurfaceEntity.TemplateId, (short)DrabelioTemplateTypes.DownholeAnalysis);

                    QaDataColumns.Clear();
                    columnsTableAdapter.FillByTemplateIdAndTemplateTypeId(QaDataColumns, DownholeSurfaceEntity.TemplateId, (short)DrabelioTemplateTypes.DSurfaceAnalysisQa);
                }
                using (var chemistrySamplesTableAdapter = new SamplesTableAdapter())
                {
                    ChemistreySamples.Clear();
                    // Example: a sample row with the matching TemplateID but IsNew true, or with a
                    // different TemplateTypeID, is not shown.
                    var samples = from p in chemistrySamplesTableAdapter.GetData() where p.TemplateID == DownholeSurfaceEntity.TemplateId && !p.IsNew && p.TemplateTypeID == (int)enums.DrabelioTemplateTypes.DownholeAnalysis select p;
                    // Each data row is wrapped in a new entity, so nothing from the previous load
                    // is reused.
                    foreach (ChemisterySampleEntity sample in from sample in samples select new ChemisterySampleEntity(sample))
                    {
                        ChemistreySamples.Add(sample);
                    }
                }
                using (var samplePrepsTableAdapter = new SamplePrepsTableAdapter())
                {
                    SamplesPreps.Clear();
                    var samplePreps = from p in samplePrepsTableAdapter.GetData() where p.TemplateID == DownholeSurfaceEntity.TemplateId && !p.IsNew && p.TemplateTypeID == (int)enums.DrabelioTemplateTypes.DownholeAnalysis select p;
                    foreach (SamplePrepsEntity samplePrep in from samplePrep in samplePreps select new SamplePrepsEntity(samplePrep))
                    {
                        SamplesPreps.Add(samplePrep);
                    }
                }
                using (var assaysTableAdapter = new AssaysTableAdapter())
                {
                    AssaysEntities.Clear();

                    var assays = from p in assaysTableAdapter.GetData() where !p.IsNew && p.TemplateID == DownholeSurfaceEntity.TemplateId && p.TemplateTypeID == (int)enums.DrabelioTemplateTypes.DownholeAnalysis select p;
                    foreach (AssaysEntity assaysEntity in from assay in assays select new AssaysEntity(assay))
                    {
                        AssaysEntities.Add(assaysEntity);
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex.Message, ex);
            }
        }

        /// <summary>
        /// Combines the validator's check of this control with the entity's own flag; if the first
        /// fails, the entity flag is not read. The result is written to the node's entity as well
        /// as returned.
        /// </summary>
        public bool IsValid()
        {
            bool isValid = Validator.IsValid(this) && DownholeSurfaceEntity.IsValid;
            _drabelioDownHoleSurfaceAnalysis.DownholeSurfaceEntity.IsValid = isValid;
            return isValid;
        }

        /// <summary>
        /// Commits only the entity. The sample, prep and assay collections are not touched here.
        /// </summary>
        public void Save()
        {
            DownholeSurfaceEntity.Commit();
        }


        #region  --  EventHandlers ---



        /// <summary>
        /// The preps editor edits the shared SamplesPreps collection. After it closes, the data is
        /// reloaded whatever the dialog result, so the list shows what is stored.
        /// </summary>
        private void BtnEditSamplesPrepsClick(object sender, RoutedEventArgs e)
        {
            try
            {
                var wpfEditSamplePreps = new WpfEditSamplePreps(SamplesPreps,
                                                                _drabelioDownHoleSurfaceAnalysis.TemplateEntity.ProjectId, _drabelioDownHoleSurfaceAnalysis.TemplateEntity.ReportId,
                                                                _drabelioDownHoleSurfaceAnalysis.DownholeSurfaceEntity.TemplateId, DrabelioTemplateTypes.DownholeAnalysis)
                {
                    Owner = DrabelioEnvironment.Instance.MainWindow
                };
                wpfEditSamplePreps.ShowDialog();
                UpdateDialogData();
            }
            catch (Exception ex)
            {
                Log.Error(ex.Message, ex);
            }
        }

        private void BtnEditSamplesClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // Same pattern as the preps editor: a modal window owned by the main window,
                // followed by a full reload.
                var wpfSampleEditor = new WpfSampleEditor(ChemistreySamples, _drabelioDownHoleSurfaceAnalysis.TemplateEntity.ProjectId,
                                                          _drabelioDownHoleSurfaceAnalysis.TemplateEntity.ReportId,
                                                          _drabelioDownHoleSurfaceAnalysis.DownholeSurfaceEntity.TemplateId, DrabelioTemplateTypes.DownholeAnalysis)
                {
                    Owner = DrabelioEnvironment.Instance.MainWindow
                };
                wpfSampleEditor.ShowDialog();
                UpdateDialogData();
            }
            catch (Exception ex)
            {
                Log.Error(ex.Message, ex);
            }
        }

        private void BtnEditAnalysisClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // The assay editor gets the report id but, unlike the other two editors, no
                // project id.
                var wpfAssayEditor = new WpfAssayEditor(AssaysEntities, _drabelioDownHoleSurfaceAnalysis.TemplateEntity.ReportId,
                                                        _drabelioDownHoleSurfaceAnalysis.DownholeSurfaceEntity.TemplateId, DrabelioTemplateTypes.DownholeAnalysis)
                {
                    Owner = DrabelioEnvironment.Instance.MainWindow
                };


                wpfAssayEditor.ShowDialog();
                UpdateDialogData();
            }
            catch (Exception ex)
            {
                Log.Error(ex.Message, ex);
            }
        }
        #endregion
        #region --- Validation area start --- 

        /// <summary>
        /// Handles only Added events; a Contains check stops the same control being listed twice.
        /// Removed events are ignored, and entries are cleared instead by the two binding-update
        /// handlers below.
        /// </summary>
        private void ValidationError(object sender, ValidationErrorEventArgs e)
        {
            
                    if (e.Action == ValidationErrorEventAction.Added && !DownholeSurfaceEntity.IsInvalidElements.Contains(sender))
                    {
                        DownholeSurfaceEntity.IsInvalidElements.Add(sender);
                        Log.Debug("Added: " + sender.ToString());
                    }
                

                   
                    
             
        }

        /// <summary>
        /// Fires when the source pushes a value into the control. The control is removed from the
        /// invalid list, and a new Added event re-adds it if the value still fails.
        /// </summary>
        private void TextBoxBindingTargetUpdated(object sender, DataTransferEventArgs e)
        {
            if (DownholeSurfaceEntity.IsInvalidElements.Contains(sender))
            {
                DownholeSurfaceEntity.IsInvalidElements.Remove(sender);
            }
        }

        /// <summary>
        /// Same as the handler above, but for values the control writes back to the source.
        /// </summary>
        private void TxtBoxBindingSourceUpdated(object sender, DataTransferEventArgs e)
        {
            if (DownholeSurfaceEntity.IsInvalidElements.Contains(sender))
            {
                DownholeSurfaceEntity.IsInvalidElements.Remove(sender);
            }
        }
        #endregion
        #region  --  Editor ---

        /// <summary>
        /// Switches from showing the file name to its editor; Save and Cancel switch back.
        /// </summary>
        private void BtnEditFileNameClick(object sender, RoutedEventArgs e)
        {
            FileNameEditorVisibility = Visibility.Visible;
            FileNameVisibility = Visibility.Collapsed;
        }
        #endregion

        #region --- Commands ---

        /// <summary>
        /// Enabled only when the control and entity are valid and the entity has unsaved changes.
        /// </summary>
        private void CanExecuteSaveReport(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = IsValid() && DownholeSurfaceEntity.IsDirty;
        }

        private void CanExecuteCancelTemplateCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            // Cancel is enabled whenever the entity is dirty, even if it is invalid.
            e.CanExecute = DownholeSurfaceEntity.IsDirty;
        }

        /// <summary>
        /// Opens the column selector on the entity's QA file row. Only on an OK result (ShowDialog
        /// returning true) does it reload and make the QA grid re-read its ItemsSource. If that
        /// grid has no ItemsSource binding, GetBindingExpression returns null and the
        /// NullReferenceException is logged by the catch.
        /// </summary>
        private void ExecutedImportDataQaCommand(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                var wpfDrabelioColumnSelector = new WpfDrabelioColumnSelector(_drabelioDownHoleSurfaceAnalysis.TemplateEntity.ReportId,
                                                                    _drabelioDownHoleSurfaceAnalysis.TemplateEntity.ProjectId, DownholeSurfaceEntity.QaTemplateFilesRow)
                {
                    Owner = DrabelioEnvironment.Instance.MainWindow
                };
                if (wpfDrabelioColumnSelector.ShowDialog() == true)
                {
                    UpdateDialogData();
                    _dgImportedQAData.GetBindingExpression(ItemsControl.ItemsSourceProperty).UpdateTarget();
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex.Message, ex);
            }
        }


        /// <summary>
        /// Not wrapped in try, so an exception from Commit goes to the caller.
        /// </summary>
        private void ExecutedSaveReport(object sender, ExecutedRoutedEventArgs e)
        {
            Save();
            FileNameVisibility = Visibility.Visible;
            FileNameEditorVisibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Reverts the entity's edits and then clears its dirty flag, which disables Save and
        /// Cancel.
        /// </summary>
        private void ExecutedCancelTemplateCommand(object sender, ExecutedRoutedEventArgs e)
        {
            DownholeSurfaceEntity.Cancel();
            DownholeSurfaceEntity.IsDirty = false;
            FileNameVisibility = Visibility.Visible;
            FileNameEditorVisibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Same as the QA import, but uses the main TemplateFilesRow and refreshes the main
        /// imported-data grid.
        /// </summary>
        private void ExecutedImportDataCommand(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                var wpfDrabelioColumnSelector = new WpfDrabelioColumnSelector(_drabelioDownHoleSurfaceAnalysis.TemplateEntity.ReportId,
                                                                    _drabelioDownHoleSurfaceAnalysis.TemplateEntity.ProjectId, DownholeSurfaceEntity.TemplateFilesRow)
                {
                    Owner = DrabelioEnvironment.Instance.MainWindow
                };
                if (wpfDrabelioColumnSelector.ShowDialog() == true)
                {
                    UpdateDialogData();
                    _dgImportedData.GetBindingExpression(ItemsControl.ItemsSourceProperty).UpdateTarget();
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex.Message, ex);
            }
        }

        /// <summary>
        /// Finds the project by id, then the report child with this report id, then the hole
        /// location with this template id, and sets that location's IsSelected flag. If any step
        /// finds nothing, the command does nothing.
        /// </summary>
        private void ExecutedBackCommand(object sender, ExecutedRoutedEventArgs e)
        {
            DrabelioProject drabelioProject = DrabelioEnvironment.Instance.GetProject(_drabelioDownHoleSurfaceAnalysis.TemplateEntity.ProjectId);

            if (drabelioProject != null)
            {
                IEnumerable<DrabelioReport> result =
                        from m in drabelioProject.Children
                        let r = m as DrabelioReport
                        where r.ReportEntity.ReportId == _drabelioDownHoleSurfaceAnalysis.TemplateEntity.ReportId
                        select r;
                // Count enumerates the query once and First enumerates it again; each pass re-runs
                // the casts over the project's children.
                if (result.Count() > 0)
                {
                    DrabelioReport report = result.First();
                    if (report != null)
                    {
                        DrabelioHoleLocation location =
                                report.HoleLocations.FirstOrDefault(
                                        p => p.TemplateEntity.TemplateId == _drabelioDownHoleSurfaceAnalysis.TemplateEntity.TemplateId);

                        if (location != null)
                        {
                            location.IsSelected = true;
                        }
                    }
                }
            }
        }
        #endregion

        private void _chkMultiple_Checked(object sender, RoutedEventArgs e)
        {
            // While Multiple is ticked the job-number box is disabled, so its rule passes with no
            // number, as on the surface-analysis page.
            _txtLabJobNumber.IsEnabled = false;
            // The job number is cleared to an empty string only when MoreThanJobNumber is already
            // true.
            if (DownholeSurfaceEntity.MoreThanJobNumber)
            {
                DownholeSurfaceEntity.JobNumber = "";
            }
        }

        /// <summary>
        /// Re-enables the box but does not restore a job number cleared by the Checked handler.
        /// </summary>
        private void _chkMultiple_Unchecked(object sender, RoutedEventArgs e)
        {
            _txtLabJobNumber.IsEnabled = true;
        }
    }
}
