/*
 * Shows one project's details for editing, keeping the project entity in the data context in step
 * with reference tables of projections, coordinate systems, zones and vertical datums, plus a
 * static datum list. The constructor loads those tables and finds each of the project's codes as a
 * row index before the XAML is built. Later, combo selection handlers write the chosen rows' codes
 * back to the entity; for the datum and coordinate system combos they first pick default
 * projection and zone rows. Validity is recomputed on each Save and new-report command query from
 * those indices, the entity's own checks, the holders, the maps and a list of controls that
 * reported errors. The _started flag keeps selection events from rewriting codes while the page is
 * being built or reset.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using log4net;
using DRABELIO.Commands;
using DRABELIO.Commons;
using DRABELIO.database;
using DRABELIO.database.DRABELIODataSetTableAdapters;
using DRABELIO.database.DRABELIORefDatasetTableAdapters;
using DRABELIO.Dlg;
using DRABELIO.Projects.Editors;
using DRABELIO.Projects.Entities;
using DRABELIO.Validation;
using DRABELIO.enums;

namespace DRABELIO.Projects
{
    /// <summary>
    /// Interaction logic for WpfProjectDetails.xaml
    /// </summary>
    public partial class WpfProjectDetails : System.Windows.Controls.UserControl
    {
        #region Constructor
        /// <summary>
        /// The order of steps matters: the data context must be set before UpdateObjects, which
        /// reads it through ViewModel. The tables and plain index properties must also be filled
        /// before InitializeComponent builds the bindings that read them.
        /// </summary>
        public WpfProjectDetails(ProjectEntity proj)
        {
            // The relay commands are created before InitializeComponent because these properties
            // send no change notice, so bindings made earlier would not see later values.
            EditHolders = new RelayCommand(EditHoldersExecuted) { IsEnabled = true };
            EditMaps = new RelayCommand(EditMapsExecuted) { IsEnabled = true };
            DialogTitle = "Project Details";
            this.DataContext = proj;
            UpdateObjects();
            CommandSave = new RoutedCommand();
            CommandCancel = new RoutedCommand();
            CommandCreateNewReport = new RoutedCommand();
            AddCommandBindings();
            InitializeComponent();
            // get the project name validator
            var projValidator = Resources["_projectValidator"];
            // The resource exists only after InitializeComponent has loaded the XAML, which is why
            // this step follows it; a resource of another type is left alone.
            if (projValidator is ProjectNameValidator)
            {
                var projectNameValidator = projValidator as ProjectNameValidator;
                // pick up to date values
                projectNameValidator.ProjectId = ViewModel.ProjectId;
            }
            // Sets ViewModel.IsValid and the map border colour once before any command query; for
            // a project id of 0 the reference tables are null, so the result is false.
            ViewModel.IsValid = IsValid();
            // Set last so that selection events raised while the XAML was loading were ignored by
            // ComboBoxSelectionChanged and skipped the datum-based defaults in
            // UpdateCoordinateSystems.
            _started = true;
        }

        /// <summary>
        /// Binds each routed command to its execute and can-execute handlers on this control, so
        /// elements inside it that use these commands are enabled from the can-execute results.
        /// </summary>
        private void AddCommandBindings()
        {
            this.CommandBindings.Add(new CommandBinding(CommandSave, ExecutedSave, CanExecuteSave));
            this.CommandBindings.Add(new CommandBinding(CommandCancel, ExecutedCancel, CanExecuteCancel));
            this.CommandBindings.Add(new CommandBinding(CommandCreateNewReport, ExecuteCreateNewReport, CanExecuteCreateNewReport));
        }

        ~WpfProjectDetails()
        {
            _drabelioDataset.Dispose();
            _drabelioDataset = null;
        }
        #endregion Constructor

        #region Properties
        /// <summary>
        /// Flag to show that the dataset has modified
        /// </summary>
        public bool IsDirty
        {
            get
            {
                // Reads straight from the entity, so dialogs, validation errors and commits that
                // change the entity's flag are seen here at once.
                return this.ViewModel.IsDirty;
            }
        }
        /// <summary>
        /// Dialog title
        /// </summary>
        public string DialogTitle { get; private set; }


        private static readonly ILog Log = LogManager.GetLogger(typeof(WpfProjectDetails));

        /// <summary>
        /// Reference zones dataset
        /// </summary>
        public database.DRABELIORefDataset.REF_ZonesDataTable RefZones { get; set; }

        /// <summary>
        /// Reference projections dataset
        /// </summary>
        public database.DRABELIORefDataset.REF_ProjectionsDataTable RefProjections { get; set; }

        /// <summary>
        /// Reference coordinate system dataset
        /// </summary>
        public database.DRABELIORefDataset.REF_CoordSysDataTable RefCoordinateSystem { get; set; }

        /// <summary>
        /// reference vertical datums
        /// </summary>
        public database.DRABELIORefDataset.REF_VertDatumsDataTable RefVerticalDatum { get; set; }

        /// <summary>
        /// Colour of the maps area border. IsValid turns it red when no map has scale 100 or 25,
        /// and gray when one does; it is only updated when all other checks pass, so otherwise it
        /// keeps its last colour.
        /// </summary>
        public static readonly DependencyProperty MapBorderBrushProperty =
            DependencyProperty.Register("MapBorderBrush", typeof(Brush), typeof(WpfProjectDetails),
                                        new PropertyMetadata(Brushes.Gray));

        public Brush MapBorderBrush
        {
            get { return (Brush)GetValue(MapBorderBrushProperty); }
            set { SetValue(MapBorderBrushProperty, value); }
        }
        /// <summary>
        /// Determines whether projection value is enabled
        /// </summary>
        public static readonly DependencyProperty IsProjectionEnabledProperty =
            DependencyProperty.Register("IsProjectionEnabled", typeof(bool), typeof(WpfProjectDetails), new PropertyMetadata(true));

        /// <summary>
        /// Cleared by UpdateCoordinateSystems for a geographic coordinate system and set for a
        /// projected one; any other system leaves it as it was.
        /// </summary>
        public bool IsProjectionEnabled
        {
            get { return (bool)GetValue(IsProjectionEnabledProperty); }
            set { SetValue(IsProjectionEnabledProperty, value); }
        }
        
        /// <summary>
        /// These indices give the position of the project's codes in the datum list and the
        /// reference tables. UpdateObjects sets them by search and the combos' bindings read them;
        /// an index equals the table's row count when no row matches.
        /// </summary>
        public int SelectedDatumIndex { get; set; }

        public int SelectedCoordinateSystemIndex { get; set; }

        public int SelectedProjectionIndex { get; set; }

        public int SelectedZoneIndex { get; set; }

        public int SelectedVerticalDatum { get; set; }

        public RelayCommand EditHolders { get; set; }

        public RelayCommand EditMaps { get; set; }

        public RoutedCommand CommandSave { get; set; }

        public RoutedCommand CommandCancel { get; set; }

        public RoutedCommand CommandCreateNewReport { get; set; }

        /// <summary>
        /// The entity in the data context; the cast throws if the context is set to another type.
        /// </summary>
        public ProjectEntity ViewModel
        {
            get { return (ProjectEntity)this.DataContext; }
        }

        #endregion Properties

        private DRABELIODataSet _drabelioDataset = new DRABELIODataSet();
        /// <summary>
        /// Controls that raised a validation error through ValidationError; each appears once and
        /// is removed when its binding next transfers a value. A non-empty list makes IsValid
        /// false.
        /// </summary>
        private List<object> IsInvalidElements = new List<object> ();

        /// <summary>
        /// Reloads the reference tables and recomputes each index from the entity's current codes,
        /// serving both the constructor and Cancel. Each loop stops at the first matching row, or
        /// at the row count when none matches: a code absent from a three-row table gives 3, which
        /// IsValid rejects and ComboBoxSelectionChanged skips. An exception is logged and stops
        /// loading, leaving later tables as they were; the finally block disposes each adapter
        /// created, even on the early return.
        /// </summary>
        private void UpdateObjects()
        {
            QueriesTableAdapter queriesTableAdapter = null;
            ProjectHoldersTableAdapter projHoldersTableAdapter = null;
            REF_ProjectionsTableAdapter refProjTableAdapter = null;
            REF_CoordSysTableAdapter refCoordSysTableAdapter = null;
            REF_ZonesTableAdapter refZonesTableAdapter = null;
            REF_VertDatumsTableAdapter refVertDatumTableAdapter = null;

            try
            {
                queriesTableAdapter = new QueriesTableAdapter();
                // The environment's current project id is set before the zero check, so new
                // projects update it too; id 0 then returns with nothing loaded.
                DrabelioEnvironment.Instance.ProjectsProjectId = ViewModel.ProjectId;
                if (ViewModel.ProjectId == 0)
                    return;

                projHoldersTableAdapter = new ProjectHoldersTableAdapter();
                DRABELIODataSet.ProjectHoldersDataTable projectHolders = projHoldersTableAdapter.GetDataByProjectId(ViewModel.ProjectId);
                ViewModel.ProjectHoldersList.Value = projectHolders;
                ViewModel.UpdateProjectHolder();

                // The datum index is searched in the static DrabelioComboboxArrays.Datums list,
                // not in a loaded table.
                for (SelectedDatumIndex = 0; SelectedDatumIndex < DrabelioComboboxArrays.Datums.Count; ++SelectedDatumIndex)
                    if (DrabelioComboboxArrays.Datums[SelectedDatumIndex].DatumCode == ViewModel.DatumCode) break;

                refProjTableAdapter = new REF_ProjectionsTableAdapter();
                RefProjections = new database.DRABELIORefDataset.REF_ProjectionsDataTable();
                refProjTableAdapter.Fill (RefProjections);
                for (SelectedProjectionIndex = 0; SelectedProjectionIndex < RefProjections.Count; ++SelectedProjectionIndex)
                    if (RefProjections[SelectedProjectionIndex].ProjectionCode == ViewModel.ProjectionCode) break;

                refCoordSysTableAdapter = new REF_CoordSysTableAdapter();
                RefCoordinateSystem = new database.DRABELIORefDataset.REF_CoordSysDataTable();
                refCoordSysTableAdapter.Fill (RefCoordinateSystem);
                for (SelectedCoordinateSystemIndex = 0; SelectedCoordinateSystemIndex < RefCoordinateSystem.Count; ++SelectedCoordinateSystemIndex)
                    if (RefCoordinateSystem[SelectedCoordinateSystemIndex].CoordsysCode == ViewModel.CoordSysCode) break;


                refZonesTableAdapter = new REF_ZonesTableAdapter();
                RefZones = new database.DRABELIORefDataset.REF_ZonesDataTable();
                refZonesTableAdapter.Fill(RefZones);

                for (SelectedZoneIndex = 0; SelectedZoneIndex < RefZones.Count; ++SelectedZoneIndex)
                    if (RefZones[SelectedZoneIndex].ZoneCode == ViewModel.ZoneCode) break;

                refVertDatumTableAdapter = new REF_VertDatumsTableAdapter();
                RefVerticalDatum = new database.DRABELIORefDataset.REF_VertDatumsDataTable();
                refVertDatumTableAdapter.Fill (RefVerticalDatum);
                for (SelectedVerticalDatum = 0; SelectedVerticalDatum < RefVerticalDatum.Count; ++SelectedVerticalDatum)
                    if (RefVerticalDatum[SelectedVerticalDatum].DatumCode == ViewModel.VertDatum) break;


            }
            catch (Exception ex)
            {
                Log.Error(ex.Message, ex);
            }
            finally
            {
                if (queriesTableAdapter  != null) queriesTableAdapter.Dispose();
                if (projHoldersTableAdapter  != null) projHoldersTableAdapter.Dispose ();
                if (refProjTableAdapter != null) refProjTableAdapter.Dispose ();
                if (refCoordSysTableAdapter != null) refCoordSysTableAdapter.Dispose ();
				if (refZonesTableAdapter != null) refZonesTableAdapter.Dispose ();
                if (refVertDatumTableAdapter != null) refVertDatumTableAdapter.Dispose (); 
            }
        }

        /// <summary>
        /// Runs the holders dialog with the main window as owner; a cancelled dialog leaves the
        /// entity's flags untouched, and any exception is only logged.
        /// </summary>
        private void EditHoldersExecuted(object val)
        {
            WpfProjectHolders dlgProjectHolders = null;

            try
            {
                // The dialog edits the same holders table the entity holds, so afterwards the display
                // text is refreshed and the project marked changed, as the maps are, so Save stores them.
                dlgProjectHolders = new WpfProjectHolders(ViewModel.ProjectRow, ViewModel.ProjectHoldersList.Value);
                dlgProjectHolders.Owner = DrabelioEnvironment.Instance.MainWindow;
                if (dlgProjectHolders.ShowDialog() == true)
                {
                    ViewModel.UpdateProjectHolder();
                    ViewModel.IsDirty = true;
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex.Message, ex);
            }
        }

        /// <summary>
        /// On OK, the entity's map collection is emptied and refilled from the dialog's list rather
        /// than replaced, so the same collection object stays on the entity; the project is then
        /// marked changed for Save.
        /// </summary>
        private void EditMapsExecuted(object val)
        {
            WpfEditMaps wpfEditMaps = null;

            try
            {
                wpfEditMaps = new WpfEditMaps(ViewModel, ViewModel.ProjectMaps);
                wpfEditMaps.Owner = DrabelioEnvironment.Instance.MainWindow;
                if (wpfEditMaps.ShowDialog() == true)
                {
                    ViewModel.ProjectMaps.Clear();
                    foreach (MapEntity item in wpfEditMaps.ProjectMaps)
                    {
                        ViewModel.ProjectMaps.Add(item);
                    }
                    ViewModel.IsDirty = true;

                }
            }
            catch (Exception ex)
            {
                Log.Error(ex.Message, ex);
            }

        }

        /// <summary>
        /// Records a control when WPF reports a new error on it; removed errors are not handled
        /// here, since the binding transfer handlers below drop the control. Marking the project
        /// changed makes Cancel available.
        /// </summary>
        private void ValidationError(object sender, ValidationErrorEventArgs e)
        {
            if (e.Action == ValidationErrorEventAction.Added && !IsInvalidElements.Contains (sender ))
            {
                IsInvalidElements.Add (sender);
                ViewModel.IsDirty = true;
            }
        }

        /// <summary>
        /// Drops the control from the error list once its binding writes a value to it, so the next
        /// IsValid call no longer counts it.
        /// </summary>
        private void TextBoxBindingTargetUpdated(object sender, System.Windows.Data.DataTransferEventArgs e)
        {
            if (IsInvalidElements.Contains(sender))
                IsInvalidElements.Remove(sender);
        }

        /// <summary>
        /// Does the same as TextBoxBindingTargetUpdated for a value written back to the source.
        /// </summary>
        private void TxtBoxBindingSourceUpdated(object sender, System.Windows.Data.DataTransferEventArgs e)
        {
            if (IsInvalidElements.Contains(sender))
                IsInvalidElements.Remove(sender);
        }

        /// <summary>
        /// Computes the page's validity and, as side effects, stores it in ViewModel.IsValid and
        /// sets MapBorderBrush. With any reference table null it returns false before the holders
        /// list is read. Otherwise the datum, coordinate system and vertical datum indices must lie
        /// in range with a row Id other than 0, and the entity's projection, zone and own checks
        /// must pass. At least one holder row must not be deleted, and no control may be in the
        /// error list.
        /// </summary>
        private bool IsValid()
        {
            if (RefProjections == null || RefCoordinateSystem == null || RefZones == null || RefVerticalDatum == null)
            {
                return false;
            }

            bool isValid = IsInvalidElements.Count > 0 ? false : true;
            isValid &= 
                SelectedDatumIndex >= 0 && SelectedDatumIndex < DrabelioComboboxArrays.Datums.Count && DrabelioComboboxArrays.Datums[SelectedDatumIndex].Id != 0 &&
                ViewModel.IsValidProjectionCode && 
                SelectedCoordinateSystemIndex >= 0 && SelectedCoordinateSystemIndex < RefCoordinateSystem.Count && RefCoordinateSystem[SelectedCoordinateSystemIndex].Id != 0 &&
                ViewModel.IsValidZoneCode &&
                SelectedVerticalDatum >= 0 && SelectedVerticalDatum < RefVerticalDatum.Count && RefVerticalDatum[SelectedVerticalDatum].Id != 0 &&
                ViewModel.ProjectHoldersList.Value.Any(h => h.RowState != DataRowState.Deleted) &&
                ViewModel.IsValid;
            // The map rule is checked last: maps of scales "250" and "100" pass and keep the
            // border gray, while only "250" turns it red and makes the page invalid.
            if (isValid)
            {
                bool hasRequiredMapScale = ViewModel.ProjectMaps.FirstOrDefault(i => i.MapScale == "100" || i.MapScale == "25") != null;
                MapBorderBrush = hasRequiredMapScale ? Brushes.Gray : Brushes.Red;
                isValid = hasRequiredMapScale;
            }
            ViewModel.IsValid = isValid;
            return isValid;
        }

        /// <summary>
        /// Save needs both a valid page and a change to store.
        /// </summary>
        private void CanExecuteSave(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = IsValid() && IsDirty;
        }

        /// <summary>
        /// Cancel is offered when there is something to revert or when the Validator check on this
        /// control fails.
        /// </summary>
        private void CanExecuteCancel(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = (IsDirty || !Validator.IsValid(this));
        }


        /// <summary>
        /// Only validity is needed here; unsaved changes are saved by ExecuteCreateNewReport
        /// itself.
        /// </summary>
        private void CanExecuteCreateNewReport(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = IsValid();
        }

        /// <summary>
        /// Unsaved changes are committed first through Save, which still skips the commit on an
        /// invalid page. A project found in the environment with children gets the report selection
        /// dialog, whose result changes nothing further here. A project with no children, or one
        /// not found, gets a new report from the main window.
        /// </summary>
        private void ExecuteCreateNewReport(object sender, ExecutedRoutedEventArgs e)
        {
            if (IsDirty)
                Save();
            var drabelioProject = DrabelioEnvironment.Instance.GetProject(ViewModel.ProjectId);
            if (drabelioProject != null && drabelioProject.Children.Count > 0)
            {
                var dlgReport = new WpfSelectReportControl(drabelioProject);
                if (dlgReport.ShowDialog() == true)
                {
                    return;
                }
            }
            else
            {
                DrabelioEnvironment.Instance.MainWindow.CreateNewReport(ViewModel);
            }

        }

        /// <summary>
        /// Saves any changes
        /// </summary>
        public void Save()
        {
            // ExecutedSave does not read its event arguments, so null is passed; validity is still
            // checked but IsDirty is not.
            ExecutedSave(this, null);
        }

        /// <summary>
        /// Commits only a valid page and clears the error list after a successful commit; when
        /// Commit returns false the list is kept, and exceptions are logged, not rethrown.
        /// </summary>
        private void ExecutedSave(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                if (IsValid())
                {
                    if (ViewModel.Commit())
                    {
                        IsInvalidElements.Clear();
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex.Message, ex);
            }
        }

        /// <summary>
        /// A project the entity flags as new is removed from the main window's items through the
        /// environment lookup. An existing one is reverted by the entity, then the tables and
        /// indices are reloaded from the reverted codes and pushed into the combos.
        /// </summary>
        private void ExecutedCancel(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                if (ViewModel.IsNew)
                {
                    MainWindow.DeleteItem(DrabelioEnvironment.Instance.GetProject(ViewModel.ProjectId));
                }
                else
                {
                    ViewModel.Cancel();
                    IsValid();
                    UpdateObjects();
                    // The index properties do not notify, so each combo's selection is refreshed
                    // explicitly. _started is cleared meanwhile, as during construction, so the
                    // selection events do not replace the reverted projection and zone with
                    // datum defaults.
                    _started = false;
                    _cmboProjectionCode.GetBindingExpression(System.Windows.Controls.ComboBox.SelectedIndexProperty).UpdateTarget();
                    _cmboCoordSys.GetBindingExpression(System.Windows.Controls.ComboBox.SelectedIndexProperty).UpdateTarget();
                    _txtDatum.GetBindingExpression(System.Windows.Controls.ComboBox.SelectedIndexProperty).UpdateTarget();
                    _cmboZoneCode.GetBindingExpression(System.Windows.Controls.ComboBox.SelectedIndexProperty).UpdateTarget();
                    _cmboVertDatum.GetBindingExpression(System.Windows.Controls.ComboBox.SelectedIndexProperty).UpdateTarget();
                    _started = true;
                    // The error list is kept while the reverted entity is still invalid.
                    if (ViewModel.IsValid)
                    {
                        IsInvalidElements.Clear();
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex.Message, ex);
            }
        }

        /// <summary>
        /// False until the constructor finishes, and again while Cancel refreshes the combos.
        /// </summary>
        private bool _started;

        private void ThisLoaded(object sender, RoutedEventArgs e)
        {
            Validator.IsValid(this);
        }

        private void TextBoxChanged(object sender, TextChangedEventArgs e)
        {
        }

        /// <summary>
        /// Once the page is up, the codes of the chosen rows are written back to the project, so
        /// Save stores them; a combo with no row chosen leaves its code as it was.
        /// </summary>
        private void ComboBoxSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Returns while the page is being built or reset, or while the tables are missing.
            // Checking only RefVerticalDatum is enough because UpdateObjects assigns it after the
            // other tables.
            if (!_started || RefVerticalDatum == null) return;
            if (SelectedDatumIndex >= 0 && SelectedDatumIndex < DrabelioComboboxArrays.Datums.Count) ViewModel.DatumCode = DrabelioComboboxArrays.Datums[SelectedDatumIndex].DatumCode;
            if (SelectedProjectionIndex >= 0 && SelectedProjectionIndex < RefProjections.Count) ViewModel.ProjectionCode = RefProjections[SelectedProjectionIndex].ProjectionCode;
            if (SelectedCoordinateSystemIndex >= 0 && SelectedCoordinateSystemIndex < RefCoordinateSystem.Count) ViewModel.CoordSysCode = RefCoordinateSystem[SelectedCoordinateSystemIndex].CoordsysCode;
            if (SelectedZoneIndex >= 0 && SelectedZoneIndex < RefZones.Count) ViewModel.ZoneCode = RefZones[SelectedZoneIndex].ZoneCode;
            if (SelectedVerticalDatum >= 0 && SelectedVerticalDatum < RefVerticalDatum.Count) ViewModel.VertDatum = RefVerticalDatum[SelectedVerticalDatum].DatumCode;
        }

        /// <summary>
        /// UpdateCoordinateSystems runs first so that any default projection and zone it picks are
        /// among the codes then written to the entity.
        /// </summary>
        private void TxtDatumSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            UpdateCoordinateSystems();
            ComboBoxSelectionChanged(sender, e);
        }

        /// <summary>
        /// Picks default projection and zone rows from the selected coordinate system, then pushes
        /// the new indices and enabled states into the combos. Any failed lookup is caught and
        /// logged, and the combos are then not refreshed.
        /// </summary>
        private void UpdateCoordinateSystems()
        {
            try
            {
                // A geographic system fixes the projection to the non-projected row and the zone
                // to the row with Id 1, and clears IsProjectionEnabled; this happens even before
                // _started is set.
                if (SelectedCoordinateSystemIndex >= 0 &&
                    RefCoordinateSystem[SelectedCoordinateSystemIndex].Id == (int)DrabelioCoordSys.Geographic)
                {

                    IsProjectionEnabled = false;
                    // First throws when no row has the wanted Id; the catch below logs it.
                    SelectedProjectionIndex =
                        (from item in RefProjections.Select((row, index) => new {index , projId = row.Id })
                         where item.projId  == (int)DrabelioProjections.NonProjected
                         select item).First().index;

                    SelectedZoneIndex =
                        (from item in RefZones.Select((row, index) =>new {index , zoneId = row.Id } )
                         where item.zoneId  == 1
                         select item).First().index;
                }
                else if (SelectedCoordinateSystemIndex >= 0 &&
                    RefCoordinateSystem[SelectedCoordinateSystemIndex].Id == (int)DrabelioCoordSys.Projected)
                {
                    IsProjectionEnabled = true;

                    // Datum-based defaults apply only after construction, so opening a page keeps
                    // the stored projection and zone; a datum not named in the switch leaves the
                    // projection index unchanged.
                    if (_started && SelectedDatumIndex >= 0)
                    {
                        switch ((DrabelioDatums)DrabelioComboboxArrays.Datums[SelectedDatumIndex].Id)
                        {
                            case DrabelioDatums.Wgs84:
                                SelectedProjectionIndex =
                                    (from item in RefProjections.Select((row, index) => new { index, projId = row.Id })
                                     where item.projId == (int)DrabelioProjections.UTM
                                     select item).First().index;

                                break;

                            case DrabelioDatums.Gda94:
                                SelectedProjectionIndex =
                                    (from item in RefProjections.Select((row, index) => new { index, projId = row.Id })
                                     where item.projId == (int)DrabelioProjections.Mga
                                     select item).First().index;
                                break;

                            case DrabelioDatums.Agd84:
                            case DrabelioDatums.Agd66:
                                SelectedProjectionIndex =
                                    (from item in RefProjections.Select((row, index) => new { index, projId = row.Id })
                                     where item.projId == (int)DrabelioProjections.Agd
                                     select item).First().index;


                                break;
                        }


                        // Takes the zone from maps of scale "250" whose code starts with two
                        // capital letters, optional spaces and two digits, matching those digits
                        // against ZoneCode. For example, a code "XY 51A" gives zone "51". Only the
                        // first such map is used, and digits with no zone row make First throw.
                        var codeMatch =
                            from map in ViewModel.ProjectMaps
                            where map.MapScale == "250"
                            let regEx = new Regex(@"^[A-Z]{2}\s*([0-9]{2}).*$")
                            let match = regEx.Match(map.MapCode)
                            where match.Success
                            select match;

                        foreach (Match match in codeMatch)
                        {
                            SelectedZoneIndex =
                            (from item in RefZones.Select((row, index) => new { index, zoneCode = row.ZoneCode })
                             where item.zoneCode == match.Groups[1].Value
                             select item).First().index;
                            break;
                        }

                    }
                }

                // The named combos can still be null if a selection event fires while
                // InitializeComponent is loading the XAML. ListBox.SelectedIndexProperty and
                // ComboBox.SelectedIndexProperty name the same Selector property, so both refresh
                // the selected index.
                if (_cmboProjectionCode != null && _cmboZoneCode != null)
                {
                    _cmboProjectionCode.GetBindingExpression(System.Windows.Controls.ListBox.SelectedIndexProperty).UpdateTarget();
                    _cmboZoneCode.GetBindingExpression(System.Windows.Controls.ComboBox.IsEnabledProperty).UpdateTarget();
                    _cmboProjectionCode.GetBindingExpression(System.Windows.Controls.ComboBox.IsEnabledProperty).UpdateTarget();
                    _cmboZoneCode.GetBindingExpression(System.Windows.Controls.ComboBox.SelectedIndexProperty).UpdateTarget();
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex.Message, ex);
            }
        }

        /// <summary>
        /// Same order as TxtDatumSelectionChanged: defaults are chosen first, then every code is
        /// written back.
        /// </summary>
        private void CmboCoordSysSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            UpdateCoordinateSystems();
            ComboBoxSelectionChanged(sender, e);
        }

    }
}
