/*
 * Code-behind for a WPF dialog that edits one downhole survey. The constructor sets up the survey
 * entity, the commands and the data, then calls InitializeComponent, then hands the file-name
 * validator resource its hole location and template id. Data columns and surveying companies are
 * loaded through table adapters keyed on the survey's TemplateId and reloaded after the import or
 * company dialogs return true. Save and Cancel switch between the file-name display and its editor
 * through two dependency properties. Invalid input elements are tracked in the entity's
 * IsInvalidElements list by the validation and binding-update handlers.
 */
using System;
using System.Collections.ObjectModel;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using log4net;
using DRABELIO.Commands;
using DRABELIO.Composite;
using DRABELIO.Projects.Editors;
using DRABELIO.Projects.Entities;
using DRABELIO.Validation;
using DRABELIO.database;
using DRABELIO.database.DRABELIODataSetTableAdapters;
using DRABELIO.enums;

namespace DRABELIO.Projects
{
    /// <summary>
    /// Interaction logic for WpfDownholeSurvey.xaml
    /// </summary>
    public partial class WpfDownholeSurvey
    {
        /// <summary>
        /// Composite node passed in; its ReportEntity supplies the project and report ids used by
        /// the validator setup, the import wizard and the Back command.
        /// </summary>
        private readonly DrabelioDownholeSurvey _drabelioDownholeSurvey;

        public WpfDownholeSurvey(DrabelioDownholeSurvey downholeSurvey)
        {
            _drabelioDownholeSurvey = downholeSurvey;

            // Must be assigned before UpdateDialogData, which reads TemplateId from it.
            DownholesurveyEntity = downholeSurvey.DownholesurveyEntity;
            DialogTitle = "Downhole surveys";
            DownholeSurvyingCompanyEntities = new ObservableCollection<DownholeSurvyingCompanyEntity>();
            FileNameVisibility = Visibility.Visible;
            FileNameEditorVisibility = Visibility.Collapsed;

            SaveReport = new RoutedCommand();
            CancelTemplateCommand = new RoutedCommand();
            ImportDataCommand = new RoutedCommand();
            BackCommand = new RoutedCommand();
            // Built directly around its handler, so unlike the four routed commands it is not
            // registered in BindCommands.
            SurveyingCompanyCommand = new RelayCommand(ExecutedSurveyingCompanyCommand, null) {IsEnabled = true};
            // Runs after the routed commands exist, because each CommandBinding captures the
            // command instance held at that moment; assigning a new command to a property later
            // would leave it unbound.
            BindCommands();  
        
            // Loaded before InitializeComponent so the bindings created from XAML find DataColumns
            // and the company collection already filled when first evaluated.
            UpdateDialogData();
            InitializeComponent();

            // Resources are only populated once InitializeComponent has run; if the resource is
            // missing or of another type, the validator is left unconfigured.
            if (Resources["_geoSurveryValidator"] is GeoSurveyFileNameValidator)
            {
                // First throws when no hole location of the report has a template id equal to
                // DrillHoleId, and nothing in the constructor catches it.
                var geoSurveryValidator = Resources["_geoSurveryValidator"] as GeoSurveyFileNameValidator;
                // The rule checks against the hole location that owns this survey.
                geoSurveryValidator.DrabelioHoleLocation = DrabelioEnvironment.Instance.GetReport(DrabelioEnvironment.Instance.GetProject(_drabelioDownholeSurvey.ReportEntity.ProjectId),
                                                                                        _drabelioDownholeSurvey.ReportEntity.ReportId).HoleLocations.First(p => p.TemplateEntity.TemplateId == _drabelioDownholeSurvey.DownholesurveyEntity.DrillHoleId);
                geoSurveryValidator.TemplateId = _drabelioDownholeSurvey.DownholesurveyEntity.TemplateId;
            }

            // This is the dialog's own flag; the Save and Cancel commands look at
            // DownholesurveyEntity.IsDirty instead.
            IsDirty = false;
        }

        public string DialogTitle { get; private set; }

        public int SelectedReportTypeIndex { get; set; }
        public bool IsDirty { get; set; }
        public DownholesurveyEntity DownholesurveyEntity { get; set; }

        public DRABELIODataSet.DataColumnsDataTable DataColumns { get; set; }

        public ObservableCollection<DownholeSurvyingCompanyEntity> DownholeSurvyingCompanyEntities { get; set; }

        public Visibility FileNameEditorVisibility
        {
            get { return (Visibility) GetValue(FileNameEditorVisibilityProperty); }
            set { SetValue(FileNameEditorVisibilityProperty, value); }
        }

        /// <summary>
        /// The registered default is Hidden, but the constructor sets Collapsed, so the editor
        /// starts out of the layout.
        /// </summary>
        public static readonly DependencyProperty FileNameEditorVisibilityProperty =
            DependencyProperty.Register("FileNameEditorVisibility", typeof (Visibility), typeof (WpfDownholeSurvey),
                new PropertyMetadata(Visibility.Hidden));

        public Visibility FileNameVisibility
        {
            get { return (Visibility) GetValue(FileNameVisibilityProperty); }
            set { SetValue(FileNameVisibilityProperty, value); }
        }

        /// <summary>
        /// The registered default is Hidden; the constructor sets Visible, so the file name shows
        /// when the dialog opens.
        /// </summary>
        public static readonly DependencyProperty FileNameVisibilityProperty =
            DependencyProperty.Register("FileNameVisibility", typeof (Visibility), typeof (WpfDownholeSurvey),
                new PropertyMetadata(Visibility.Hidden));

        public RoutedCommand SaveReport { get; set; }
        public RoutedCommand CancelTemplateCommand { get; set; }
        public RoutedCommand ImportDataCommand { get; set; }
        public RoutedCommand BackCommand { get; set; }
        public RelayCommand SurveyingCompanyCommand { get; set; }

        /// <summary>
        /// Import and Back are always enabled; Save and Cancel depend on their CanExecute handlers.
        /// </summary>
        private void BindCommands()
        {
            CommandBindings.Add(new CommandBinding(SaveReport, ExecutedSaveReport, CanExecuteSaveReport));
            CommandBindings.Add(new CommandBinding(CancelTemplateCommand, ExecutedCancelTemplateCommand, CanExecuteCancelTemplateCommand));
            CommandBindings.Add(new CommandBinding(ImportDataCommand, ExecutedImportDataCommand, (p, e) => e.CanExecute = true));
            CommandBindings.Add(new CommandBinding(BackCommand, ExecutedBackCommand, (p, e) => e.CanExecute = true));
        }

        /// <summary>
        /// Any exception is logged and swallowed, so a failure can leave DataColumns refilled but
        /// the company list cleared or only partly rebuilt; both adapters are disposed in finally
        /// whether or not loading succeeded.
        /// </summary>
        private void UpdateDialogData()
        {
            DataColumnsTableAdapter dataColumnsTableAdapter = null;
            DownholeSurverySurveyCompanyTableAdapter downholeSurverySurveyCompanyTableAdapter = null;
            try
            {
                // A new table replaces the old one on every call; DataColumns raises no change
                // notification here, so the import command refreshes the grid binding by hand.
                DataColumns = new DRABELIODataSet.DataColumnsDataTable();
                dataColumnsTableAdapter = new DataColumnsTableAdapter();
                dataColumnsTableAdapter.FillByTemplateIdAndTemplateTypeId(
                    DataColumns, DownholesurveyEntity.TemplateId, (short)DrabelioTemplateTypes.DownholeSurvey);

                downholeSurverySurveyCompanyTableAdapter = new DownholeSurverySurveyCompanyTableAdapter();
                // The survey's TemplateId serves as the downhole survey id for this query, the
                // same key used when companies are reloaded after editing.
                var downholeSurverySurveyCompanyDataTable = downholeSurverySurveyCompanyTableAdapter.GetDataByDownholeSurveyId(DownholesurveyEntity.TemplateId);

                // The same collection instance is cleared and refilled, so bound views follow
                // through its collection-changed notifications rather than a new reference.
                DownholeSurvyingCompanyEntities.Clear();
                foreach (var downholeSurverySurveyCompanyRow in downholeSurverySurveyCompanyDataTable)
                {
                    var downholeSurvyingCompanyEntity = new DownholeSurvyingCompanyEntity(downholeSurverySurveyCompanyRow);
                    DownholeSurvyingCompanyEntities.Add(downholeSurvyingCompanyEntity);
                }
            }
            catch (Exception e)
            {
                Log.Error(e.Message, e);
            }
            finally
            {
                if (dataColumnsTableAdapter != null)
                    dataColumnsTableAdapter.Dispose();
                if (downholeSurverySurveyCompanyTableAdapter != null)
                    downholeSurverySurveyCompanyTableAdapter.Dispose();
            }
        }

        public void Save()
        {
            DownholesurveyEntity.Commit();
        }

        /// <summary>
        /// Short-circuits: the entity's IsValid is not read when the check over this window already
        /// fails.
        /// </summary>
        public bool IsValid()
        {
            return Validator.IsValid(this) && DownholesurveyEntity.IsValid;
        }

        /// <summary>
        /// Swaps the read-only file name for its editor; Save or Cancel swaps them back.
        /// </summary>
        private void BtnEditFileNameClick(object sender, RoutedEventArgs e)
        {
            FileNameEditorVisibility = Visibility.Visible;
            FileNameVisibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Only Added actions are recorded, and the Contains check keeps an element from being
        /// listed twice; removal happens in the two binding-update handlers.
        /// </summary>
        private void ValidationError(object sender, ValidationErrorEventArgs e)
        {
            if (e.Action == ValidationErrorEventAction.Added && !DownholesurveyEntity.IsInvalidElements.Contains(sender))
                DownholesurveyEntity.IsInvalidElements.Add(sender);
        }

        /// <summary>
        /// A successful transfer to the target clears the element's earlier error entry.
        /// </summary>
        private void TextBoxBindingTargetUpdated(object sender, DataTransferEventArgs e)
        {
            if (DownholesurveyEntity.IsInvalidElements.Contains(sender))
                DownholesurveyEntity.IsInvalidElements.Remove(sender);
        }

        /// <summary>
        /// A successful write back to the source likewise clears the element's error entry.
        /// </summary>
        private void TxtBoxBindingSourceUpdated(object sender, DataTransferEventArgs e)
        {
            if (DownholesurveyEntity.IsInvalidElements.Contains(sender))
                DownholesurveyEntity.IsInvalidElements.Remove(sender);
        }

        private void TextBoxChanged(object sender, TextChangedEventArgs e)
        {
            
        }

        #region Commands

        /// <summary>
        /// Save is enabled only when validation passes and the entity has unsaved changes; WPF
        /// re-queries this often, so IsValid runs on each requery.
        /// </summary>
        private void CanExecuteSaveReport(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = IsValid() && DownholesurveyEntity.IsDirty;
        }

        /// <summary>
        /// Nothing to revert unless the entity has changes.
        /// </summary>
        private void CanExecuteCancelTemplateCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = DownholesurveyEntity.IsDirty;
        }

        /// <summary>
        /// The company editor receives the current collection and the template id; on a true result
        /// the list is rebuilt from the database rather than taken from the editor, and on false or
        /// null it is left unchanged.
        /// </summary>
        private void ExecutedSurveyingCompanyCommand(object obj)
        {
            try
            {
                var wpfDownholeSurveyingCompany = new WpfDownholeSurveyingCompany(DownholeSurvyingCompanyEntities,
                                                                                  DownholesurveyEntity.TemplateId);
                if (wpfDownholeSurveyingCompany.ShowDialog() == true)
                {
                    using (var tableAdapter = new DownholeSurverySurveyCompanyTableAdapter())
                    {
                        DownholeSurvyingCompanyEntities.Clear();
                        var downholeCompEntities = tableAdapter.GetDataByDownholeSurveyId(DownholesurveyEntity.TemplateId).Select(
                            m => new DownholeSurvyingCompanyEntity(m));
                        foreach (var entity in downholeCompEntities)
                        {
                            DownholeSurvyingCompanyEntities.Add(entity);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Log.Error(e.Message, e);
            }
        }

        /// <summary>
        /// Commits, then returns to the read-only file-name display.
        /// </summary>
        private void ExecutedSaveReport(object sender, ExecutedRoutedEventArgs e)
        {
            Save();
            FileNameVisibility = Visibility.Visible;
            FileNameEditorVisibility = Visibility.Collapsed;
        }

        private void ExecutedCancelTemplateCommand(object sender, ExecutedRoutedEventArgs e)
        {
            // IsDirty is cleared explicitly after Cancel so Save and Cancel both disable.
            DownholesurveyEntity.Cancel();
            DownholesurveyEntity.IsDirty = false;
            FileNameVisibility = Visibility.Visible;
            FileNameEditorVisibility = Visibility.Collapsed;
        }

        private void ExecutedImportDataCommand(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                // Owned by the main window, so it stays in front of it while modal.
                var wizard = new WpfDrabelioColumnSelector(_drabelioDownholeSurvey.ReportEntity.ReportId,
                                                   _drabelioDownholeSurvey.ReportEntity.ProjectId,
                                                   DownholesurveyEntity.TemplateFilesRow)
                             {Owner = DrabelioEnvironment.Instance.MainWindow};

                if (wizard.ShowDialog() == true)
                {
                    // Reload only after a confirmed import; a cancelled wizard leaves the data as
                    // it was.
                    UpdateDialogData();
                    // UpdateDialogData assigned a new DataColumns table, so the grid's ItemsSource
                    // binding is pushed again to pick up the new reference.
                    _dgImportedData.GetBindingExpression(ItemsControl.ItemsSourceProperty).UpdateTarget();
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex.Message, ex);
            }
        }

        /// <summary>
        /// Marks the survey's hole location as selected; a missing project, zero or several
        /// matching reports, or no matching hole location all leave selection untouched.
        /// </summary>
        private void ExecutedBackCommand(object sender, ExecutedRoutedEventArgs e)
        {
            DrabelioProject project = DrabelioEnvironment.Instance.GetProject(_drabelioDownholeSurvey.ReportEntity.ProjectId);

            if (project != null)
            {
                // Keeps only DrabelioReport children whose ReportId equals this survey's report
                // id.
                var reports = project.Children.Where(rep => rep is DrabelioReport).Select(rep => new { p = rep, c = rep as DrabelioReport }).Where(c => c.c.ReportEntity.ReportId == _drabelioDownholeSurvey.ReportEntity.ReportId).Select(c => c.c);

                // Count and First each enumerate the query, so the filter runs twice.
                if (reports.Count() == 1)
                {
                    var drabelioReport = reports.First();
                    var drabelioHoleLocation = drabelioReport.HoleLocations.FirstOrDefault(p => p.TemplateEntity.TemplateId == _drabelioDownholeSurvey.DownholesurveyEntity.DrillHoleId);
                    if (drabelioHoleLocation != null)
                        drabelioHoleLocation.IsSelected = true;
                }
            }

        }

        #endregion Commands

        private static readonly ILog Log = LogManager.GetLogger(typeof (WpfDownholeSurvey));
    }
}
