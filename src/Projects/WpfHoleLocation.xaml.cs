/*
 * Code-behind for a WPF view that edits one hole-location template and creates its child records.
 * The constructor creates the commands and loads reference data before InitializeComponent, then
 * records whether the form is valid. Validity combines the shared Validator, a check that an
 * instrument has been chosen, and a list of controls that reported binding errors; the error-event
 * and binding-update handlers keep that list current. Save and cancel commit or roll back
 * TemplateEntity and switch back from the file-name editor. The static Add methods insert database
 * rows for a new downhole survey, analysis or geological log, give it a unique file name, reload
 * the rows and add a child node under the given DrabelioHoleLocation.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using log4net;
using DRABELIO.Commands;
using DRABELIO.Commons;
using DRABELIO.Composite;
using DRABELIO.database;
using DRABELIO.enums;
using DRABELIO.database.DRABELIORefDatasetTableAdapters;
using DRABELIO.Projects.Editors;
using DRABELIO.Projects.Entities;
using DRABELIO.Utils;
using DRABELIO.Validation;
using System.Linq;
using DRABELIO.database.DRABELIODataSetTableAdapters;

namespace DRABELIO.Projects
{
    /// <summary>
    /// Interaction logic for WpfHoleLocation.xaml
    /// </summary>
    public partial class WpfHoleLocation
    {
        /// <summary>
        /// Set once in the constructor; the private setter keeps it read-only to bindings and
        /// callers.
        /// </summary>
        public string DialogTitle { get; private set; }
        public int SelectedReportTypeIndex { get; set; }
        public TemplateEntity TemplateEntity { get; set; }
        public DRABELIORefDataset.REF_HoleCollarSurveyInstrumentsDataTable RefHoleCollarSurveyInstrumentsDataTable { get; set; }

        /// <summary>
        /// Reads straight through to the entity, so the command CanExecute checks always see its
        /// current dirty state.
        /// </summary>
        public bool IsDirty
        {
            get { return TemplateEntity.IsDirty; }
        }

        /// <summary>
        /// Controls that currently report a binding validation error. ValidationError adds a sender
        /// at most once, and either binding-update handler removes it. IsValid fails while this
        /// list has any entry, even if Validator passes.
        /// </summary>
        private List<object> IsInvalidElements = new List<object>();
        public DRABELIODataSet.DataColumnsDataTable DataColumns { get; set; }
        /// <summary>
        /// Holds only rows whose IsNew is false. It is reloaded in UpdateData and after the
        /// drilling-data dialog closes with a true result.
        /// </summary>
        public List<DRABELIODataSet.DrillingMethodsRow> DrillingMethods { get; set; }

        /// <summary>
        /// The tree node this view edits; the creation commands add their children to it, and its
        /// TemplateEntity is the same object as the TemplateEntity property.
        /// </summary>
        private readonly DrabelioHoleLocation _drabelioHoleLocation;
        /// <summary>
        /// Stays false until the constructor's last line, so selection changes raised while the
        /// XAML loads do not clear the stored "other" instrument text.
        /// </summary>
        private readonly bool _started;

        /// <summary>
        /// True when the chosen instrument name contains "OTHER" in any letter case, because the
        /// name is upper-cased before the check.
        /// </summary>
        public bool HoleColorOther
        {
            get { return (bool)GetValue(HoleColorOtherProperty); }
            set { SetValue(HoleColorOtherProperty, value); }
        }

        /// <summary>
        /// Toggled opposite to FileNameVisibility: save, cancel and the constructor show the plain
        /// name, and EditFileNameExecuted shows the editor.
        /// </summary>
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
        /// Backing store for HoleColorOther, registered with a default of false until UpdateData or
        /// a selection change sets it.
        /// </summary>
        public static readonly DependencyProperty HoleColorOtherProperty =
            DependencyProperty.Register("HoleColorOther", typeof (bool), typeof (WpfHoleLocation),
                new PropertyMetadata(false));
        /// <summary>
        /// The Hidden defaults of both visibility properties are replaced in the constructor with
        /// Visible for the name and Collapsed for the editor.
        /// </summary>
        public static readonly DependencyProperty FileNameEditorVisibilityProperty =
            DependencyProperty.Register("FileNameEditorVisibility", typeof(Visibility), typeof(WpfHoleLocation),
                new PropertyMetadata(Visibility.Hidden));

        public static readonly DependencyProperty FileNameVisibilityProperty =
            DependencyProperty.Register("FileNameVisibility", typeof(Visibility), typeof(WpfHoleLocation),
                new PropertyMetadata(Visibility.Hidden));

        /// <summary>
        /// The routed commands get their handlers in CommandBinding; the relay commands carry their
        /// handlers directly and are created enabled.
        /// </summary>
        public RoutedCommand SaveTemplateCommand { get; set; }
        public RoutedCommand CancelTemplateCommand { get; set; }
        public RelayCommand ImportDataCommand { get; set; }
        public RoutedCommand NewSurveyCommand { get; set; }
        public RoutedCommand NewGeoChemistryCommand { get; set; }
        public RoutedCommand NewGeologicalLogCommand { get; set; }
        public RelayCommand EditFileNameCommand { get; set; }
        public RelayCommand EditDrillingDataCommand { get; set; }
        public RoutedCommand BackCommand { get; set; }

        private static readonly ILog Log = LogManager.GetLogger(typeof(WpfHoleLocation));


        /// <summary>
        /// The commands and data are set up before InitializeComponent, so they already exist when
        /// the XAML is loaded; the validation rule is wired afterwards because it needs the named
        /// control that the XAML creates.
        /// </summary>
        public WpfHoleLocation(DrabelioHoleLocation drabelioHoleLocation)
        {
            TemplateEntity = drabelioHoleLocation.TemplateEntity;
            _drabelioHoleLocation = drabelioHoleLocation;

            DialogTitle = "Hole Location";

            FileNameVisibility = Visibility.Visible;
            FileNameEditorVisibility = Visibility.Collapsed;

            SaveTemplateCommand = new RoutedCommand();
            CancelTemplateCommand = new RoutedCommand();
            ImportDataCommand = new RelayCommand(ImportDataExecuted) { IsEnabled = true };
            NewSurveyCommand = new RoutedCommand();
            NewGeoChemistryCommand = new RoutedCommand();
            NewGeologicalLogCommand = new RoutedCommand();
            EditFileNameCommand = new RelayCommand(EditFileNameExecuted) { IsEnabled = true };
            EditDrillingDataCommand = new RelayCommand(EditDrillingData) { IsEnabled = true };
            BackCommand = new RoutedCommand();

            CommandBinding();

            UpdateData();

            InitializeComponent();

            // Hands the XAML-declared regex rule the "other value" text box. The type test runs
            // first, so a resource of another type or a missing one leaves the rule unchanged.
            var rule = Resources["_otherValidationRule"];

            if (rule is RegexValidationRule)
            {
                var otherValidationRule = rule as RegexValidationRule;
                if (otherValidationRule != null)
                    otherValidationRule.ParentControl = _txtOtherValue;
            }

            // Stores the first validity result on the entity without the instrument and error-list
            // checks that IsValid adds.
            TemplateEntity.IsValid = Validator.IsValid(this);

            // Expands this node in the tree; _started is set last so the constructor's own work is
            // not treated as user changes.
            _drabelioHoleLocation.IsExpanded = true;
            _started = true;
        }

        /// <summary>
        /// Loads the instrument list, this template's data columns and its saved drilling methods.
        /// Any exception is logged and swallowed, so the properties filled before the failure keep
        /// their new values and the ones after it keep their old ones.
        /// </summary>
        private void UpdateData()
        {
            using (var instrumentsTableAdapter = new REF_HoleCollarSurveyInstrumentsTableAdapter())
            {
                try
                {
                    RefHoleCollarSurveyInstrumentsDataTable = new DRABELIORefDataset.REF_HoleCollarSurveyInstrumentsDataTable();
                    instrumentsTableAdapter.Fill(RefHoleCollarSurveyInstrumentsDataTable);

                    // A null HoleCollarSurveyInstrument throws here; the catch logs it, and
                    // DataColumns and DrillingMethods are then not reloaded.
                    HoleColorOther = TemplateEntity.HoleCollarSurveyInstrument.ToUpper().Contains("OTHER");

                    using (var dataColumnsTableAdapter = new DataColumnsTableAdapter())
                    {
                        DataColumns = new DRABELIODataSet.DataColumnsDataTable();
                        // The template type id is cast to short for the adapter's parameter.
                        dataColumnsTableAdapter.FillByTemplateIdAndTemplateTypeId(DataColumns, TemplateEntity.TemplateId,
                            (short)TemplateEntity.TemplateTypeId);

                    }

                    using (var drillingMethodsTableAdapter = new DrillingMethodsTableAdapter())
                    {
                        // Drops rows still flagged IsNew, so only stored drilling methods reach
                        // the grid.
                        DrillingMethods = drillingMethodsTableAdapter.GetDataByTemplateIdAndTemplateTypeId(TemplateEntity.TemplateId, (short)TemplateEntity.TemplateTypeId)
                                .Where(p => p.IsNew == false).ToList();
                    }
                }
                catch (Exception ex)
                {
                    Log.Error(ex.Message, ex);
                }

            }
        }

        /// <summary>
        /// The three creation commands are enabled only when the form is valid and has no unsaved
        /// changes, so a child record cannot be created while edits are pending. Back is always
        /// enabled.
        /// </summary>
        private void CommandBinding()
        {
            CommandBindings.Add(new CommandBinding(SaveTemplateCommand, ExecutedSaveReport, CanSave));
            CommandBindings.Add(new CommandBinding(CancelTemplateCommand, ExecutedCancelReport, CanCancel));
            CommandBindings.Add(new CommandBinding(NewSurveyCommand, NewDrillingFileExecuted, (p, e) =>
            {
                e.CanExecute = IsValid() && !IsDirty;
            }));
            CommandBindings.Add(new CommandBinding(NewGeoChemistryCommand, NewSurfaceAnalysisExecuted, (p, e) =>
            {
                e.CanExecute = IsValid() && !IsDirty;
            }));
            CommandBindings.Add(new CommandBinding(NewGeologicalLogCommand, NewGeologicalLogCommandExecuted, (p, e) =>
            {
                e.CanExecute = IsValid() && !IsDirty;
            }));

            CommandBindings.Add(new CommandBinding(BackCommand, ExecutedBackCommand, (p, e) =>
            {
                e.CanExecute = true;
            }));
        }


        /// <summary>
        /// Besides returning the result, this writes it to the node's TemplateEntity.IsValid, and
        /// it runs on every CanExecute check. For example, if Validator passes but the instrument
        /// is still "Please Select", or one control is still in the error list, the result is
        /// false.
        /// </summary>
        public bool IsValid()
        {
            var isValid = Validator.IsValid(this);

            if (isValid)
            {
                isValid = TemplateEntity.HoleCollarSurveyInstrument != "Please Select" && IsInvalidElements.Count == 0;
            }
            _drabelioHoleLocation.TemplateEntity.IsValid = isValid;
            return isValid;
        }

        /// <summary>
        /// Runs the save handler directly with null arguments; it skips the CanSave check, and the
        /// handler does not read its arguments.
        /// </summary>
        public void Save()
        {
            ExecutedSaveReport(this, null);
        }

        #region control events

        /// <summary>
        /// Only Added actions are recorded; Removed actions are ignored, because a control leaves
        /// the list through the binding-update handlers instead.
        /// </summary>
        private void ValidationError(object sender, ValidationErrorEventArgs e)
        {
            if (e.Action == ValidationErrorEventAction.Added && !IsInvalidElements.Contains(sender))
                IsInvalidElements.Add(sender);
        }

        /// <summary>
        /// Any value transfer to the control removes it from the error list; the next failed
        /// validation puts it back.
        /// </summary>
        private void TextBoxBindingTargetUpdated(object sender, DataTransferEventArgs e)
        {
            if (IsInvalidElements.Contains(sender))
                IsInvalidElements.Remove(sender);
        }
        /// <summary>
        /// Same as the target handler, but for transfers from the control to its source.
        /// </summary>
        private void TxtBoxBindingSourceUpdated(object sender, DataTransferEventArgs e)
        {
            if (IsInvalidElements.Contains(sender))
                IsInvalidElements.Remove(sender);
        }


        /// <summary>
        /// HoleColorOther is recomputed only once the named text box exists, because this event can
        /// fire while the XAML is still loading.
        /// </summary>
        private void CmboCollarInstrumentsSelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            if (_txtOtherValue != null)
                HoleColorOther = TemplateEntity.HoleCollarSurveyInstrument.ToUpper().Contains("OTHER");

            // After start-up, choosing an instrument without "OTHER" in its name clears the stored
            // other text, so no stale value is kept with a standard instrument.
            if (_started && !TemplateEntity.HoleCollarSurveyInstrument.ToUpper().Contains("OTHER"))
                TemplateEntity.HoleCollarSurveyInstrumentOther = string.Empty;
        }




        private void TextBoxChanged(object sender, TextChangedEventArgs e)
        {

        }
        #endregion

        #region Events


        /// <summary>
        /// The &amp;&amp; evaluates IsDirty first, so IsValid, and its write to the entity, run
        /// only when there are unsaved changes.
        /// </summary>
        private void CanSave(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = TemplateEntity.IsDirty && IsValid();

        }

        private void CanCancel(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = TemplateEntity.IsDirty;

        }

        /// <summary>
        /// Commits the entity's changes and returns the file name to its read-only display.
        /// </summary>
        private void ExecutedSaveReport(object sender, ExecutedRoutedEventArgs e)
        {
            TemplateEntity.Commit();
            FileNameVisibility = Visibility.Visible;
            FileNameEditorVisibility = Visibility.Collapsed;

        }
        /// <summary>
        /// Dirty is cleared explicitly after Cancel, which makes Save and Cancel unavailable again
        /// and re-enables the creation commands when the form is valid.
        /// </summary>
        private void ExecutedCancelReport(object sender, ExecutedRoutedEventArgs e)
        {
            TemplateEntity.Cancel();
            TemplateEntity.IsDirty = false;
            FileNameVisibility = Visibility.Visible;
            FileNameEditorVisibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Opens the column selector as a modal dialog owned by the main window, passing the
        /// report, project and template file. On a true result the data is reloaded, and the grid
        /// binding is refreshed by hand because the auto-property DataColumns raises no change
        /// notification when it is replaced.
        /// </summary>
        private void ImportDataExecuted(object obj)
        {
            try
            {
                var columnSelector = new WpfDrabelioColumnSelector(_drabelioHoleLocation.TemplateEntity.ReportId,
                    _drabelioHoleLocation.TemplateEntity.ProjectId, TemplateEntity.TemplateFilesRow)
                {
                    Owner = DrabelioEnvironment.Instance.MainWindow
                };
                if ((bool) columnSelector.ShowDialog())
                {
                    UpdateData();
                    _dgImportedData.GetBindingExpression(ItemsControl.ItemsSourceProperty).UpdateTarget();
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex.Message, ex);
            }
        }

        #endregion

        /// <summary>
        /// Adds a downhole survey under this hole and keeps the node expanded so the new child is
        /// visible.
        /// </summary>
        private void NewDrillingFileExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            AddNewDownholeSurvey(_drabelioHoleLocation);
            _drabelioHoleLocation.IsExpanded = true;
        }

        /// <summary>
        /// Same pattern as the survey command, but adds a downhole analysis.
        /// </summary>
        private void NewSurfaceAnalysisExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            AddDownholeAnalysis(_drabelioHoleLocation);
            _drabelioHoleLocation.IsExpanded = true;
        }

        /// <summary>
        /// Same pattern, but adds a geological log.
        /// </summary>
        private void NewGeologicalLogCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            AddGeologicalLog(_drabelioHoleLocation);
            _drabelioHoleLocation.IsExpanded = true;
        }

        /// <summary>
        /// Static, so callers need only the tree node. The steps are: build a unique file name,
        /// insert the template-file row and the survey row under new ids, reload the survey rows
        /// for this hole, and add the new row as a selected, expanded child. Any exception, such as
        /// Substring on an empty ReportNameDesc, is logged and swallowed; since that throws before
        /// any insert, nothing is written.
        /// </summary>
        public static void
            AddNewDownholeSurvey
            (DrabelioHoleLocation drabelioHoleLocation)
        {
            using (var tableAdapter =
                new DrillholeLocationDownholSurveyTableAdapter())

            using (var filesTableAdapter =
                new TemplateFilesTableAdapter())
            {
                try
                {
                    tableAdapter.GetMaxId();

                    // The survey id is also used as the template id of its template-file row,
                    // which links the two rows.
                    var surveyId =
                        DrabelioCommonUtils.GetNewId();
                    var templateFileId =
                        DrabelioCommonUtils.GetNewId();
                    // Kept when no open project matches; in that case the name gets neither the
                    // uniqueness suffix nor ".txt".
                    string fileName = "TEMP_FILE_NAME";
                    var project =
                        DrabelioEnvironment.Instance.MainWindow.
                        ProjectItems
                            .FirstOrDefault(
                            proj =>
                            proj.ProjectEntity.
                                ProjectId ==
                            drabelioHoleLocation.TemplateEntity.ProjectId);

                    if (project != null)
                    {
                        // Built from project code, "_", state code, the survey template code, the
                        // character 4 (appended as text because the left side is already a
                        // string), "_SURV", the report's end year and the first character of
                        // ReportNameDesc.
                        fileName = project.ProjectEntity.ProjectCode + "_" +
                                   project.ProjectEntity.StateCode +
                                   DrabelioConstants.TemplateCodes[(int) DrabelioTemplateTypes.DownholeSurvey] + 4 +
                                   "_SURV" + drabelioHoleLocation.ReportEntity.EndDate.Year +
                                   drabelioHoleLocation.ReportEntity.ReportNameDesc.Substring(0, 1);

                        // Appends _1, _2, … until no existing survey has the same name without its
                        // extension. For example, if base and base_1 are taken, the result is
                        // base_2, then base_2.txt.
                        var count = 0;
                        var baseFileName = fileName;
                        while (drabelioHoleLocation.DownholeSurveys.FirstOrDefault(
                            x => Path.GetFileNameWithoutExtension(x.DownholesurveyEntity.FileName) == fileName) != null)
                        {
                            fileName = baseFileName + "_" + (++count);
                        }

                        fileName += ".txt";
                    }

                    // The file row is inserted with a numeric argument of 0, a null, -1 and the
                    // survey type id, and with the survey id as its template id.
                    filesTableAdapter.Insert(templateFileId, surveyId, fileName, 0, null, -1,
                        (int)DrabelioTemplateTypes.DownholeSurvey);

                    tableAdapter.Insert(surveyId, drabelioHoleLocation.TemplateEntity.TemplateId,
                        drabelioHoleLocation.TemplateEntity.ReportId, fileName, "");
                    // Reloads all surveys for this hole and picks the new one by id; if it is not
                    // found, no node is added.
                    var dt = tableAdapter.GetDataByDrillHoleId(drabelioHoleLocation.TemplateEntity.TemplateId);
                    var row = dt.FindByID(surveyId);
                    if (row != null)
                    {
                        // The matching file row is found by the survey id and type and then by its
                        // own new id, and passed with the survey row so the node gets both.
                        var survey =
                            drabelioHoleLocation.
                                AddDownholeSurvey(row,
                                    filesTableAdapter.
                                        GetDataByTemplateIdAndTemplateTypeId(surveyId, (int)DrabelioTemplateTypes.DownholeSurvey)
                                        .FindByID(templateFileId));

                        // Selecting and expanding the new node brings it into view; it is then
                        // flagged as new and dirty.
                        survey.IsSelected = true;

                        survey.IsExpanded = true;

                        survey.DownholesurveyEntity.IsNew = true;
                        survey.DownholesurveyEntity.IsDirty = true;
                    }
                }
                catch (Exception ex)
                {
                    Log.Error(ex.Message, ex);
                }
            }
        }

        /// <summary>
        /// Follows the same steps as the survey method, but creates two file rows under one
        /// analysis id: the data file and a QAQC file. The project comes from GetProject using the
        /// report's project id, and both names stay empty when it is not found.
        /// </summary>
        public static void AddDownholeAnalysis(DrabelioHoleLocation drabelioHoleLocation)
        {
            using (var tableAdapter = new DrillHoleSurfaceAnalysisTableAdapter())
            using (var filesTableAdapter = new TemplateFilesTableAdapter())
            {
                try
                {
                    tableAdapter.GetMaxId();

                    var id = DrabelioCommonUtils.GetNewId();
                    var templateFileId = DrabelioCommonUtils.GetNewId();
                    var qaqcTemplateFileId = DrabelioCommonUtils.GetNewId();
                    var fileName = string.Empty;
                    var qaqcFileName = string.Empty;
                    var project = DrabelioEnvironment.Instance.GetProject(drabelioHoleLocation.ReportEntity.ProjectId);
                    if (project != null)
                    {
                        fileName = project.ProjectEntity.ProjectCode + "_" + project.ProjectEntity.StateCode +
                                   DrabelioConstants.TemplateCodes[(int) DrabelioTemplateTypes.DownholeAnalysis]
                                   + 4 + "_ASS" + drabelioHoleLocation.ReportEntity.EndDate.Year +
                                   drabelioHoleLocation.ReportEntity.ReportNameDesc.Substring(0, 1);

                         // The QAQC name follows the data-file pattern with the QA template code
                         // and "_DQAQC" in place of "_ASS".
                         qaqcFileName = project.ProjectEntity.ProjectCode + "_" + project.ProjectEntity.StateCode +
                                   DrabelioConstants.TemplateCodes[(int) DrabelioTemplateTypes.DSurfaceAnalysisQa]
                                   + 4 + "_DQAQC" + drabelioHoleLocation.ReportEntity.EndDate.Year +
                                   drabelioHoleLocation.ReportEntity.ReportNameDesc.Substring(0, 1);
                        
                        var count = 0;
                        var baseFileName = fileName;

                        while (drabelioHoleLocation.DownholeSurfaceAnalysis.FirstOrDefault(
                            x => Path.GetFileNameWithoutExtension(x.DownholeSurfaceEntity.FileName) == fileName) != null)
                        {
                            fileName = baseFileName + "_" + (++count);
                        }

                        // The counter is reset so the QAQC name gets its own suffix, checked
                        // against existing QaFileName values rather than data file names.
                        count = 0;
                        var baseQaqcFileName = qaqcFileName;

                        while (drabelioHoleLocation.DownholeSurfaceAnalysis.FirstOrDefault(
                            x => Path.GetFileNameWithoutExtension(x.DownholeSurfaceEntity.QaFileName) == qaqcFileName) != null)
                        {
                            qaqcFileName = baseQaqcFileName + "_" + (++count);
                        }

                        fileName += ".txt";
                        qaqcFileName += ".txt";
                    }

                    // The analysis row is inserted before its two file rows, with empty strings
                    // and false for its other columns.
                    tableAdapter.Insert(id, drabelioHoleLocation.TemplateEntity.TemplateId, "", "", false);

                    filesTableAdapter.Insert(templateFileId, id, fileName, 0, null, -1,
                        (int)DrabelioTemplateTypes.DownholeAnalysis);

                    filesTableAdapter.Insert(qaqcTemplateFileId, id, qaqcFileName, 0, null, -1,
                        (int) DrabelioTemplateTypes.DSurfaceAnalysisQa);

                    var dt = tableAdapter.GetDataByDrillHoleId(drabelioHoleLocation.TemplateEntity.TemplateId);
                    var row = dt.FindByID(id);
                    if (row != null)
                    {
                        // Both file rows are looked up by the analysis id and their own type
                        // before the node is built. Unlike the other two methods, only IsNew is
                        // set here, not IsDirty.
                        var analysis =
                            drabelioHoleLocation.
                                AddDownholeAnalysis(row,
                                    filesTableAdapter.
                                        GetDataByTemplateIdAndTemplateTypeId(id, (int)DrabelioTemplateTypes.DownholeAnalysis).
                                        FindByID(templateFileId), filesTableAdapter.GetDataByTemplateIdAndTemplateTypeId(id, (int)DrabelioTemplateTypes.DSurfaceAnalysisQa)
                                        .FindByID(qaqcTemplateFileId));
                        analysis.IsSelected = true;
                        analysis.IsExpanded = true;
                        analysis.DownholeSurfaceEntity.IsNew = true;
                    }
                }
                catch (Exception ex)
                {
                    Log.Error(ex.Message, ex);
                }
            }
        }

        /// <summary>
        /// Same steps as the survey method, but the row goes into the report's geological events,
        /// so it is keyed by report id, and it reuses the logging-code file name of any existing
        /// log.
        /// </summary>
        public static void AddGeologicalLog(DrabelioHoleLocation drabelioHoleLocation)
        {
            using (var tableAdapter = new ReportGeologicalEventsTableAdapter())
            using (var filesTableAdapter = new TemplateFilesTableAdapter())
            {
                try
                {
                    tableAdapter.GetMaxId();

                    var id =
                        DrabelioCommonUtils.
                            GetNewId();
                    var templateFileId =
                        DrabelioCommonUtils.
                            GetNewId();
                    string fileName = "TEMP_FILE_NAME";
                    var project =
                        DrabelioEnvironment.Instance.MainWindow.
                            ProjectItems
                            .FirstOrDefault(
                                proj =>
                                proj.ProjectEntity.
                                    ProjectId ==
                                drabelioHoleLocation.TemplateEntity.ProjectId);
                    if (project != null)
                    {
                        fileName = project.ProjectEntity.ProjectCode + "_" +
                                   project.ProjectEntity.StateCode +
                                   DrabelioConstants.TemplateCodes[(int) DrabelioTemplateTypes.GeologicalLog]
                                   + 4 + "_GEO" + drabelioHoleLocation.ReportEntity.EndDate.Year +
                                   drabelioHoleLocation.ReportEntity.ReportNameDesc.Substring(0, 1);
                        // The uniqueness check compares against DhgeFileName of the existing logs,
                        // without extensions.
                        var count = 0;
                        var baseFileName = fileName;
                        while (drabelioHoleLocation.GeologicalLogs.FirstOrDefault(
                            x => Path.GetFileNameWithoutExtension(x.GeologicalLogEntity.DhgeFileName) == fileName) != null)
                        {
                            fileName = baseFileName + "_" + (++count);
                        }

                        fileName += ".txt";
                    }

                    filesTableAdapter.Insert(templateFileId, id, fileName, 0, null, -1,
                        (int) DrabelioTemplateTypes.GeologicalLog);

                    // Empty when no existing log has a logging-code file name; otherwise the first
                    // non-empty one is copied to the new log.
                    var loggingCodeFileName = string.Empty;
                    var log =
                        drabelioHoleLocation.GeologicalLogs.FirstOrDefault(
                            l => !string.IsNullOrEmpty(l.GeologicalLogEntity.LoggoingCodeFileName));//All the Logging Code file name are same.
                    if (log != null)
                        loggingCodeFileName = log.GeologicalLogEntity.LoggoingCodeFileName;
                    // The new event row is stored with the type text "Geology" and false and empty
                    // strings for its remaining columns.
                    tableAdapter.Insert(id, drabelioHoleLocation.ReportEntity.ReportId, "Geology", "",
                        "", loggingCodeFileName, false, string.Empty, string.Empty);

                    // Reloaded by report id, not by hole, because that is how the event row was
                    // inserted.
                    var dt = tableAdapter.GetDataByReportId(drabelioHoleLocation.TemplateEntity.ReportId);
                    var row = dt.FindByID(id);
                    if (row != null)
                    {
                        var newLog =
                            drabelioHoleLocation.
                                AddGelogicalLog(drabelioHoleLocation.TemplateEntity, row,
                                    filesTableAdapter.
                                        GetDataByTemplateIdAndTemplateTypeId(
                                            id,
                                            (int) DrabelioTemplateTypes.GeologicalLog)
                                        .FindByID(templateFileId));
                        newLog.GeologicalLogEntity.IsNew = true;
                        newLog.GeologicalLogEntity.IsDirty = true;
                        newLog.IsSelected = true;
                        newLog.IsExpanded = true;
                    }
                }
                catch (Exception ex)
                {
                    Log.Error(ex.Message, ex);
                }
            }
        }

        #region back command
        /// <summary>
        /// Selects the report node in the tree that matches this hole's report. Nothing happens
        /// when the project is not found or when zero or several children match the report id.
        /// </summary>
        private void ExecutedBackCommand(object sender, ExecutedRoutedEventArgs e)
        {
            var project = DrabelioEnvironment.Instance.GetProject(_drabelioHoleLocation.ReportEntity.ProjectId);
            if (project != null)
            {
                // Only children that are DrabelioReport are kept, so the later cast cannot return
                // null.
                var reports = project.Children.Where(rep => rep is DrabelioReport)
                    .Select(rep => new { rep, report = rep as DrabelioReport })
                    .Where(c => c.report.ReportEntity.ReportId == _drabelioHoleLocation.ReportEntity.ReportId).Select(c => c.rep);

                if (reports.Count() == 1)
                {
                    var report = reports.First() as DrabelioReport;
                    report.IsSelected = true;
                }
            }
        }

        #endregion

        /// <summary>
        /// Switches to the file-name editor; saving or cancelling switches back.
        /// </summary>
        private void EditFileNameExecuted(object obj)
        {
            FileNameEditorVisibility = Visibility.Visible;
            FileNameVisibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Opens the drilling-data editor as a modal dialog owned by the main window. On a true
        /// result it reloads the saved drilling methods with the adapter made before the dialog,
        /// then refreshes the grid by hand because DrillingMethods raises no change notification.
        /// Exceptions are logged and swallowed.
        /// </summary>
        private void EditDrillingData(object obj)
        {
            using (var tableAdapter = new DrillingMethodsTableAdapter())
                try
                {
                    var editDrillingData = new WpfEditDrillingData(TemplateEntity)
                    {
                        Owner = DrabelioEnvironment.Instance.MainWindow
                    };

                    if ((bool)editDrillingData.ShowDialog())
                    {
                         DrillingMethods = tableAdapter.GetDataByTemplateIdAndTemplateTypeId(TemplateEntity.TemplateId, (short)TemplateEntity.TemplateTypeId)
                            .Where(p => p.IsNew == false).ToList();

                        _dgDrillingCodes.GetBindingExpression(ItemsControl.ItemsSourceProperty).UpdateTarget();
                    }
                  
                }
                catch (Exception ex)
                {
                    Log.Error(ex.Message, ex);
                }

        }
    }
}
