/*
 * Keeps one project's editable settings in step with its database row. The constructor copies the
 * row's columns into properties and loads the project's maps. Each later property change raises
 * PropertyChanged and marks the entity dirty. Choosing a state loads that state's tenement and
 * combined reporting patterns, and the indexer checks TenementDesc and CombindReportingNumber
 * against them, recording failures in _errors, which IsValid reads. Commit writes the properties
 * back to the row and saves holders and maps. Cancel reloads the properties from the row and
 * rejects pending holder edits.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;
using DRABELIO.Commons;
using DRABELIO.Composite;
using DRABELIO.database;
using DRABELIO.Utils;
using DRABELIODataSetTableAdapters = DRABELIO.database.DRABELIODataSetTableAdapters;
using DRABELIORefDatasetTableAdapters = DRABELIO.database.DRABELIORefDatasetTableAdapters;

namespace DRABELIO.Projects.Entities
{
    public class ProjectEntity : IDrabelioEntity, INotifyPropertyChanged, IComparable, IDataErrorInfo
    {
        #region Delegate

        #region PropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Every caller marks the entity dirty, including the bulk loads in Update and Cancel,
        /// which is why both reset IsDirty afterwards.
        /// </summary>
        protected void NotifyPropertyChanged(string sProp)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(sProp));
            }
            IsDirty = true;
        }

        #endregion

        #endregion

        #region Private Variables

        /// <summary>
        /// Patterns and tooltips for the current state; StateCode fills them from the state's
        /// reference row.
        /// </summary>
        private string _tenementExpression = string.Empty;
        private string _tenementToolTips = string.Empty;
        private string _combindReportingExpression = string.Empty;
        private string _combindReportingToolTips = string.Empty;

        private Boolean _isCombindReportingActive = true;
        /// <summary>
        /// Current validation failures keyed by column name; only the indexer adds or removes
        /// entries, and IsValid is true exactly when it is empty.
        /// </summary>
        readonly Dictionary<string, string> _errors = new Dictionary<string, string>();
        /// <summary>
        /// Tenement and combined reporting modes start as tenement; the two setters keep them
        /// opposite.
        /// </summary>
        private bool _isTenementNumber = true;
        private bool _isCombinedReport;
        /// <summary>
        /// Cached compiled patterns; the expression setters rebuild them, and the getters build
        /// them lazily if no expression was ever set.
        /// </summary>
        private Regex _tenemantRegex;
        private Regex _combindReportingRegex;
        #endregion

        #region Constructor

        public ProjectEntity(int projectId, DRABELIODataSet.ProjectsRow projectsRow)
        {
            // Holders start with an empty display name and no table, so UpdateProjectHolder and
            // Cancel need Value filled before they use it.
            ProjectHoldersList = new NameValuePair<DRABELIODataSet.ProjectHoldersDataTable>(String.Empty, null);
            ProjectRow = projectsRow;
            ProjectId = projectId;
            // Must exist before Update, because the StateCode setter that Update calls clears this
            // collection.
            ProjectMaps = new ObservableCollection<MapEntity>();
            Update();
            IsValid = false;
        }

        #endregion

        #region Public Methods

        private bool _isValid = false;

        private bool _isNew;

        /// <summary>
        /// True only after Update read the stored maps without an exception; Commit rewrites maps
        /// only when this is set.
        /// </summary>
        private bool _isProjectMapsLoaded;

        private static readonly log4net.ILog Log = log4net.LogManager.GetLogger
            (typeof(ProjectEntity));

        public bool Commit()
        {
            DRABELIODataSetTableAdapters.ProjectsTableAdapter projectsTableAdapter = null;
            DRABELIODataSetTableAdapters.ProjectHoldersTableAdapter projectHoldersTableAdapter = null;
            DRABELIODataSetTableAdapters.ProjectMapsTableAdapter projectMapsTableAdapter = null;
            bool result = false;
            try
            {
                projectsTableAdapter = new DRABELIODataSetTableAdapters.ProjectsTableAdapter();
                // The name check compares exactly and case-sensitively against other open
                // projects, skipping this one by ProjectId, so re-saving an unchanged name is
                // allowed.
                var projectItems = DrabelioEnvironment.Instance.MainWindow.ProjectItems.Where(item => item.ProjectEntity.ProjectNameDesc == ProjectNameDesc && item.ProjectEntity.ProjectId != ProjectId);
                if (projectItems.Count() > 0)
                {
                    DrabelioCommonUtils.MessageBoxErrorOk("A project with the same name: " + ProjectNameDesc + " already exists.");
                    // Returns false before anything is written, leaving IsDirty and the row
                    // untouched.
                    return result;
                }
                ProjectRow.ProjectNameDesc = ProjectNameDesc;
                // An empty tenement or combined number is stored as "N/A"; Update reads "N/A" back
                // as not set, so an empty tenement comes back with IsTenementNumber false.
                ProjectRow.TenementDesc = string.IsNullOrEmpty(TenementDesc) ? "N/A" : TenementDesc;
                ProjectRow.OperatorDesc = OperatorDesc;
                ProjectRow.StateCode = StateCode;
                ProjectRow.Project_Code = ProjectCode;
                ProjectRow.CombindReportingNumber = string.IsNullOrEmpty(CombindReportingNumber) ? "N/A" : CombindReportingNumber;
                ProjectRow.DatumCode = DatumCode;
                ProjectRow.ProjectionCode = ProjectionCode;
                ProjectRow.CoordSysCode = CoordSysCode;
                ProjectRow.ZoneCode = ZoneCode;
                ProjectRow.VertDatum = VertDatum;
                ProjectRow.LocalGridDesc = LocalGridDesc;
                ProjectRow.IsNew = false;

                // Steps run in order and each sends its own update; if a later step throws,
                // earlier ones have already been sent, and the catch leaves the flags unchanged
                // and returns false.
                projectsTableAdapter.Update(ProjectRow);

                projectHoldersTableAdapter = new DRABELIODataSetTableAdapters.ProjectHoldersTableAdapter();
                // Sends the holders table as the holders dialog left it, including added and
                // deleted rows.
                projectHoldersTableAdapter.Update(ProjectHoldersList.Value);

                projectMapsTableAdapter = new DRABELIODataSetTableAdapters.ProjectMapsTableAdapter();
                DRABELIODataSet.ProjectMapsDataTable projectMapsDataTable = new DRABELIODataSet.ProjectMapsDataTable();
                // Maps are replaced wholesale: all rows for the project are deleted, then the
                // current list is inserted as children of ProjectRow. When the maps failed to load,
                // the list is not the stored one, so the stored maps are left as they are.
                if (_isProjectMapsLoaded)
                {
                    projectMapsTableAdapter.DeleteByProjectId(ProjectRow.ProjectID);
                    foreach (var mapEntity in ProjectMaps)
                    {
                        projectMapsDataTable.AddProjectMapsRow(ProjectRow, mapEntity.MapCode);
                    }
                    projectMapsTableAdapter.Update(projectMapsDataTable);
                }
                IsDirty = false;
                IsValid = true;
                IsNew = false;

                result = true;
            }
            catch (Exception ex)
            {
                Log.Error(ex.Message, ex);
                DrabelioCommonUtils.MessageBoxErrorOk("Failed to save project: " + ex.Message);
            }
            finally
            {
                if (projectsTableAdapter != null) projectsTableAdapter.Dispose();
                if (projectHoldersTableAdapter != null) projectHoldersTableAdapter.Dispose();
                if (projectMapsTableAdapter != null) projectMapsTableAdapter.Dispose();
            }
            return result;
        }

        public Regex TenementRegex
        {
            get
            {
                // Built only once per instance unless an expression setter replaces it, using
                // IgnoreCase so letter case in the pattern and value doesn't matter.
                return _tenemantRegex ?? (_tenemantRegex = new Regex(TenementExpression, RegexOptions.IgnoreCase));
            }
        }

        public Regex CombindReportingRegex
        {
            get
            {
                return _combindReportingRegex ?? (_combindReportingRegex = new Regex(CombindReportingExpression, RegexOptions.IgnoreCase));
            }
        }

        public bool IsCombinedReport
        {
            get { return _isCombinedReport; }
            // Setting this flips IsTenementNumber to the opposite value; the change guard stops
            // the mutual calls after one round, for example true here sets tenement false, which
            // sets this to true again and returns at once.
            set
            {
                if (_isCombinedReport != value)
                {
                    _isCombinedReport = value;
                    NotifyPropertyChanged("IsCombinedReport");
                    if (!value)
                    {
                        // Leaving combined mode clears its number so a stale value isn't validated
                        // or saved.
                        CombindReportingNumber = string.Empty;
                    }
                    NotifyPropertyChanged("CombindReportingNumber");
                    IsTenementNumber = !value;
                }
            }
        }

        public bool IsTenementNumber
        {
            get { return _isTenementNumber; }
            set
            {
                if (_isTenementNumber != value)
                {
                    _isTenementNumber = value;
                    NotifyPropertyChanged("IsTenementNumber");
                    // Leaving tenement mode clears the tenement, which Commit then stores as
                    // "N/A".
                    if (!value)
                    {
                        TenementDesc = string.Empty;
                    }
                    NotifyPropertyChanged("TenementDesc");
                    IsCombinedReport = !value;
                }
            }
        }

        public Boolean IsCombindReportingActive
        {
            get
            {
                return _isCombindReportingActive;
            }
            // When the state doesn't support combined reporting, turning this off forces tenement
            // mode.
            set
            {
                if (_isCombindReportingActive != value)
                {
                    _isCombindReportingActive = value;
                    NotifyPropertyChanged("IsCombindReportingActive");
                    if (!value)
                    {
                        IsTenementNumber = true;
                        IsCombinedReport = false;
                    }
                }
            }
        }

        public string TenementExpression
        {
            get { return _tenementExpression; }
            // Rebuilds the regex eagerly so the next validation uses the new pattern; an invalid
            // pattern throws here from the Regex constructor.
            set
            {
                if (_tenementExpression != value)
                {
                    _tenementExpression = value;
                    NotifyPropertyChanged("TenementExpression");
                    _tenemantRegex = new Regex(value, RegexOptions.IgnoreCase);
                }
            }
        }

        public string TenementToolTips
        {
            get { return _tenementToolTips; }
            set
            {
                if (_tenementToolTips != value)
                {
                    _tenementToolTips = value;
                    NotifyPropertyChanged("TenementToolTips");
                }
            }
        }

        public string CombindReportingExpression
        {
            get { return _combindReportingExpression; }
            set
            {
                // Same eager rebuild as TenementExpression, for combined reporting numbers.
                if (_combindReportingExpression != value)
                {
                    _combindReportingExpression = value;
                    NotifyPropertyChanged("CombindReportingExpression");
                    _combindReportingRegex = new Regex(value, RegexOptions.IgnoreCase);
                }
            }
        }

        public string CombindReportingToolTips
        {
            get { return _combindReportingToolTips; }
            set
            {
                if (_combindReportingToolTips != value)
                {
                    _combindReportingToolTips = value;
                    NotifyPropertyChanged("CombindReportingToolTips");
                }
            }
        }

        /// <summary>
        /// Shown maps in descending scale order as loaded by Update; StateCode clears it because
        /// maps belong to a state.
        /// </summary>
        public ObservableCollection<MapEntity> ProjectMaps { get; set; }

        public string LocalGridDesc
        {
            get { return _localGridDesc; }
            set
            {
                // Compares references, not text, so assigning an equal string held in a different
                // instance still raises a change and marks the entity dirty.
                if (!ReferenceEquals(_localGridDesc, value))
                {
                    _localGridDesc = value;
                    NotifyPropertyChanged("LocalGridDesc");
                }
            }
        }

        public bool IsNew
        {
            get { return _isNew; }
            // Raises PropertyChanged directly rather than through NotifyPropertyChanged, so
            // changing IsNew does not mark the entity dirty.
            set
            {
                if (_isNew != value)
                {
                    _isNew = value;
                    if (PropertyChanged != null)
                    {
                        PropertyChanged(this, new PropertyChangedEventArgs("IsNew"));
                    }
                }
            }
        }

        #region Commit Methods

        /// <summary>
        /// Set by every NotifyPropertyChanged call and cleared by Update, Commit and Cancel.
        /// </summary>
        public bool IsDirty { get; set; }

        public bool IsValid
        {
            get
            {
                // Reflects only columns the indexer has checked; a column that was never queried
                // adds no error.
                return !_errors.Any();
            }
            set { _isValid = value; }
        }

        #endregion

        #endregion

        #region Public Properties                                                 ProjectRow

        public DRABELIODataSet.ProjectsRow ProjectRow { get; private set; }

        #endregion

        #region Public Properties                                                 ProjectId

        private int _projectId;

        public int ProjectId
        {
            get { return _projectId; }
            set
            {
                if (_projectId != value)
                {
                    _projectId = value;
                    NotifyPropertyChanged("ProjectId");
                }
            }
        }

        #endregion

        #region Public Properties                                                 VertDatum

        private string _verticalDatum;

        public string VertDatum
        {
            get { return _verticalDatum; }
            set
            {
                if (_verticalDatum != value)
                {
                    _verticalDatum = value;
                    NotifyPropertyChanged("VertDatum");
                }
            }
        }
        #endregion

        #region Public Properties                                                 ProjectNameDesc

        private string _projectNameDesc;
        public string ProjectNameDesc
        {
            get { return _projectNameDesc; }
            set
            {
                if (_projectNameDesc != value)
                {
                    _projectNameDesc = value;
                    NotifyPropertyChanged("ProjectNameDesc");
                }
            }
        }
        #endregion

        #region Public Properties                                                  StateCode

        private string _stateCode;

        public string StateCode
        {
            get { return _stateCode; }
            set
            {
                if (_stateCode != value)
                {
                    _stateCode = value;
                    NotifyPropertyChanged("StateCode");
                    // Any state change drops the selected maps, since they are read from the
                    // reference maps of the chosen state.
                    ProjectMaps.Clear();

                    // If the state has no reference row, the previous patterns, tooltips and
                    // combined reporting setting stay in force.
                    var refStateTenCode = DrabelioComboboxArrays.StateTenementTable.FirstOrDefault(p => p.StateCode == _stateCode);
                    if (refStateTenCode != null)
                    {
                        DrabelioComboboxArrays.StateCode = value;
                        // A null pattern becomes ".*", which matches any value, and a null
                        // footnote becomes the tooltip "Free text".
                        TenementExpression = refStateTenCode.IsTenementExxpressionNull() ? ".*" : refStateTenCode.TenementExxpression;
                        CombindReportingExpression = refStateTenCode.IsCombRepExpressionNull() ? ".*" : refStateTenCode.CombRepExpression;
                        TenementToolTips = refStateTenCode.IsFootNoteForTenementNull() ? "Free text" : refStateTenCode.FootNoteForTenement;
                        CombindReportingToolTips = refStateTenCode.IsFootNoteForCombRepNull() ? "Free text" : refStateTenCode.FootNoteForCombRep;
                        // A null CombindReport column counts as inactive, which forces tenement
                        // mode through the IsCombindReportingActive setter.
                        IsCombindReportingActive = refStateTenCode.IsCombindReportNull() ? false : refStateTenCode.CombindReport;

                        // The validation rules just changed, so the two checked fields are
                        // announced again to make bindings run the indexer with the new patterns.
                        NotifyPropertyChanged("TenementDesc");
                        NotifyPropertyChanged("CombindReportingNumber");
                    }
                }
            }
        }
        #endregion

        #region Public Properties                                                 TenementDesc

        private string _tenementDesc;

        public string TenementDesc
        {
            get { return _tenementDesc; }
            set
            {
                // Values are stored upper-cased, so "abc" is saved as "ABC" and a later "Abc"
                // counts as no change; a null value throws at ToUpper, so callers pass
                // string.Empty instead.
                if (_tenementDesc != value.ToUpper())
                {
                    _tenementDesc = value.ToUpper();
                    NotifyPropertyChanged("TenementDesc");
                }
            }
        }

        #endregion

        #region Public Properties                                                 OperatorDesc

        private string _operatorDesc;

        public string OperatorDesc
        {
            get { return _operatorDesc; }
            set
            {
                if (_operatorDesc != value)
                {
                    _operatorDesc = value;
                    NotifyPropertyChanged("OperatorDesc");
                }
            }
        }

        #endregion

        #region Public Properties                                                 ProjectCode

        private string _projectCode;

        public string ProjectCode
        {
            get { return _projectCode; }
            set
            {
                // Upper-cased like TenementDesc; null is not accepted.
                if (_projectCode != value.ToUpper())
                {
                    _projectCode = value.ToUpper();
                    NotifyPropertyChanged("ProjectCode");
                }
            }
        }

        #endregion

        #region Public Properties                                                 ProjectHoldersList

        public NameValuePair<DRABELIODataSet.ProjectHoldersDataTable> ProjectHoldersList { get; private set; }

        #endregion

        #region Public Properties                                                 CombindReportingNumber

        private string _combindReportingNumber;

        public string CombindReportingNumber
        {
            get { return _combindReportingNumber; }
            set
            {
                // Upper-cased like TenementDesc; null is not accepted.
                if (_combindReportingNumber != value.ToUpper())
                {
                    _combindReportingNumber = value.ToUpper();
                    NotifyPropertyChanged("CombindReportingNumber");
                }
            }
        }

        #endregion

        #region Public Properties                                                 DatumCode

        private string _datumCode;

        public string DatumCode
        {
            get { return _datumCode; }
            set
            {
                if (_datumCode != value)
                {
                    _datumCode = value;
                    NotifyPropertyChanged("DatumCode");
                }
            }
        }

        #endregion

        #region Public Properties                                                 ProjectionCode

        private string _projectionCode;

        public string ProjectionCode
        {
            get { return _projectionCode; }
            set
            {
                if (_projectionCode != value)
                {
                    _projectionCode = value;
                    NotifyPropertyChanged("ProjectionCode");
                    // The projection check depends on this code, so its state is announced too.
                    NotifyPropertyChanged("IsValidProjectionCode");
                }
            }
        }

        public bool IsValidProjectionCode
        {
            get
            {
                // Latitude/Longitude needs no projection; otherwise the placeholders "Please
                // Select" and "Non-Projected" count as invalid.
                if (CoordSysCode == "Latitude/Longitude")
                {
                    return true;
                }
                return ProjectionCode != "Please Select" && ProjectionCode != "Non-Projected";
            }
        }
        #endregion

        #region Public Properties                                                 CoordSysCode

        private string _coordSysCode;
        private string _localGridDesc;

        public string CoordSysCode
        {
            get { return _coordSysCode; }
            set
            {
                if (_coordSysCode != value)
                {
                    _coordSysCode = value;
                    NotifyPropertyChanged("CoordSysCode");
                    // A coordinate system change can make the zone check pass or fail, so
                    // IsValidZoneCode is re-announced.
                    NotifyPropertyChanged("IsValidZoneCode");
                }
            }
        }

        public bool IsValidZoneCode
        {
            get
            {
                // As with projection, Latitude/Longitude skips the zone check; other systems
                // reject the two placeholder entries.
                if (CoordSysCode == "Latitude/Longitude")
                {
                    return true;
                }
                return ZoneCode != "Please Select" && ZoneCode != "Non-Projected";
            }
        }
        #endregion

        #region Public Properties                                                 ZoneCode

        private string _zoneCode;

        public string ZoneCode
        {
            get { return _zoneCode; }
            set
            {
                if (_zoneCode != value)
                {
                    _zoneCode = value;
                    NotifyPropertyChanged("ZoneCode");
                    NotifyPropertyChanged("IsValidZoneCode");
                }
            }
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Copies each nullable column into its property, turning nulls into empty strings, then
        /// reloads the maps; called by the constructor and by Cancel.
        /// </summary>
        private void Update()
        {
            #region Get data from Db
            ProjectNameDesc = ProjectRow.IsProjectNameDescNull() ? string.Empty : ProjectRow.ProjectNameDesc;
            // A stored "N/A" tenement means the project was saved in combined reporting mode, so
            // tenement mode is switched off here.
            if(!ProjectRow.IsTenementDescNull() && ProjectRow.TenementDesc != "N/A")
            {
                IsTenementNumber = true;
                TenementDesc = ProjectRow.IsTenementDescNull() ? string.Empty : ProjectRow.TenementDesc;
            }
            else
            {
                IsTenementNumber = false;
                TenementDesc = string.Empty;
            }
            OperatorDesc = ProjectRow.IsOperatorDescNull() ? string.Empty : ProjectRow.OperatorDesc;
            // Set after the tenement mode and before the combined number, so the state's settings
            // apply first and a stored combined number can then switch to combined mode.
            StateCode = ProjectRow.IsStateCodeNull() ? string.Empty : ProjectRow.StateCode;
            ProjectCode = ProjectRow.IsProject_CodeNull() ? string.Empty : ProjectRow.Project_Code;
            if (!ProjectRow.IsCombindReportingNumberNull() && ProjectRow.CombindReportingNumber != "N/A")
            {
                CombindReportingNumber = ProjectRow.CombindReportingNumber;
                // A stored combined number turns tenement mode off, which through the setters
                // turns combined mode on.
                IsTenementNumber = false;
            }
            else
            {
                CombindReportingNumber = string.Empty;
            }
            DatumCode = ProjectRow.IsDatumCodeNull() ? string.Empty : ProjectRow.DatumCode;
            ProjectionCode = ProjectRow.IsProjectionCodeNull() ? string.Empty : ProjectRow.ProjectionCode;
            CoordSysCode = ProjectRow.IsCoordSysCodeNull() ? string.Empty : ProjectRow.CoordSysCode;
            ZoneCode = ProjectRow.IsZoneCodeNull() ? string.Empty : ProjectRow.ZoneCode;
            VertDatum = ProjectRow.IsVertDatumNull() ? string.Empty : ProjectRow.VertDatum;
            LocalGridDesc = ProjectRow.IsLocalGridDescNull() ? string.Empty : ProjectRow.LocalGridDesc;
            #endregion

            NotifyPropertyChanged("ProjectNameDesc");
            NotifyPropertyChanged("TenementDesc");
            NotifyPropertyChanged("CombindReportingNumber");
            NotifyPropertyChanged("OperatorDesc");
            // Copied through the IsNew setter, which does not mark the entity dirty.
            IsNew = ProjectRow.IsNew;

            try
            {
                using (var refMapsTableAdapter = new DRABELIORefDatasetTableAdapters.REF_MapsTableAdapter())
                {
                    using (var projectMapsTableAdapter = new DRABELIODataSetTableAdapters.ProjectMapsTableAdapter())
                    {
                        ProjectMaps.Clear();
                        // Reference maps are fetched for the state just set, so a project only
                        // shows maps that belong to its state.
                        var allMaps = refMapsTableAdapter.GetDataByStateCode(StateCode);
                        var projectMapRows = projectMapsTableAdapter.GetDataByProjectId(ProjectId);
                        // Pairs every stored map row with every reference map and keeps pairs with
                        // equal MapCode; stored codes missing from the state's list are dropped,
                        // and each matching reference row adds one entry. Ordering by the negated
                        // integer scale sorts largest first, so scales 250000 then 100000.
                        var mapsRows = projectMapRows.SelectMany(p => allMaps, (p, m) => new {p, m}).Where(c => c.m.MapCode == c.p.MapCode).OrderBy(c => -Convert.ToInt32(c.m.MapScale));
                        // The query runs here, inside the try, so a non-numeric MapScale or a
                        // database error is caught below.
                        foreach (var map in mapsRows.Select(c=>c.m))
                        {
                            ProjectMaps.Add(new MapEntity(map));
                        }
                        _isProjectMapsLoaded = true;
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex.Message, ex);
                // Commit then leaves the stored maps alone rather than overwriting them with this
                // partial list.
                _isProjectMapsLoaded = false;
            }

            // The loads above marked the entity dirty, so it is reset to reflect that the
            // properties now match the row.
            IsDirty = false;
        }

        /// <summary>
        /// Rebuilds the display text as each remaining holder's description followed by a newline;
        /// rows marked deleted are skipped because their column values can't be read.
        /// </summary>
        public void UpdateProjectHolder()
        {
            ProjectHoldersList.Name = string.Empty;
            foreach (DRABELIODataSet.ProjectHoldersRow holder in ProjectHoldersList.Value)
            {
                if (holder.RowState == DataRowState.Deleted) continue;
                ProjectHoldersList.Name += holder.HolderDesc + "\n";
            }
        }

        /// <summary>
        /// Discards edits by reloading from ProjectRow, which holds the values from the last load
        /// or Commit. Setters skip unchanged values, and when the state is unchanged the patterns
        /// are not reloaded. The holders dialog edits the holders table in place, so its pending
        /// changes are rejected and the holders text rebuilt from the rows left. Always returns true.
        /// </summary>
        public bool Cancel()
        {
            Update();
            if (ProjectHoldersList.Value != null)
            {
                ProjectHoldersList.Value.RejectChanges();
                UpdateProjectHolder();
            }
            // Raising this change marks the entity dirty, so IsDirty is cleared after it.
            NotifyPropertyChanged("ProjectNameDesc");
            IsDirty = false;
            return true;
        }
        #endregion

        #region IComparer Members

        /// <summary>
        /// Orders projects by ProjectId only; any other object, null included, throws
        /// ArgumentException.
        /// </summary>
        public int CompareTo(object obj)
        {
            int result = 0;

            if (obj is ProjectEntity)
            {
                ProjectEntity entry = obj as ProjectEntity;
                result = ProjectId.CompareTo(entry.ProjectId);
            }
            else
            {
                throw (new ArgumentException("Object is not a name Project Entity"));
            }
            return result;
        }

        public string this[string columnName]
        {
            get
            {
                string result = string.Empty;
                // The old entry is removed first, so each query records only the current result
                // for that column.
                _errors.Remove(columnName);
                switch (columnName)
                {
                    case "TenementDesc":
                        // Only checked in tenement mode. Match succeeds on any substring hit, so
                        // only anchors in the state's pattern make it test the whole value.
                        if (IsTenementNumber && !TenementRegex.Match(TenementDesc).Success)
                        {
                            result = "The value is not a valid Tenement";
                            _errors.Add(columnName, result);
                        }
                        break;
                    case "CombindReportingNumber":
                        // Checked only when combined mode is chosen and the state supports
                        // combined reporting; otherwise any value passes.
                        if (IsCombinedReport && IsCombindReportingActive && !CombindReportingRegex.Match(CombindReportingNumber).Success)
                        {
                            result = "The value is not a valid Combined Reporting Number";
                            _errors.Add(columnName, result);
                        }
                        break;
                }
                return result;
            }
        }

        public string Error
        {
            // Always empty; object-level errors are not reported, only per-column ones through the
            // indexer.
            get { return string.Empty; }
        }

        #endregion
    }
}
