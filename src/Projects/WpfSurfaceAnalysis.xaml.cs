/*
 * A WPF user control edits one surface analysis record, together with the samples, sample preps,
 * assays and imported columns stored under the same template. The constructor creates and binds
 * the routed commands, loads every list through the table adapters, builds the XAML, gives the
 * validation rules their boxes and validates once. The edit buttons open modal editors on the
 * shared collections and then reload them from the database. Import opens the column selector and
 * reloads only when the selection is confirmed. Binding error events fill IsInvalidElements, which
 * IsValid combines with Validator to enable Save; Save and Cancel commit or roll back the entity
 * and show the read-only file names again.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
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
    /// Interaction logic for WpfSurfaceAnalysis.xaml
    /// </summary>
    public partial class WpfSurfaceAnalysis : UserControl
    {
        /// <summary>
        /// Every handler below that catches an exception only writes it here, so a failed load,
        /// editor or import leaves the control open with whatever data it had at that moment.
        /// </summary>
        private static readonly ILog Log = LogManager.GetLogger(typeof(WpfSurfaceAnalysis));
        private readonly DrabelioSurfaceAnalysis _drabelioSurfaceAnalysis;
        /// <summary>
        /// Elements that currently report a binding error, compared by reference. IsValid needs
        /// this list to be empty, so one stale entry keeps Save disabled until that element
        /// transfers a value again.
        /// </summary>
        private readonly List<object> IsInvalidElements = new List<object>();

        /// <summary>
        /// The registered default is Hidden, but the constructor sets both properties before
        /// InitializeComponent, so the page opens with the read-only file name shown and its editor
        /// collapsed.
        /// </summary>
        public static readonly DependencyProperty FileNameEditorVisibilityProperty =
                DependencyProperty.Register("FileNameEditorVisibility", typeof(Visibility), typeof(WpfSurfaceAnalysis),
                                            new PropertyMetadata(Visibility.Hidden));

        public static readonly DependencyProperty FileNameVisibilityProperty =
                DependencyProperty.Register("FileNameVisibility", typeof(Visibility), typeof(WpfSurfaceAnalysis),
                                            new PropertyMetadata(Visibility.Hidden));

        public string DialogTitle { get; private set; }

        /// <summary>
        /// Each command is a new instance per control, created in the constructor and tied to its
        /// handlers in BindCommands, so XAML must bind to these properties and not to a shared
        /// static command.
        /// </summary>
        public RoutedCommand SaveReport { get; set; }
        public RoutedCommand CancelTemplateCommand { get; set; }
        public RoutedCommand ImportDataCommand { get; set; }
        public RoutedCommand ImportDataQaCommand { get; set; }
        public RoutedCommand BackCommand { get; set; }
        /// <summary>
        /// The shown code only clears and refills these table instances in place and never assigns
        /// new ones, which is why ImportData has to push the grid binding by hand.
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
        /// The editors receive these same collection instances, and UpdateDialogData clears and
        /// refills them rather than assigning new ones, so bindings to them stay live.
        /// </summary>
        public ObservableCollection<ChemisterySampleEntity> ChemistreySamples { get; set; }
        public ObservableCollection<SamplePrepsEntity> SamplesPreps { get; set; }
        public ObservableCollection<AssaysEntity> AssaysEntities { get; set; }
        public SurfaceAnalysisEntity SurfaceAnalysisEntity { get; set; }

        /// <summary>
        /// Builds the editor around the given surface analysis and shares its entity, so edits here
        /// change the entity held by the tree node.
        /// </summary>
        public WpfSurfaceAnalysis(DrabelioSurfaceAnalysis drabelioSurfaceAnalysis)
        {
            _drabelioSurfaceAnalysis = drabelioSurfaceAnalysis;
            SurfaceAnalysisEntity = _drabelioSurfaceAnalysis.SurfaceAnalysisEntity;
            DialogTitle = "Surface Analysis/ Geochemistry";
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
            // The collections and tables are filled before InitializeComponent, so the bindings
            // find them already loaded; the same instances are refilled from then on.
            UpdateDialogData();
            InitializeComponent();

            // The rules exist only after InitializeComponent. Each passes while its box is
            // disabled, so the text is required only while the box can be edited.
            SetParentControl("_labJobNumberValidation", _txtLabJobNumber);
            SetParentControl("_otherEventValidation", _txtOtherEventType);
            SetParentControl("_otherLocationValidation", _txtOtherLocationMethod);

            // IsValid also writes the result to the entity.
            IsValid();
        }

        /// <summary>
        /// The as cast yields null for a missing key or a resource of another type, so a renamed
        /// key is skipped without error and that rule never gets its ParentControl.
        /// </summary>
        private void SetParentControl(string key, UIElement control)
        {
            var regexValidationRule = Resources[key] as RegexValidationRule;
            if (regexValidationRule != null)
            {
                regexValidationRule.ParentControl = control;
            }
        }

        private void BindCommands()
        {
            // Save and Cancel are enabled from the entity's state, while import and back are
            // always enabled. WPF re-queries CanExecute on focus and input changes, so
            // CanExecuteSaveReport, and IsValid with it, runs often.
            CommandBindings.Add(new CommandBinding(SaveReport, ExecutedSaveReport, CanExecuteSaveReport));
            CommandBindings.Add(new CommandBinding(CancelTemplateCommand, ExecutedCancelTemplateCommand, CanExecuteCancelTemplateCommand));
            CommandBindings.Add(new CommandBinding(ImportDataCommand, ExecutedImportDataCommand, ((p, e) => { e.CanExecute = true; })));
            CommandBindings.Add(new CommandBinding(ImportDataQaCommand, ExecutedImportDataQaCommand, ((p, e) => { e.CanExecute = true; })));
            CommandBindings.Add(new CommandBinding(BackCommand, ExecutedBackCommand, ((p, e) => { e.CanExecute = true; })));
        }

        /// <summary>
        /// Reloads the imported columns of the data and QA/QC files, and the saved samples, sample
        /// preps and assays of this analysis.
        /// </summary>
        private void UpdateDialogData()
        {
            // Each step clears one target and then refills it, and an exception is logged and
            // stops the rest. Example: if the samples adapter throws, both column tables are
            // already refreshed, ChemistreySamples stays empty, and SamplesPreps and
            // AssaysEntities keep their previous rows.
            try
            {
                using (var columnsTableAdapter = new DataColumnsTableAdapter())
                {
                    DataColumns.Clear();
                    // Both column tables share one adapter and the same TemplateId; only the
                    // template type differs, and that is what separates the data file's columns
                    // from the QA file's.
                    columnsTableAdapter.FillByTemplateIdAndTemplateTypeId(DataColumns, SurfaceAnalysisEntity.TemplateId, (short)DrabelioTemplateTypes.SurfaceAnalysis);

                    QaDataColumns.Clear();
                    columnsTableAdapter.FillByTemplateIdAndTemplateTypeId(QaDataColumns, SurfaceAnalysisEntity.TemplateId, (short)DrabelioTemplateTypes.SurfaceAnalysisQa);
                }
                using (var chemistrySamplesTableAdapter = new SamplesTableAdapter())
                {
                    ChemistreySamples.Clear();
                    // The where clause runs in memory over every row GetData returns. It keeps
                    // rows of this template and type and drops those flagged IsNew; the enum is
                    // cast to int for the comparison.
                    var samples = from p in chemistrySamplesTableAdapter.GetData() where p.TemplateID == SurfaceAnalysisEntity.TemplateId && !p.IsNew && p.TemplateTypeID == (int)DrabelioTemplateTypes.SurfaceAnalysis select p;
                    // Each row becomes a new entity, so the collection holds fresh objects after
                    // every reload and earlier references are no longer in it.
                    foreach (ChemisterySampleEntity sample in from sample in samples select new ChemisterySampleEntity(sample))
                    {
                        ChemistreySamples.Add(sample);
                    }
                }
                using (var samplePrepsTableAdapter = new SamplePrepsTableAdapter())
                {
                    SamplesPreps.Clear();
                    var samplePreps = from p in samplePrepsTableAdapter.GetData() where p.TemplateID == SurfaceAnalysisEntity.TemplateId && !p.IsNew && p.TemplateTypeID == (int)DrabelioTemplateTypes.SurfaceAnalysis select p;
                    foreach (SamplePrepsEntity samplePrep in from samplePrep in samplePreps select new SamplePrepsEntity(samplePrep))
                    {
                        SamplesPreps.Add(samplePrep);
                    }
                }
                using (var assaysTableAdapter = new AssaysTableAdapter())
                {
                    AssaysEntities.Clear();
                    // This is the same filter as for samples and preps, with the IsNew test
                    // written first; the order does not change the result.
                    var assays = from p in assaysTableAdapter.GetData() where !p.IsNew && p.TemplateID == SurfaceAnalysisEntity.TemplateId && p.TemplateTypeID == (int)DrabelioTemplateTypes.SurfaceAnalysis select p;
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
        /// Valid when no box reports an error (an enabled Other or lab job number box must be
        /// filled). The result is written to the entity, whose IsValid is a plain flag.
        /// </summary>
        public bool IsValid()
        {
            // Both checks must pass. The flag is written on every call, including each CanExecute
            // query, so the entity's flag follows the most recent query.
            bool isValid = Validator.IsValid(this) && IsInvalidElements.Count == 0;
            SurfaceAnalysisEntity.IsValid = isValid;
            return isValid;
        }

        public void Save()
        {
            // Only the entity is committed; the lists and column tables are not reloaded here.
            SurfaceAnalysisEntity.Commit();
        }

        #region  --  EventHandlers ---

        private void BtnEditSamplesClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // The shown list is rebuilt from the database once the modal editor closes.
                var wpfSampleEditor = new WpfSampleEditor(ChemistreySamples, _drabelioSurfaceAnalysis.ReportEntity.ProjectId,
                                                          SurfaceAnalysisEntity.ReportId, SurfaceAnalysisEntity.TemplateId, DrabelioTemplateTypes.SurfaceAnalysis)
                {
                    Owner = DrabelioEnvironment.Instance.MainWindow
                };
                wpfSampleEditor.ShowDialog();
                // The reload runs whatever the dialog returned, unlike ImportData, which reloads
                // only on true.
                UpdateDialogData();
            }
            catch (Exception ex)
            {
                Log.Error(ex.Message, ex);
            }
        }

        private void BtnEditSamplesPrepsClick(object sender, RoutedEventArgs e)
        {
            try
            {
                var wpfEditSamplePreps = new WpfEditSamplePreps(SamplesPreps, _drabelioSurfaceAnalysis.ReportEntity.ProjectId,
                                                                SurfaceAnalysisEntity.ReportId, SurfaceAnalysisEntity.TemplateId, DrabelioTemplateTypes.SurfaceAnalysis)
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

        private void BtnEditAnalysisClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // Unlike the sample and prep editors, the assay editor is given no project id.
                var wpfAssayEditor = new WpfAssayEditor(AssaysEntities, SurfaceAnalysisEntity.ReportId,
                                                        SurfaceAnalysisEntity.TemplateId, DrabelioTemplateTypes.SurfaceAnalysis)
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

        private void ChkMultipleChecked(object sender, RoutedEventArgs e)
        {
            // A single job number does not apply to several jobs.
            if (SurfaceAnalysisEntity.MoreThanOneJobNumber)
            {
                // Unchecking does not restore the cleared number.
                SurfaceAnalysisEntity.LabJobNumber = string.Empty;
            }
        }
        #endregion

        #region --- Validation area start ---

        /// <summary>
        /// The element is recorded as invalid once; it is dropped again when a value next moves
        /// through its binding.
        /// </summary>
        private void ValidationError(object sender, ValidationErrorEventArgs e)
        {
            // Removed actions are ignored, so an error that WPF clears by itself stays recorded
            // until one of the two update handlers below runs for that element.
            if (e.Action == ValidationErrorEventAction.Added && !IsInvalidElements.Contains(sender))
            {
                IsInvalidElements.Add(sender);
            }
        }

        /// <summary>
        /// Fires when a value flows from the source into the box, for example when the entity is
        /// reloaded or cancelled, and clears any error recorded for that box.
        /// </summary>
        private void TextBoxBindingTargetUpdated(object sender, System.Windows.Data.DataTransferEventArgs e)
        {
            if (IsInvalidElements.Contains(sender))
            {
                IsInvalidElements.Remove(sender);
            }
        }

        /// <summary>
        /// Fires when an edited value is written back to the source, which happens only once it
        /// passes validation. Example: an invalid entry is recorded and Save turns disabled; the
        /// corrected entry reaches the source and is removed here, and Save returns if nothing else
        /// fails.
        /// </summary>
        private void TxtBoxBindingSourceUpdated(object sender, System.Windows.Data.DataTransferEventArgs e)
        {
            if (IsInvalidElements.Contains(sender))
            {
                IsInvalidElements.Remove(sender);
            }
        }
        #endregion

        #region  --  Editor ---

        /// <summary>
        /// This swaps the read-only file names for their editors. Save and Cancel swap them back.
        /// </summary>
        private void BtnEditFileNameClick(object sender, RoutedEventArgs e)
        {
            // In the shown handlers the two visibilities always change together, so exactly one of
            // the read-only name and its editor is visible.
            FileNameEditorVisibility = Visibility.Visible;
            FileNameVisibility = Visibility.Collapsed;
        }
        #endregion

        #region --- Commands ---

        /// <summary>
        /// Save stays disabled until the data is both valid and changed.
        /// </summary>
        private void CanExecuteSaveReport(object sender, CanExecuteRoutedEventArgs e)
        {
            // Calling IsValid here refreshes the entity's flag on every re-query, so that flag can
            // change without any edit.
            e.CanExecute = IsValid() && SurfaceAnalysisEntity.IsDirty;
        }

        private void CanExecuteCancelTemplateCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            // Cancel needs only unsaved changes, so invalid data can still be rolled back.
            e.CanExecute = SurfaceAnalysisEntity.IsDirty;
        }

        private void ExecutedSaveReport(object sender, ExecutedRoutedEventArgs e)
        {
            // Commit runs first; the file name editor is hidden only after it returns.
            Save();
            FileNameVisibility = Visibility.Visible;
            FileNameEditorVisibility = Visibility.Collapsed;
        }

        private void ExecutedCancelTemplateCommand(object sender, ExecutedRoutedEventArgs e)
        {
            // Cancel is left to the entity; the lists and column tables are not reloaded here.
            SurfaceAnalysisEntity.Cancel();
            FileNameVisibility = Visibility.Visible;
            FileNameEditorVisibility = Visibility.Collapsed;
        }

        private void ExecutedImportDataCommand(object sender, ExecutedRoutedEventArgs e)
        {
            // The data and QA commands differ only in the template file row they pass and the grid
            // they refresh.
            ImportData(SurfaceAnalysisEntity.TemplateFilesRow, _dgImportedData);
        }

        private void ExecutedImportDataQaCommand(object sender, ExecutedRoutedEventArgs e)
        {
            ImportData(SurfaceAnalysisEntity.QaTemplateFilesRow, _dgImportedQAData);
        }

        /// <summary>
        /// The data file (type 5) and the QA/QC file (type 9) are imported through the column
        /// selector; only an explicit true refreshes the imported columns.
        /// </summary>
        private void ImportData(DRABELIODataSet.TemplateFilesRow templateFilesRow, DataGrid grid)
        {
            try
            {
                var wpfDrabelioColumnSelector = new WpfDrabelioColumnSelector(SurfaceAnalysisEntity.ReportId,
                                                                              _drabelioSurfaceAnalysis.ReportEntity.ProjectId, templateFilesRow)
                {
                    Owner = DrabelioEnvironment.Instance.MainWindow
                };
                // ShowDialog returns a nullable bool, so a closed or cancelled selector (false or
                // null) leaves the tables and grids as they were.
                if (wpfDrabelioColumnSelector.ShowDialog() == true)
                {
                    UpdateDialogData();
                    // The grid's source table is the same instance refilled in place, so its
                    // binding is pushed to re-read it. If the grid has no ItemsSource binding,
                    // GetBindingExpression returns null and the resulting exception is logged by
                    // the catch below.
                    grid.GetBindingExpression(ItemsControl.ItemsSourceProperty).UpdateTarget();
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex.Message, ex);
            }
        }

        private void ExecutedBackCommand(object sender, ExecutedRoutedEventArgs e)
        {
            // Going back selects the report of this analysis in the project tree.
            DrabelioProject drabelioProject = DrabelioEnvironment.Instance.GetProject(_drabelioSurfaceAnalysis.ReportEntity.ProjectId);
            // A missing project or report makes Back do nothing, and no message is shown.
            if (drabelioProject != null)
            {
                DrabelioReport report = DrabelioEnvironment.Instance.GetReport(drabelioProject, SurfaceAnalysisEntity.ReportId);
                if (report != null)
                {
                    report.IsSelected = true;
                }
            }
        }
        #endregion
    }
}
