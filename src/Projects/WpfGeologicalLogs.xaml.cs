/*
 * Edits one downhole geological event and its log file settings, and keeps the generated file name
 * in step with the chosen event type. The constructor must run in order: it creates the commands
 * before binding them, loads the lookup and column tables, builds the XAML, wires the validators
 * that XAML declares, and only then sets _started so selection handlers start reacting. Validation
 * state is shared through GeologicalLogEntity.IsInvalidElements, which the error and binding
 * handlers keep up to date. Save and Cancel are enabled only while the entity is dirty, and both
 * switch the view back from the file name editor to the read-only name.
 */
#region

using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Markup;
using log4net;
using DRABELIO.Commons;
using DRABELIO.Composite;
using DRABELIO.database;
using DRABELIO.enums;
using DRABELIO.database.DRABELIODataSetTableAdapters;
using DRABELIO.database.DRABELIORefDatasetTableAdapters;
using DRABELIO.Projects.Editors;
using DRABELIO.Projects.Entities;
using DRABELIO.Validation;
using Binding = System.Windows.Data.Binding;
using UserControl = System.Windows.Controls.UserControl;
using Validation = System.Windows.Controls.Validation;

#endregion

namespace DRABELIO.Projects {
    public partial class WpfGeologicalLogs : UserControl {
        
        /// <summary>
        /// One logger for the class; every caught exception here is logged through it and then
        /// swallowed.
        /// </summary>
        private static readonly ILog Log = LogManager.GetLogger(typeof (WpfGeologicalLogs));

        public static readonly DependencyProperty IsGeologyEventProperty =
            DependencyProperty.Register("IsGeologyEvent", typeof (bool), typeof (WpfGeologicalLogs), new PropertyMetadata(default(bool)));

        /// <summary>
        /// Registered default is Hidden; the constructor sets it to Collapsed, so the editor starts
        /// hidden until the edit button is clicked.
        /// </summary>
        public static readonly DependencyProperty FileNameEditorVisibilityProperty =
            DependencyProperty.Register("FileNameEditorVisibility", typeof (Visibility), typeof (WpfGeologicalLogs),
                                        new PropertyMetadata(Visibility.Hidden));

        /// <summary>
        /// Registered default is Hidden; the constructor makes it Visible, the reverse of
        /// FileNameEditorVisibility.
        /// </summary>
        public static readonly DependencyProperty FileNameVisibilityProperty =
            DependencyProperty.Register("FileNameVisibility", typeof (Visibility), typeof (WpfGeologicalLogs), new PropertyMetadata(Visibility.Hidden));

        /// <summary>
        /// Defaults to true, but UpdateDialogData overwrites it from the entity's event type.
        /// </summary>
        public static readonly DependencyProperty OtherEnabledProperty =
            DependencyProperty.Register("OtherEnabled", typeof (bool), typeof (WpfGeologicalLogs),
                                        new PropertyMetadata(true));

        private DrabelioGeologicalLog _drabelioGeologicalLog;

        /// <summary>
        /// False until construction ends, so selection events raised while InitializeComponent sets
        /// up the combo box do not rewrite the file name.
        /// </summary>
        private bool _started;

        public WpfGeologicalLogs(DrabelioGeologicalLog drabelioGeologicalLog) {
            GeologicalLogEntity = drabelioGeologicalLog.GeologicalLogEntity;
            _drabelioGeologicalLog = drabelioGeologicalLog;
            DialogTitle = "Downhole Geological Events Including Geological Logs";
            FileNameVisibility = Visibility.Visible;
            FileNameEditorVisibility = Visibility.Collapsed;

            // The commands must exist before BindCommands, because each CommandBinding captures
            // the command instance it is given.
            SaveReport = new RoutedCommand();
            CancelTemplateCommand = new RoutedCommand();
            ImportDataCommand = new RoutedCommand();
            BackCommand = new RoutedCommand();

            BindCommands();
            LoadStaticData();
            UpdateDialogData();

            InitializeComponent();

            // The resource lookups come after InitializeComponent, which is what creates them; a
            // missing or differently typed resource fails the "is" test and is skipped.
            var resource = Resources["_otherValidationRule"];
            if (resource is RegexValidationRule) {
                var otherValidationRule = resource as RegexValidationRule;
                otherValidationRule.ParentControl = _txtOtherValue;
            }

            // The comparison is exact and case-sensitive, unlike the "OTHER" checks, which
            // upper-case first.
            IsGeologyEvent = GeologicalLogEntity.EventType == "Geology";
            _started = true;
            IsDirty = false;
            // The result is stored on the entity; a log that already passes validation is no
            // longer treated as new.
            GeologicalLogEntity.IsValid = IsValid();
            if (GeologicalLogEntity.IsValid)
                GeologicalLogEntity.IsNew = false;

            resource = Resources["_geoLogValidator"];
            if (resource is GeologFileNameValidatiaon) {
                var validation = resource as GeologFileNameValidatiaon;
                // The validator gets the first hole location of the template's report; with no
                // hole locations the index throws.
                validation.DrabelioHoleLocation =
                    DrabelioEnvironment.Instance.GetReport(
                        DrabelioEnvironment.Instance.GetProject(_drabelioGeologicalLog.TemplateEntity.ProjectId),
                        _drabelioGeologicalLog.TemplateEntity.ReportId).HoleLocations[0];
                validation.TemplateId = _drabelioGeologicalLog.GeologicalLogEntity.TemplateId;
            }
        }

        public string DialogTitle { get; private set; }
        public int SelectedReportTypeIndex { get; set; }
        public bool IsDirty { get; set; }
        public GeologicalLogEntity GeologicalLogEntity { get; set; }
        public DRABELIORefDataset.REF_GeollogicalEventsDataTable GeollogicalEvents { get; set; }
        public DRABELIODataSet.DataColumnsDataTable DataColumns { get; set; }

        public bool IsGeologyEvent {
            get { return (bool) GetValue(IsGeologyEventProperty); }
            set { SetValue(IsGeologyEventProperty, value); }
        }

        public Visibility FileNameEditorVisibility {
            get { return (Visibility) GetValue(FileNameEditorVisibilityProperty); }
            set { SetValue(FileNameEditorVisibilityProperty, value); }
        }

        public Visibility FileNameVisibility {
            get { return (Visibility) GetValue(FileNameVisibilityProperty); }
            set { SetValue(FileNameVisibilityProperty, value); }
        }

        public bool OtherEnabled {
            get { return (bool) GetValue(OtherEnabledProperty); }
            set { SetValue(OtherEnabledProperty, value); }
        }

        public RoutedCommand BackCommand { get; set; }
        public RoutedCommand SaveReport { get; set; }
        public RoutedCommand CancelTemplateCommand { get; set; }
        public RoutedCommand ImportDataCommand { get; set; }

        private void BindCommands() {
            CommandBindings.Add(new CommandBinding(SaveReport, ExecutedSaveReport, CanExecuteSaveReport));
            CommandBindings.Add(new CommandBinding(CancelTemplateCommand, ExecutedCancelTemplateCommand, CanExecuteCancelTemplateCommand));
            // Import and Back are always enabled; Save and Cancel decide case by case.
            CommandBindings.Add(new CommandBinding(ImportDataCommand, ExecutedImportDataCommand, (p, e) => e.CanExecute = true));
            CommandBindings.Add(new CommandBinding(BackCommand, ExecutedBackCommand, (p, e) => e.CanExecute = true));
        }

        public void Save() {
            GeologicalLogEntity.Commit();
        }

        /// <summary>
        /// If the query throws, the error is logged and GeollogicalEvents stays as it was (null on
        /// first load).
        /// </summary>
        private void LoadStaticData() {
            using (var geollogicalEventsAdapter = new REF_GeollogicalEventsTableAdapter()) {
                try {
                    GeollogicalEvents = geollogicalEventsAdapter.GetData();
                }
                catch (Exception ex) {
                    Log.Error(ex.Message, ex);
                }
            }
        }

        private void UpdateDialogData() {
            using (var columnAdapter = new DataColumnsTableAdapter()) {
                try {
                    // A new table is made on each call, so any binding to the old instance must be
                    // refreshed by the caller, as ExecutedImportDataCommand does.
                    DataColumns = new DRABELIODataSet.DataColumnsDataTable();
                    columnAdapter.FillByTemplateIdAndTemplateTypeId(DataColumns, GeologicalLogEntity.TemplateId, (short) DrabelioTemplateTypes.GeologicalLog);
                    // Upper-casing makes the match case-insensitive: "Other rock" and "OTHER" both
                    // enable the Other field. If the fill throws, this line is skipped and
                    // OtherEnabled keeps its value.
                    OtherEnabled = GeologicalLogEntity.EventType.ToUpper().Contains("OTHER");
                }
                catch (Exception ex) {
                    Log.Error(ex.Message, ex);
                }
            }
        }

        public bool IsValid() {
            // The entity's own flag counts only when the control-level validation already passes.
            bool isValid = Validator.IsValid(this);
            if (isValid)
                isValid = GeologicalLogEntity.IsValid;
            return isValid;
        }

        private void TxtOtherValueTextChanged(object sender, TextChangedEventArgs e) {
            var project = DrabelioEnvironment.Instance.GetProject(_drabelioGeologicalLog.TemplateEntity.ProjectId);
            DrabelioReport rpt = null;
            if (project != null)
                rpt = DrabelioEnvironment.Instance.GetReport(project, _drabelioGeologicalLog.TemplateEntity.ReportId);
            if (rpt != null) {
                // Takes up to four upper-cased characters, so "ab" gives "AB" and "Breccia" gives
                // "BREC".
                var eventTyp =
                    GeologicalLogEntity.EventTypeOther.ToUpper().Substring(0, Math.Min(4, GeologicalLogEntity.EventTypeOther.Length));
                // Built as project code, "_", state code, the template code, the literal 4, "_",
                // the event prefix, the report's end year, the first letter of the report name,
                // ".txt"; with code P1, state S, template code T, prefix BREC, year 2020 and name
                // "Annual" this gives P1_ST4_BREC2020A.txt.
                GeologicalLogEntity.DhgeFileName = project.ProjectEntity.ProjectCode + "_" + project.ProjectEntity.StateCode +
                                                   DrabelioConstants.TemplateCodes[(int) DrabelioTemplateTypes.GeologicalLog] +
                                                   4 + "_" + eventTyp + rpt.ReportEntity.EndDate.Year +
                                                   rpt.ReportEntity.ReportNameDesc.Substring(0, 1) + ".txt";
            }
        }

        private void BtnEditFileNameClick(object sender, RoutedEventArgs e) {
            FileNameEditorVisibility = Visibility.Visible;
            FileNameVisibility = Visibility.Collapsed;
        }

        private void CmboGeoglogicalEventsSelectionChanged(object sender, SelectionChangedEventArgs e) {
            var project = DrabelioEnvironment.Instance.GetProject(_drabelioGeologicalLog.TemplateEntity.ProjectId);
            DrabelioReport rpt = null;
            if (project != null)
                rpt = DrabelioEnvironment.Instance.GetReport(project, _drabelioGeologicalLog.TemplateEntity.ReportId);
            // Events that only remove a selection, those raised before construction ends and those
            // with no report found are ignored.
            if (e.AddedItems.Count > 0 && _started && rpt != null) {
                OtherEnabled = GeologicalLogEntity.EventType.ToUpper().Contains("OTHER");
                IsGeologyEvent = GeologicalLogEntity.EventType == "Geology";
                // Water data is kept only for the Geology event type; any other type clears it.
                if (!IsGeologyEvent)
                    GeologicalLogEntity.IsWaterDataIncluded = false;
                if (!GeologicalLogEntity.EventType.ToUpper().Contains("OTHER"))
                    GeologicalLogEntity.EventTypeOther = string.Empty;
                // Unlike the Other handler, this always takes exactly four characters of the
                // entity's EventType, which is read from the entity, not from e.AddedItems.
                var eventTyp = GeologicalLogEntity.EventType.ToUpper().Substring(0, 4);
                GeologicalLogEntity.DhgeFileName = project.ProjectEntity.ProjectCode + "_" + project.ProjectEntity.StateCode +
                                                   DrabelioConstants.TemplateCodes[(int) DrabelioTemplateTypes.GeologicalLog] +
                                                   4 + "_" + eventTyp + rpt.ReportEntity.EndDate.Year +
                                                   rpt.ReportEntity.ReportNameDesc.Substring(0, 1) + ".txt";
            }
        }

        private void ValidationError(object sender, ValidationErrorEventArgs e) {
            // Only additions are tracked and each element is stored once; removals come from the
            // binding-update handlers below.
            if (e.Action == ValidationErrorEventAction.Added && !GeologicalLogEntity.IsInvalidElements.Contains(sender))
                GeologicalLogEntity.IsInvalidElements.Add(sender);
        }

        /// <summary>
        /// A successful transfer to or from the source clears that element from the invalid set,
        /// whichever direction fired.
        /// </summary>
        private void TextBoxBindingTargetUpdated(object sender, DataTransferEventArgs e) {
            if (GeologicalLogEntity.IsInvalidElements.Contains(sender))
                GeologicalLogEntity.IsInvalidElements.Remove(sender);
        }

        private void TxtBoxBindingSourceUpdated(object sender, DataTransferEventArgs e) {
            if (GeologicalLogEntity.IsInvalidElements.Contains(sender))
                GeologicalLogEntity.IsInvalidElements.Remove(sender);
        }

        private void TextBoxChanged(object sender, TextChangedEventArgs e) {
            
        }

        private void CanExecuteSaveReport(object sender, CanExecuteRoutedEventArgs e) {
            // Needs both a valid form and unsaved changes on the entity; WPF requeries this, so it
            // re-runs the validator often.
            e.CanExecute = IsValid() && GeologicalLogEntity.IsDirty;
        }

        private void CanExecuteCancelTemplateCommand(object sender, CanExecuteRoutedEventArgs e) {
            e.CanExecute = GeologicalLogEntity.IsDirty;
        }

        private void ExecutedSaveReport(object sender, ExecutedRoutedEventArgs e) {
            // After committing, the view returns to the read-only file name.
            Save();
            FileNameVisibility = Visibility.Visible;
            FileNameEditorVisibility = Visibility.Collapsed;
        }

        private void ExecutedCancelTemplateCommand(object sender, ExecutedRoutedEventArgs e) {
            GeologicalLogEntity.Cancel();
            // Dirty is cleared explicitly after Cancel so the Save and Cancel commands disable
            // again.
            GeologicalLogEntity.IsDirty = false;
            FileNameVisibility = Visibility.Visible;
            FileNameEditorVisibility = Visibility.Collapsed;
        }

        private void ExecutedImportDataCommand(object sender, ExecutedRoutedEventArgs e) {
            try {
                var columnSelect = new WpfDrabelioColumnSelector(_drabelioGeologicalLog.TemplateEntity.ReportId,
                                                            _drabelioGeologicalLog.TemplateEntity.ProjectId, GeologicalLogEntity.TemplateFilesRow) {
                                                                Owner = DrabelioEnvironment.Instance.MainWindow
                                                            };

                var result = columnSelect.ShowDialog();
                // ShowDialog returns a nullable bool; only an explicit true (the user confirmed)
                // triggers a reload.
                if (result != null && (bool) result) {
                    // UpdateDialogData swaps in a new DataColumns table without change
                    // notification, so the grid's ItemsSource binding is pushed to the target by
                    // hand.
                    UpdateDialogData();
                    _dgImportedData.GetBindingExpression(ItemsControl.ItemsSourceProperty).UpdateTarget();
                }
            }
            catch (Exception ex) {
                Log.Error(ex.Message, ex);
            }
        }

        private void ExecutedBackCommand(object sender, ExecutedRoutedEventArgs e) {
            // Returns to the hole list by selecting the hole location whose template matches this
            // log's template.
            var project = DrabelioEnvironment.Instance.GetProject(_drabelioGeologicalLog.TemplateEntity.ProjectId);
            if (project != null) {
                // Each child is cast with "as"; a child that is not an DrabelioReport gives null and
                // reaching ReportEntity on it throws.
                var reports = project.Children
                                     .Select(m => new {m, r = m as DrabelioReport})
                                     .Where(c => c.r.ReportEntity.ReportId == _drabelioGeologicalLog.TemplateEntity.ReportId)
                                     .Select(c => c.r);
                // The query is deferred, so Count and First each run it over the children again.
                if (reports.Count() > 0) {
                    var rpt = reports.First();
                    if (rpt != null) {
                        var hole =
                            rpt.HoleLocations.FirstOrDefault(p => p.TemplateEntity.TemplateId == _drabelioGeologicalLog.TemplateEntity.TemplateId);
                        if (hole != null)
                            hole.IsSelected = true;
                    }
                }
            }
        }
    }
}
