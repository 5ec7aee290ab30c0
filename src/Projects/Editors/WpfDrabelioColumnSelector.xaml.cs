/*
 * Lets a user map the columns of a delimited text file or an Excel worksheet onto the data column
 * codes of one template type, then stores both the mapping and the cell values. The constructor
 * loads the reference unit codes, column codes, required columns and saved configurations through
 * table adapters. If the template row already holds file bytes, LoadColumnsFromDatabase rebuilds
 * the columns from them. Otherwise picking a file runs UpdateData and then UpdateColumns, which
 * put every cell into _coumnValues keyed by each entity's Identity. Each entity's PropertyChanged
 * goes to ColumEntityPropertyChanged, which recomputes the required-column, missing-unit and
 * duplicate state that IsValid and the CanExecute handlers read. SaveColumnsMapping writes
 * DataColumns rows and a gzipped tab-separated text of H1000 to H1007 header lines and D data
 * lines into the template row, the same format LoadColumnsFromDatabase reads back.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using Excel;
using log4net;
using DRABELIO.Commands;
using DRABELIO.Commons;
using DRABELIO.Composite;
using DRABELIO.Dlg;
using DRABELIO.enums;
using DRABELIO.Properties;
using DRABELIO.Validation;
using System.Collections.ObjectModel;
using DRABELIO.Projects.Entities;
using DRABELIO.Utils;
using Microsoft.Win32;
using DRABELIO.database.DRABELIODataSetTableAdapters;
using DRABELIO.database.DRABELIORefDatasetTableAdapters;
using DRABELIO.database;

namespace DRABELIO.Projects.Editors
{
    /// <summary>
    /// Interaction logic for WpfDrabelioColumnSelector.xaml
    /// </summary>
    public partial class WpfDrabelioColumnSelector
    {
        #region Private Members

        /// <summary>
        /// Log4net wrapper
        /// </summary>
        static readonly ILog Log = LogManager.GetLogger(typeof (WpfDrabelioColumnSelector));

        /// <summary>
        /// Maximum characters to represent a cell
        /// </summary>
        private const int CharacterForSampleData = 20;

        /// <summary>
        /// indicate whatever we start working the control
        /// </summary>
        private bool _started = false;

        /// <summary>
        /// indicate whatever we should ignore all the events.
        /// </summary>
        private bool _ignoreEvents = false;

        // Report ID
        private int _reportId;
        // Configuration ID
        private int _configurationId;
        /// <summary>
        /// TemplateFilesRow
        /// </summary>
        private readonly DRABELIODataSet.TemplateFilesRow _templateFilesRow;
        /// <summary>
        /// DrabelioTemplateType
        /// </summary>
        private readonly DrabelioTemplateTypes _templateType;
        /// <summary>
        /// Required data columns
        /// </summary>
        private List<DRABELIORefDataset.REF_DataColumnCodesRow> _requiredDataColumns;
        /// <summary>
        /// Snapshot of the required columns, computed once in FillStaticData. _requiredDataColumns
        /// is reset from it whenever columns are reloaded or a ColumnType changes, and is then
        /// reduced by what is mapped, so the snapshot itself must never be edited.
        /// </summary>
        private readonly List<DRABELIORefDataset.REF_DataColumnCodesRow> _originalRequiredDataColumns;
        /// <summary>
        /// Data columns codes data table
        /// </summary>
        private DRABELIORefDataset.REF_DataColumnCodesDataTable _dataColumnsCodes;
        /// <summary>
        /// Data columns data table
        /// </summary>
        private DRABELIODataSet.DataColumnsDataTable _dataColumnsDataTable;
        /// <summary>
        /// List of elements that are invalid
        /// </summary>
        private readonly List<object> _isInvalidElements = new List<object>();

        /// <summary>
        /// check if Multiply columns that its type is the same.
        /// </summary>
        private bool _isDuplicates = false;

        /// <summary>
        /// Required Units columns
        /// </summary>
        private readonly  List<DRABELIORefDataset.REF_DataColumnCodesRow> _fieldsWithMissingUnits = new List<DRABELIORefDataset.REF_DataColumnCodesRow>();
        /// <summary>
        /// Columns Fields With Required Units
        /// </summary>
        private readonly List<DRABELIORefDataset.REF_DataColumnCodesRow> _fieldsWhereUnitsAreRequired = new List<DRABELIORefDataset.REF_DataColumnCodesRow>();

        /// <summary>
        /// Project Id
        /// </summary>
        private int _projectId;

        /// <summary>
        /// Columns values
        /// </summary>
        private readonly Dictionary<int,List<string>> _coumnValues = new Dictionary<int, List<string>>();

        /// <summary>
        /// List of Columns for mapping.
        /// </summary>
        public ObservableCollection<ColumnsMappingEntity> ColumnsMappingEntities { get; set; }
        /// <summary>
        /// List of worksheets
        /// </summary>
        public ObservableCollection<string> Worksheets { get; set; }

        /// <summary>
        /// Configuration data table
        /// </summary>
        public DRABELIODataSet.ConfigurationTableDataTable Configuration { get; set; }
        #endregion

        /// <summary>
        /// Constructor
        /// </summary>
        public WpfDrabelioColumnSelector(int reportId, int projectId,DRABELIODataSet.TemplateFilesRow templateFilesRow )
        {
            // Report, project and template row are kept for the database writes in
            // SaveColumnsMapping and for the datum lookup in FillStaticData.
            _reportId = reportId;
            _projectId = projectId;
            _templateFilesRow = templateFilesRow;
            // The template type decides which reference rows are fetched, which configurations are
            // listed and whether the assay-specific steps apply.
            _templateType = (DrabelioTemplateTypes)templateFilesRow.TemplateTypeId;
            // Must exist before FillStaticData runs, because FillStaticData adds the required
            // columns to it and the field is readonly.
            _originalRequiredDataColumns = new List<DRABELIORefDataset.REF_DataColumnCodesRow>();
            SelectDataCommand = new RoutedCommand();
            // The HasHeaders toggle calls ExecutedHasHeaders, which reloads only text files and
            // only when events are not being ignored.
            HasHeadersCommand = new RelayCommand(ExecutedHasHeaders, null) { IsEnabled = true };
            SaveCommand = new RoutedCommand();
            CancelCommand = new RoutedCommand();
            FillRemainingFields = new RoutedCommand();
            SaveColumnConfigCommand = new RoutedCommand();
            LoadConfigurationCommand = new RoutedCommand();
            // Enabled only for the four analysis template types. The same flag later decides
            // whether the H1002 to H1007 assay lines are written and whether the assay checks in
            // ExecutedSaveCommand run.
            EditAssaysCommand = new RelayCommand(EditAssaysCommandExecuted, null) { IsEnabled = _templateType == DrabelioTemplateTypes.SurfaceAnalysis || _templateType == DrabelioTemplateTypes.DownholeAnalysis || _templateType == DrabelioTemplateTypes.DSurfaceAnalysisQa || _templateType == DrabelioTemplateTypes.SurfaceAnalysisQa };
            ColumnsMappingEntities = new ObservableCollection<ColumnsMappingEntity>();
            Worksheets = new ObservableCollection<string>();
            // The CanExecute handlers bound here call IsValid, which returns false until _started
            // is set at the end of the constructor, so no command but Select Data is enabled
            // during setup.
            UpdateCommandBindings();
            // Suppresses the HasHeaders and worksheet handlers while the data is prepared, so
            // setting properties here triggers no reload.
            _ignoreEvents = true;
            using (DataColumnsTableAdapter dc = new DataColumnsTableAdapter())
            {
                try
                {
                    // Existing DataColumns rows for this template. SaveColumnsMapping deletes each
                    // of them before inserting the new mapping, so a save replaces rather than
                    // appends.
                    _dataColumnsDataTable = dc.GetDataByTemplateIdAndTemplateTypeId(_templateFilesRow.TemplateID,
                                                                                   _templateFilesRow.TemplateTypeId);
                    // Must run before anything that reads _originalRequiredDataColumns or the
                    // shared ColumnsMappingEntity.UnitCodes and DataColumnsCodes lists.
                    FillStaticData();
                    // FileName still holds its empty default here, so UpdateData returns at its
                    // first check.
                    UpdateData();
                }
                catch (Exception e)
                {
                    // A failure is only logged. The window still opens with whatever tables were
                    // filled before the exception.
                    Log.Error(e.Message, e);
                }
            }
            _ignoreEvents = false;
            // LoadColumnsFromDatabase is called after this because it ends in
            // UpdateRequiredFields, which touches _parRequiredFields, an element that exists only
            // once the XAML has been initialized.
            InitializeComponent();
            // From here IsValid can return true and UpdateRequiredUnits may play its flash
            // animation.
            _started = true;
            // A template row that already has stored bytes is rebuilt from them instead of asking
            // for a file.
            if(!_templateFilesRow.IsFileNull())
            {
                Log.Debug("We have already data mapped, we need to read it....");
                LoadColumnsFromDatabase(_templateFilesRow.File);
            }
        }

        /// <summary>
        /// Update the UI with given commands.
        /// </summary>
        private void UpdateCommandBindings()
        {
            // Selecting a data file is always allowed.
            CommandBindings.Add(new CommandBinding(SelectDataCommand, ExecutedSelectDataCommand, delegate(object p, CanExecuteRoutedEventArgs e)
                                                                                                     {
                                                                                                         e.CanExecute = true;

                                                                                                     }));
            CommandBindings.Add(new CommandBinding(SaveCommand, ExecutedSaveCommand, CanExecuteSaveCommand));
            CommandBindings.Add(new CommandBinding(CancelCommand, ExecutedCancelCommand, delegate(object p, CanExecuteRoutedEventArgs e)
                                                                                             {
                                                                                                 // Cancel is enabled only when at least one column
                                                                                                 // entity reports IsDirty.
                                                                                                 e.CanExecute = IsMappingdirty();
                                                                                             }));
            CommandBindings.Add(new CommandBinding(FillRemainingFields, ExecutedFillRemaingFields, delegate(object p, CanExecuteRoutedEventArgs e)
                                                                                             {
                                                                                                 // Filling the remaining fields needs the same state
                                                                                                 // as saving: required columns mapped, no missing
                                                                                                 // required units, no duplicate types and a valid
                                                                                                 // Validator result.
                                                                                                 e.CanExecute = IsValid();
                                                                                             }));
            CommandBindings.Add(new CommandBinding(SaveColumnConfigCommand, ExecutedSaveConfiguration, CanExecutedSaveConfiguration));
            CommandBindings.Add(new CommandBinding(LoadConfigurationCommand, ExecutedLoadConfiguration, delegate(object p, CanExecuteRoutedEventArgs e)
                                                                                             {
                                                                                                 // Loading needs a selected configuration (index -1
                                                                                                 // means none) that differs from the one already
                                                                                                 // applied or just saved, which _configurationId
                                                                                                 // holds.
                                                                                                 e.CanExecute = SelectedConfigurationIndex != -1 && Configuration[SelectedConfigurationIndex].ConfigurationId != _configurationId;
                                               }));
        }
        /// <summary>
        /// Load configuraiton, data units from the database.
        /// </summary>
        private void FillStaticData()
        {
            try
            {
                using (var rc = new REF_UnitCodesTableAdapter())
                {
                    // UnitCodes and DataColumnsCodes are static on ColumnsMappingEntity, so every
                    // entity and every open selector shares the lists replaced here.
                    ColumnsMappingEntity.UnitCodes = new ObservableCollection<string>();
                    // Only the units for this template type are offered, and the loader tests
                    // stored units against this list.
                    var unitCodesDataTable = rc.GetDataByTemplateId((short)_templateType);
                    foreach (var row in unitCodesDataTable)
                    {
                        ColumnsMappingEntity.UnitCodes.Add(row.UnitCode);
                    }
                    using (var re = new REF_DataColumnCodesTableAdapter())
                    {
                        ColumnsMappingEntity.DataColumnsCodes = new ObservableCollection<string>();
                        _dataColumnsCodes = re.GetDataByTemplateId((short)_templateType);
                        foreach (var row in _dataColumnsCodes)
                        {
                            ColumnsMappingEntity.DataColumnsCodes.Add(row.DataColumnCode);
                        }
                        //initialize the required columns
                        _requiredDataColumns = _dataColumnsCodes.Where(p => p.RequirementLevel > 0 && p.IsDatumIdNull()).ToList();
                        // now check the datum columns is required
                        DrabelioProject projectById = DrabelioEnvironment.Instance.GetProject(_projectId);
                        // Required columns are codes with RequirementLevel above zero and no
                        // datum. Datum-bound codes are added only when the project's DatumCode
                        // matches a known datum, and only those with that datum's Id; a code bound
                        // to another datum is never required.
                        if (projectById != null)
                        {
                            var datum = DrabelioComboboxArrays.Datums.FirstOrDefault(p => p.DatumCode == projectById.ProjectEntity.DatumCode);
                            if (datum != null)
                            {
                                var datumColumns = _dataColumnsCodes.Where(p => !p.IsDatumIdNull() && p.DatumId == datum.Id);
                                _requiredDataColumns.AddRange(datumColumns);
                            }
                        }
                        // Copies the finished required list into the snapshot used for every later
                        // recomputation.
                        _originalRequiredDataColumns.AddRange(_requiredDataColumns);
                        //and which fields has their units required.
                        _fieldsWhereUnitsAreRequired.AddRange(_dataColumnsCodes.Where(p => p.UnitesRequired));
                    }
                    //also get saved data (configuration was defined so we can restore the mapping automatically for convenience.
                    using (var configAdapter = new ConfigurationTableTableAdapter())
                    {
                        // Saved configurations for this template type. The configuration list is
                        // indexed by SelectedConfigurationIndex in the load and save handlers.
                        Configuration = configAdapter.GetDataByTemplateTypeId((int)_templateType);
                    }
                }
            } catch (Exception e)
            {
                // Errors are only logged, so reference tables loaded before the failure stay in
                // place.
                Log.Error(e.Message, e);
            }
        }

        /// <summary>
        /// Load column values from the database.
        /// </summary>
        /// <param name="file"></param>
        private void LoadColumnsFromDatabase(byte[] file)
        {
            Log.Debug("Loading columns from database....");
            // Declared outside the try so the finally block can close the reader on both paths.
            StreamReader sr = null;
            Cursor = Cursors.Wait;
            try
            {
                // load content.
                sr = new StreamReader(new GZipStream(new MemoryStream(file), CompressionMode.Decompress));
                // count is the number of non-empty H1000 fields. holdColumns maps each field's
                // position on that line (starting at 1) to the entity built from it.
                string currentLine;
                int count = 0;
                Dictionary<int, ColumnsMappingEntity> holdColumns = new Dictionary<int, ColumnsMappingEntity>();
                // Each stored line is tab-separated, and its first field is the record tag that
                // selects the case below.
                while ((currentLine = sr.ReadLine()) != null)
                {
                    // load the columns content
                    var columns = currentLine.Split(new []{'\t'});
                    switch (columns[0])
                    {
                        // The H1000 line holds the column types. Each non-empty field becomes one
                        // entity, with the type used as ColumnName, OtherTypeInfo and
                        // OtherUnitsInfo. The trailing tab SaveColumnsMapping writes after the
                        // last type yields an empty last field, which is skipped here.
                        case "H1000":
                            //type columns
                            for (int i = 1; i < columns.Length; i++)
                            {
                                var part = columns[i];
                                if(!string.IsNullOrEmpty(part))
                                {
                                    ColumnsMappingEntity column = new ColumnsMappingEntity();
                                    _coumnValues.Add(column.Identity, new List<string>());
                                    ColumnsMappingEntities.Add(column);
                                    column.ColumnName = part;
                                    // A field equal to one of the reference codes becomes that
                                    // ColumnType. Any other text, such as a custom type saved from
                                    // an "Other" column, gets the "Other? - define:" choice with
                                    // the text kept in OtherTypeInfo.
                                    column.ColumnType = ColumnsMappingEntity.DataColumnsCodes.FirstOrDefault(p => p == part) ?? "Other? - define:";
                                    column.SampleValues = string.Empty;
                                    column.OtherUnitsInfo = part;
                                    column.OtherTypeInfo = part;
                                    count++;
                                    holdColumns.Add(i, column);
                                }
                            }
                            break;
                        case "H1001":
                            // The later tags read fields 1 to count and look each entity up in
                            // holdColumns by that position. This matches the H1000 keys when the
                            // types were written without gaps, as SaveColumnsMapping does.
                            for (int i = 1; i <= count; i++)
                            {
                                var column = holdColumns[i];
                                // A unit found in UnitCodes is selected directly. Any other unit
                                // text, for example one typed as an "Other" unit before saving, is
                                // restored as "Other? - define:" with the text in OtherUnitsInfo.
                                if (ColumnsMappingEntity.UnitCodes.Contains(columns[i]))
                                {
                                    column.ColumnUnits = columns[i];
                                } else
                                {
                                    column.ColumnUnits = "Other? - define:";
                                    column.OtherUnitsInfo = columns[i];
                                }
                            }
                            break;
                        case "H1002" :
                            for (int i = 1; i <= count; i++)
                            {
                                var column = holdColumns[i];
                                // Assay details are restored only when the saved file contains
                                // these lines, which SaveColumnsMapping writes for analysis
                                // templates.
                                column.AssayDesc = columns[i];                                
                            }
                            break;
                        case "H1003" :
                            for (int i = 1; i <= count; i++)
                            {
                                var column = holdColumns[i];
                                column.LowerDetectLimitNum = columns[i];
                            }
                            break;
                        case "H1004":
                            for (int i = 1; i <= count; i++)
                            {
                                var column = holdColumns[i];
                                double accuracy = 0;
                                // A value that does not parse leaves Accuracy at 0.
                                double.TryParse(columns[i], out accuracy);
                                column.Accuracy = accuracy;
                            }
                            break;
                        case "H1005":
                            for (int i = 1; i <= count; i++)
                            {
                                var column = holdColumns[i];
                                column.UpperDetectLimitNum = columns[i];
                            }
                            break;
                        case "H1006":
                            for (int i = 1; i <= count; i++)
                            {
                                var column = holdColumns[i];
                                // Any case of "P" sets the flag. SaveColumnsMapping writes "P" or
                                // an empty field.
                                column.PreferredFlag = columns[i].ToUpper() == "P" ;
                            }
                            break;
                        case "H1007":
                            for (int i = 1; i <= count; i++)
                            {
                                var column = holdColumns[i];
                                column.AssayCompany = columns[i];
                            }
                            break;
                        // D lines hold one record each. Field i+1 belongs to
                        // ColumnsMappingEntities[i], which relies on the collection being empty
                        // before loading and filled in H1000 order.
                        case "D":
                            // load the columns values
                            for (int i = 0; i < count; i++)
                            {
                                string part = columns[i + 1];
                                _coumnValues[ColumnsMappingEntities[i].Identity].Add(part);
                                // The sample text grows while shorter than 20 characters and is
                                // then cut to 20. Example: values 123.45, 6.7, 890.12 and 5.5 give
                                // 18 characters after the third; appending "5.5," makes 22, which
                                // is cut to "123.45,6.7,890.12,5.".
                                if (ColumnsMappingEntities[i].SampleValues.Length < CharacterForSampleData)
                                    ColumnsMappingEntities[i].SampleValues += part + ",";
                                if (ColumnsMappingEntities[i].SampleValues.Length > CharacterForSampleData)
                                    ColumnsMappingEntities[i].SampleValues = ColumnsMappingEntities[i].SampleValues.Substring(0, CharacterForSampleData);
                            }
                            break;
                        default:
                            break;
                    }
                }
                // Positions are needed only while parsing the header lines.
                holdColumns.Clear();
                foreach (var column in ColumnsMappingEntities)
                {
                    // The handler is attached only after every property is set, so the loader's
                    // own assignments never reach ColumEntityPropertyChanged.
                    column.PropertyChanged += ColumEntityPropertyChanged;
                    column.BeginEdit();
                }
                // A mapping read whole from the database is treated as already meeting every
                // requirement, so the required list is emptied rather than recomputed. After a
                // failed read it stays full, which keeps Save disabled.
                _requiredDataColumns.Clear();
            }
            catch (Exception e)
            {
                // A failed read is only logged. Entities created before the error stay in the
                // collection.
                Log.Error(e.Message, e);
            }
            finally
            {
                if(sr != null)
                {
                    sr.Close();
                    sr.Dispose();
                }
                // Refreshes the required panel on both paths, showing an empty list after a
                // successful read and the full list after a failure.
                UpdateRequiredFields();
                Cursor = Cursors.Arrow;
            }
        }
        /// <summary>
        /// Update the columns
        /// </summary>
        private void UpdateColumns()
        {
            // Declared outside the try so the finally block can close the text reader.
            StreamReader sr = null;

            // Shows a wait cursor for the whole load. The finally block always restores the arrow.
            Cursor = Cursors.Wait;
            try
            {
                // Entities and values are cleared together, because each value list is keyed by an
                // entity's Identity and the two must stay in step.
                ColumnsMappingEntities.Clear();
                _coumnValues.Clear();
                if (IsTextFile)
                {
                    char sep;
                    //check which kind of separator we should use.
                    if (Separator.ToUpper() == "TAB")
                    {
                        // "TAB" in any case selects a tab. Any other setting uses its first
                        // character, so "," or ";" split on that character.
                        sep = '\t';
                    } else
                    {
                        sep = Separator[0];
                    }
                    sr = new StreamReader(FileName);
                    string currentLine;
                    int i= 0 ;
                    while ((currentLine = sr.ReadLine()) != null)
                    {
                        var columns = currentLine.Split(new[] { sep });
                        //if this the header line
                        if(i==0)
                        {
                            //if there is an headers, take them for the data, otherwise, insert generic headers.
                            if (HasHeaders)
                            {
                                // With headers, each header text becomes the column name and the
                                // default "other" texts, and the line is not stored as data.
                                foreach (string header in columns)
                                {
                                    ColumnsMappingEntity column = new ColumnsMappingEntity();
                                    _coumnValues.Add(column.Identity, new List<string>());
                                    ColumnsMappingEntities.Add(column);
                                    column.ColumnName = header;
                                    column.SampleValues = string.Empty;
                                    column.OtherUnitsInfo = header;
                                    column.OtherTypeInfo = header;
                                }
                                //skip read next line, its the header
                                i++;
                                // Moves to the next line so the header is never added as values.
                                continue;
                            } 
                            // if there is no header, we will generate them per conversion
                            for (int c = 0; c < columns.Count(); c++)
                            {
                                // Without headers, names Column0, Column1 and so on are generated,
                                // and the first line falls through to be stored as data. Example:
                                // "a,b,c" creates Column0 to Column2 and stores a, b and c as
                                // their first values.
                                ColumnsMappingEntity column = new ColumnsMappingEntity();
                                _coumnValues.Add(column.Identity, new List<string>());
                                ColumnsMappingEntities.Add(column);
                                column.ColumnName = "Column" + c;
                                column.SampleValues = string.Empty;
                                column.OtherUnitsInfo = column.ColumnName;
                                column.OtherTypeInfo = column.ColumnName;
                            }
                        }
                        // Lines with a different field count are never stored. Example: with three
                        // columns, the line "1,2" has two fields and is skipped or stops the load.
                        if (columns.Count() != _coumnValues.Count)
                        {
                            Log.WarnFormat("Line {0} contains {1} fields while expecting {2} fields",currentLine,columns.Count(),_coumnValues.Count);
                            // WinApplyToAll.ApplyToAll is keyed by the template's file name. Once
                            // Ignore All sets the entry to true, later mismatched lines are
                            // skipped with only a log entry.
                            if(WinApplyToAll.ApplyToAll == null || !WinApplyToAll.ApplyToAll.ContainsKey(_templateFilesRow.FileName) || !WinApplyToAll.ApplyToAll[_templateFilesRow.FileName])
                            {
                                var msg =
                                    string.Format(
                                        "Invalid row in file {0}: \n{1}\nThe row contains {2} column(s) while we are expecting {3} column(s)\nPress Ignore, to ignore the line, Ignore All to ignore all future rows like this one or Cancel to stop loading the file.",
                                        Path.GetFileName(FileName), currentLine, columns.Count(),
                                        _coumnValues.Count);
                                WinApplyToAll winApplyToAll = new WinApplyToAll(msg,_templateFilesRow.FileName, true) {Owner = this};
                                winApplyToAll.ShowDialog();
                                // Cancel stops reading, and lines stored before it stay loaded.
                                // Ignore skips just this line.
                                if (winApplyToAll.DialogResult == false)
                                {
                                    break;
                                }
                                continue;
                            }

                            Log.WarnFormat("Ignored line: {0}", currentLine);
                            continue;
                        }
                        for (int c = 0; c < columns.Count(); c++)
                        {
                            var field = columns[c];
                            // One pair of surrounding double quotes is removed. Example: "abc" in
                            // quotes is stored as abc, while a field with a quote at only one end
                            // is kept unchanged.
                            if (field.StartsWith("\"") && field.EndsWith("\""))
                            {
                                field = field.Substring(1, field.Length - 2);
                            }
                            // Each field goes to the column at the same position, so every
                            // accepted line adds exactly one value to every list.
                            _coumnValues[ColumnsMappingEntities[c].Identity].Add(field);
                            // if the sample holder is shorter than the maximum allowed, concat the text to it
                            if (ColumnsMappingEntities[c].SampleValues.Length < CharacterForSampleData)
                                ColumnsMappingEntities[c].SampleValues += field + ",";
                            // if we sample holder is bigger the the maximum allowed, we should truncate it.
                            if (ColumnsMappingEntities[c].SampleValues.Length > CharacterForSampleData)
                                ColumnsMappingEntities[c].SampleValues = ColumnsMappingEntities[c].SampleValues.Substring(0, CharacterForSampleData);
                        }
                        i++;
                    }
                    // The change handler is attached only after loading, so filling the entities
                    // does not trigger any checks.
                    foreach (var columnsMappingEntity in ColumnsMappingEntities)
                    {
                        columnsMappingEntity.PropertyChanged += ColumEntityPropertyChanged;
                        columnsMappingEntity.BeginEdit();
                    }
                }
                else
                {
                    // handle excel files
                    using (FileStream fsc = new FileStream(FileName, FileMode.Open, FileAccess.Read))
                    {
                        // An extension of .XLS in any case opens the binary reader. Any other
                        // extension is read as an OpenXml workbook.
                        using (IExcelDataReader reader = Path.GetExtension(FileName).ToUpper() == ".XLS"
                                ? ExcelReaderFactory.CreateBinaryReader(fsc)
                                : ExcelReaderFactory.CreateOpenXmlReader(fsc))
                        {
                            try
                            {
                                // With this flag set the reader takes the first row as column
                                // names. Otherwise it supplies its own names and the first row
                                // stays data.
                                reader.IsFirstRowAsColumnNames = HasHeaders;
                                DataSet result = reader.AsDataSet();
                                ColumnsMappingEntities.Clear();
                                // The worksheet is picked by the name held in SelectedWorksheet,
                                // which UpdateData sets from the workbook's table names.
                                var worksheet = result.Tables[SelectedWorksheet];
                                foreach (DataColumn column in worksheet.Columns)
                                {
                                    ColumnsMappingEntity tableColumn = new ColumnsMappingEntity();
                                    List<string> values = new List<string>();
                                    _coumnValues.Add(tableColumn.Identity, values);
                                    ColumnsMappingEntities.Add(tableColumn);
                                    // DataColumn.ToString returns the column name, which is also
                                    // used below as the key into each row.
                                    tableColumn.ColumnName = column.ToString();
                                    tableColumn.SampleValues = string.Empty;
                                    tableColumn.OtherUnitsInfo = column.ToString();
                                    tableColumn.OtherTypeInfo = column.ToString();
                                    // Attached before the sample values are set, but the handler
                                    // reacts only to ColumnType, ColumnUnits and OtherTypeInfo, so
                                    // sample updates have no effect there.
                                    tableColumn.PropertyChanged += ColumEntityPropertyChanged;
                                    for (int i = 0; i < column.Table.Rows.Count; i++)
                                    {
                                        // Unlike the text branch, the sample is cut to 20
                                        // characters once, after all rows are read.
                                        if (tableColumn.SampleValues.Length < CharacterForSampleData)
                                            tableColumn.SampleValues += worksheet.Rows[i][tableColumn.ColumnName] + ",";
                                        values.Add(worksheet.Rows[i][tableColumn.ColumnName].ToString());
                                    }
                                    if (tableColumn.SampleValues.Length > CharacterForSampleData)
                                        tableColumn.SampleValues = tableColumn.SampleValues.Substring(0, CharacterForSampleData);
                                    tableColumn.BeginEdit();
                                }
                                // The workbook's DataSet is used only to copy values into
                                // _coumnValues and is released here.
                                result.Clear();
                                result.Dispose();
                            }
                            catch (Exception e)
                            {
                                // An Excel read error is only logged. Columns built before it stay
                                // loaded.
                                Log.Error(e.Message, e);
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Log.Error(e.Message, e);
                // Errors outside the Excel reader, such as a missing file, are also shown to the
                // user.
                DrabelioCommonUtils.MessageBoxErrorOk(
                    string.Format("Failed to map file columns, please send the following message to support\n{0}",
                                  e.Message));
            }
            finally
            {
                if (sr != null)
                {
                    sr.Close();
                    sr.Dispose();
                }
                //clear the applyAll cache
                if(WinApplyToAll.ApplyToAll != null)
                WinApplyToAll.ApplyToAll.Clear();
                // Runs on every path, together with clearing the Ignore All cache so the next load
                // asks again.
                Cursor = Cursors.Arrow;
            }
            // Newly loaded columns have no types yet, so the required list goes back to the full
            // snapshot before the panel is refreshed.
            _requiredDataColumns.Clear();
            _requiredDataColumns.AddRange(_originalRequiredDataColumns);
            UpdateRequiredFields();
        }

        /// <summary>
        /// Recomputes all mapping checks after one entity changes: the required columns on a type
        /// change, the missing units on a type or unit change, and the duplicates on a type or
        /// other-type change.
        /// </summary>
        private void ColumEntityPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            try
            {
                if (sender is ColumnsMappingEntity)
                {
                    var colEntity = sender as ColumnsMappingEntity;
                    DRABELIORefDataset.REF_DataColumnCodesRow parentRow ;
                    if (e.PropertyName == "ColumnType")
                    {
                        // Choosing a real code, one that does not contain "OTHER" in any case,
                        // clears the other-type text and applies the code's DefaultUnit when one
                        // is set.
                        if (colEntity.ColumnType != null && !colEntity.ColumnType.ToUpper().Contains("OTHER"))
                        {
                            colEntity.OtherTypeInfo = "";
                            parentRow = _dataColumnsCodes.FirstOrDefault(p => p.DataColumnCode == colEntity.ColumnType);
                            if (parentRow != null && !parentRow.IsDefaultUnitNull() && !string.IsNullOrEmpty(parentRow.DefaultUnit))
                            {
                                colEntity.ColumnUnits = parentRow.DefaultUnit;
                            }
                        }
                        // The required list is rebuilt from the snapshot on every type change, not
                        // edited in place, so clearing a type brings its requirement back.
                        _requiredDataColumns.Clear();
                        _requiredDataColumns.AddRange(_originalRequiredDataColumns);
                        //if the column value is in the required list, remove this item from the required list
                        var findMatching = ColumnsMappingEntities.SelectMany(p => _originalRequiredDataColumns, (p, n) => new { p, n }).Where(c => c.p.ColumnType == c.n.DataColumnCode).Select(c => c.n);
                        if (findMatching.Count() > 0)
                        {
                            // Removes every required row whose RequirementLevel equals that of a
                            // mapped required code. Example: if two codes share level 2, mapping
                            // either one removes both, so either satisfies that level.
                            var founds = _requiredDataColumns.SelectMany(p => findMatching, (p, f) => new { p, f }).Where(c => c.p.RequirementLevel == c.f.RequirementLevel).Select(c => c.p);
                            _requiredDataColumns.RemoveAll(p => founds.Contains(p));
                        }
                        // Rewrites the required panel from the recomputed list.
                        UpdateRequiredFields();
                    }
                    if (e.PropertyName == "ColumnUnits" || e.PropertyName == "ColumnType")
                    {
                        // A real unit choice clears the other-unit text. "Other" choices keep it
                        // for saving.
                        if (colEntity.ColumnUnits != null && !colEntity.ColumnUnits.ToUpper().Contains("OTHER"))
                        {
                            colEntity.OtherUnitsInfo = "";
                        }
                        _fieldsWithMissingUnits.Clear();
                        // Lists one entry per column whose type has UnitesRequired set and whose
                        // units are empty. Example: the same such code mapped on two columns
                        // without units is listed twice.
                        var findMatchingUnits = ColumnsMappingEntities.SelectMany(p => _fieldsWhereUnitsAreRequired, (p, n) => new { p, n }).Where(c => c.p.ColumnType == c.n.DataColumnCode && string.IsNullOrEmpty(c.p.ColumnUnits)).Select(c => c.n);
                        _fieldsWithMissingUnits.AddRange(findMatchingUnits);
                        // Refreshes the missing-units panel and may play its flash when the list
                        // has just become empty.
                        UpdateRequiredUnits();
                    }
                    if (e.PropertyName == "ColumnType" || e.PropertyName == "OtherTypeInfo" )
                    {
                        #region Check Duplicates
                        // Each column's duplicate key is its upper-cased type, or its upper-cased
                        // other text when the type contains "OTHER". Example: two "Other" columns
                        // with texts "Depth" and "depth" both give "DEPTH". Empty keys are never
                        // counted as duplicates.
                        var typeKeys = ColumnsMappingEntities.Select(m => new System.Tuple<string, string>(string.IsNullOrEmpty(m.ColumnType) ? string.Empty : m.ColumnType.ToUpper(),
                                                                 (string.IsNullOrEmpty(m.OtherTypeInfo) ? string.Empty : m.OtherTypeInfo.ToUpper()))).Select(n => n.Item1.Contains("OTHER") ? n.Item2 : n.Item1);
                        var repeated = typeKeys.GroupBy(c => c).Where(g => g.Count() > 1 && !string.IsNullOrEmpty(g.Key)).Select(g => g.Key);
                        #endregion
                        // Any duplicate makes IsValid false and so disables Save, Save
                        // Configuration and Fill Remaining.
                        _isDuplicates = repeated.Count() > 0;
                        foreach (var column in ColumnsMappingEntities)
                        {
                            // With no duplicates every column is reset to black, which clears any
                            // red left from an earlier clash.
                            if (_isDuplicates == false)
                            {
                                column.ColumnTypeColor = Brushes.Black;
                                column.OtherColumnTypeColor = Brushes.Black;
                                continue;
                            }
                            
                            // An empty or "Other" type is checked by its other text and colors
                            // only that field. A real type colors the type field, so only the
                            // field that clashes turns red.
                            bool other = string.IsNullOrEmpty(column.ColumnType) || column.ColumnType.ToUpper().Contains("OTHER");
                            // If other ...
                            if (other || (String.IsNullOrEmpty(column.ColumnType) && !String.IsNullOrEmpty(column.OtherTypeInfo)))
                            {
                                column.OtherColumnTypeColor = repeated.Contains(column.OtherTypeInfo.ToUpper()) ? Brushes.Red : Brushes.Black;
                                column.ColumnTypeColor = Brushes.Black;
                            }
                            else if (!String.IsNullOrEmpty(column.ColumnType))
                            {
                                column.ColumnTypeColor = repeated.Contains(column.ColumnType.ToUpper()) ? Brushes.Red : Brushes.Black;
                                column.OtherColumnTypeColor = Brushes.Black;
                            }
                        }
                    }
                }

            } catch (Exception ex)
            {
                // Errors are only logged, so a failing check leaves the previous state in place.
                Log.Error(ex.Message, ex);
            }
        }

        /// <summary>
        /// Update the spreadsheet
        /// </summary>
        private void UpdateData()
        {
            string extension = null;
            //if file name is emtpty, return this function.
            if (string.IsNullOrEmpty(FileName))
            {
                // Nothing to load until a file has been chosen.
                return ;
            }

            // .CSV and .TXT in any case count as text. Any other extension is read as Excel. A
            // file without an extension keeps the previous IsTextFile value.
            extension = Path.GetExtension(FileName);
            if (!string.IsNullOrEmpty(extension))
            {
                IsTextFile = extension.ToUpper() == ".CSV" || extension.ToUpper() == ".TXT" ;
            }
            Cursor = Cursors.Wait;
            try
            {
                if (IsTextFile)
                {
                    // Text files have no worksheets, so the selector is hidden and the columns are
                    // read directly.
                    WorkSheetSelectorVisibility = Visibility.Collapsed;
                    UpdateColumns();
                }
                else
                {
                    WorkSheetSelectorVisibility = Visibility.Visible;
                    //get work sheets
                    using (FileStream fsc = File.Open(FileName, FileMode.Open, FileAccess.Read))
                    {
                        // IsTextFile is false on this branch, so the reader is always one of the
                        // two Excel readers. It is opened here only to list the sheet names.
                        using (IExcelDataReader reader = IsTextFile
                            ? null
                            : (Path.GetExtension(FileName).ToUpper() == ".XLS"
                                ? ExcelReaderFactory.CreateBinaryReader(fsc)
                                : ExcelReaderFactory.CreateOpenXmlReader(fsc)))
                        {
                            try
                            {
                                // Uses the same header setting as UpdateColumns so the reader is
                                // configured the same way in both places.
                                reader.IsFirstRowAsColumnNames = HasHeaders;
                                DataSet result = reader.AsDataSet();
                                Worksheets.Clear();
                                foreach (DataTable worksheet in result.Tables)
                                {
                                    Worksheets.Add(worksheet.TableName);
                                }
                                // Defaults to the first sheet. ExecutedSelectDataCommand sets
                                // _ignoreEvents around this call, so CmboWorkSheetSelectionChanged
                                // skips its reload and UpdateColumns runs once, explicitly, below.
                                SelectedWorksheet = Worksheets.First();
                            }
                            catch (Exception ex)
                            {
                                Log.Error(ex.Message, ex);
                                DrabelioCommonUtils.MessageBoxErrorOk(ex.Message);
                            }
                        }
                    }
                    // If no sheet was chosen, the first sheet whose name has no "#" is preferred,
                    // then the first sheet.
                    if (string.IsNullOrEmpty(SelectedWorksheet))
                    {
                        SelectedWorksheet = Worksheets.First(p => !p.Contains("#"));
                        if (string.IsNullOrEmpty(SelectedWorksheet))
                        {
                            SelectedWorksheet = Worksheets.First();
                        }
                    }
                    // Reads the chosen sheet's columns and values.
                    UpdateColumns();
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex.Message, ex);
                DrabelioCommonUtils.MessageBoxErrorOk(ex.Message);
            }
            finally
            {
                Cursor = Cursors.Arrow;
            }
        }

        /// <summary>
        /// Always false before the constructor finishes. Afterwards it needs the Validator result,
        /// no remaining required columns, no missing required units and no duplicate types.
        /// </summary>
        private bool IsValid()
        {
            if (_started)
            {
                bool valid = Validator.IsValid(this); ;
                valid &= _requiredDataColumns.Count == 0;
                valid &= _fieldsWithMissingUnits.Count == 0;
                valid &= _isDuplicates == false;
                return valid;
            }
            return false;
        }
        /// <summary>
        /// Check whatever column mapping has been modified
        /// </summary>
        /// <returns></returns>
        private bool IsMappingdirty()
        {
            // True when at least one column entity reports IsDirty.
            return ColumnsMappingEntities.FirstOrDefault(p => p.IsDirty) != null;
        }

        /// <summary>
        /// Save column mapping
        /// </summary>
        /// <returns></returns>
        private bool SaveColumnsMapping()
        {
            bool retVal = false;
            Cursor = Cursors.Wait;
            DataColumnsTableAdapter dc = null;
            TemplateFilesTableAdapter tf = null; 
            try
            {
                dc = new DataColumnsTableAdapter();
                // Deletes each previously stored DataColumns row by id, so a save replaces the
                // earlier mapping.
                if (_dataColumnsDataTable != null && _dataColumnsDataTable.Count != 0)
                {
                    foreach (var dataColumnsRow in _dataColumnsDataTable)
                    {
                        dc.DeleteByColumnId(dataColumnsRow.DataColumnId);
                    }
                    _dataColumnsDataTable.Dispose();
                    _dataColumnsDataTable = null;
                }
                _dataColumnsDataTable = new DRABELIODataSet.DataColumnsDataTable();
                // Required columns keep their RequirementLevel as sort order. Optional and unknown
                // columns get max+1, max+2 and so on in Identity order, so they sort after every
                // required one. Example: with max 5, a level-2 column keeps 2 and two optional
                // columns get 6 and 7.
                var max = _dataColumnsCodes.Max(w => w.RequirementLevel);
                //first find all the none required columns and update the sort ordering, so they will appear in the right order
                foreach (var dataColum in ColumnsMappingEntities.OrderBy(p => p.Identity))
                {
                    var requirementLevels = _dataColumnsCodes.Where(c => c.DataColumnCode == dataColum.ColumnType).Select(c => c.RequirementLevel).ToList();
                    int sortOrder;
                    if (requirementLevels.Count() > 0)
                    {

                        sortOrder = requirementLevels[0];
                        if (sortOrder == 0)
                        {
                            sortOrder = ++max;
                        }
                    }
                    else
                    {
                        sortOrder = ++max;
                    }
                    dataColum.SortOrder = sortOrder;
                    // "Other" columns store their typed text instead of the choice. Example: type
                    // "Other? - define:" with OtherTypeInfo "Depth2" is stored as "Depth2", and
                    // likewise for units.
                    var colVal = dataColum.ColumnType.ToUpper().Contains("OTHER") ? dataColum.OtherTypeInfo : dataColum.ColumnType;
                    var colUnit = dataColum.ColumnUnits.ToUpper().Contains("OTHER") ? dataColum.OtherUnitsInfo : dataColum.ColumnUnits;
                    // _configurationId is stored with each row. It is 0 unless a configuration was
                    // loaded or saved after the last file selection.
                    dc.Insert(_reportId,_templateFilesRow.TemplateID,_configurationId,(short)_templateType, colVal,
                              dataColum.OtherTypeInfo, colUnit, dataColum.OtherUnitsInfo,
                              dataColum.Accuracy, "", (short)sortOrder, dataColum.AssayDesc, dataColum.LowerDetectLimitNum,
                              dataColum.UpperDetectLimitNum, dataColum.PreferredFlag, colVal, dataColum.SampleValues, dataColum.AssayCompany);
                    // The entity takes the stored values, so the H1000 and H1001 lines written
                    // below carry the resolved type and unit text that LoadColumnsFromDatabase
                    // maps back.
                    dataColum.ColumnType = colVal;
                    dataColum.ColumnUnits = colUnit;
                }
                //reload the columns
                _dataColumnsDataTable = dc.GetDataByTemplateIdAndTemplateTypeId(_templateFilesRow.TemplateID,
                                                                               (short)_templateType);
                // update the row in the database..... nothing simpler at the monemnt
                tf = new TemplateFilesTableAdapter();
                // The writer wraps gzip over memory. Closing the writer below flushes and closes
                // the gzip stream, which completes the compressed data before ms.ToArray reads it.
                MemoryStream ms = new MemoryStream();
                GZipStream gzip = new GZipStream(ms, CompressionMode.Compress);
                TextWriter textWriter = new StreamWriter(gzip);
                //first write the columns names
                var orderedColumnMappings =
                    ColumnsMappingEntities.OrderBy(p => p.Identity).OrderBy(d => d.SortOrder);
                // The sort is by SortOrder, and OrderBy is stable, so ties keep Identity order.
                // The query is re-run for every line, so headers and data stay in the same column
                // order. The trailing tab after each type leaves an empty last field, which the
                // loader skips.
                var line = orderedColumnMappings.Aggregate("H1000\t", (current, column) => current + (column.ColumnType + "\t"));
                textWriter.WriteLine(line);
                // Units are written in the same column order as the types.
                line = orderedColumnMappings.Aggregate("H1001\t", (current, column) => current + (column.ColumnUnits + "\t"));
                textWriter.WriteLine(line);
                //write assay description when the template is a surface analysis
                if ((_templateType == DrabelioTemplateTypes.SurfaceAnalysis || _templateType == DrabelioTemplateTypes.DownholeAnalysis || _templateType == DrabelioTemplateTypes.DSurfaceAnalysisQa || _templateType == DrabelioTemplateTypes.SurfaceAnalysisQa) && EditAssaysCommand.IsEnabled)
                {
                    // Assay lines are written only for analysis templates with the assay command
                    // enabled. The lower and upper limits are left blank for columns without an
                    // AssayDesc.
                    Log.Debug("Surface template");
                    // Write Assay description
                    textWriter.WriteLine(orderedColumnMappings.Aggregate("H1002", (current, p) =>  current + ("\t" + p.AssayDesc)));
                    // write Lower detection limit
                    textWriter.WriteLine(orderedColumnMappings.Aggregate("H1003", (current, p) => current + ("\t" + (String.IsNullOrEmpty(p.AssayDesc) ? "": p.LowerDetectLimitNum))));
                    // write accuracy
                    textWriter.WriteLine(orderedColumnMappings.Aggregate("H1004", (current, p) => current + ("\t" + p.Accuracy)));
                    // write upper limit
                    textWriter.WriteLine(orderedColumnMappings.Aggregate("H1005", (current, p) => current + ("\t" + (String.IsNullOrEmpty(p.AssayDesc) ? "" : p.UpperDetectLimitNum) )));
                    // write preffered flag
                    textWriter.WriteLine(orderedColumnMappings.Aggregate("H1006", (current, p) => current + ( "\t" + (p.PreferredFlag ? "P" : "") )));
                    // write assay company
                    textWriter.WriteLine(orderedColumnMappings.Aggregate("H1007", (current, p) => current + ("\t" + p.AssayCompany)));
                } else
                {
                    // Other templates store only the accuracy line.
                    textWriter.WriteLine(orderedColumnMappings.Aggregate("H1004", (current, p) => current + ("\t" + p.Accuracy)));
                }
                //write values.
                int valuesCount = 0;
                if (ColumnsMappingEntities.Any())
                {
                    // The record count is taken from the first column, because every accepted
                    // input line added one value to every column.
                    valuesCount = _coumnValues[ColumnsMappingEntities.First().Identity].Count;
                    for (int i = 0; i < valuesCount; i++)
                    {
                        // Each D line lists the values in the header order. GetNiceValue keeps
                        // tabs and line breaks out of the stored cells.
                        line = orderedColumnMappings.Aggregate("D", (current, column) => current + ("\t" + GetNiceValue(_coumnValues[column.Identity][i])));
                        textWriter.WriteLine(line);
                    }
                }
                textWriter.Flush();
                textWriter.Close();
                var output = ms.ToArray();
                // The template row gets the record count, the file type and the compressed bytes,
                // and Update writes it to the database.
                _templateFilesRow.NumberOfRecords = valuesCount;
                _templateFilesRow.FileType = (short)FileTypes.MappedName;
                _templateFilesRow.File = output;
                tf.Update(_templateFilesRow);
                retVal = true;

            }
            catch (Exception e)
            {
                Log.Error(e.Message, e);
                // Any failure is reported and the method returns false, which makes
                // ExecutedSaveCommand close with DialogResult false.
                DrabelioCommonUtils.MessageBoxErrorOk("Failed to import data into database, please insure that the file is on the right format, and try again.\nThe error: " + e.Message);
            }
            finally
            {
                if (dc != null)
                {
                    dc.Dispose();
                }
                if(tf != null)
                {
                    tf.Dispose();
                }
                Cursor = Cursors.Arrow;
            }
            return retVal;
        }

        private string GetNiceValue(string orignal)
        {
            // The stored lines are tab-separated, one record a line, so a tab or line break inside a
            // cell (a multi-line spreadsheet cell) becomes a space; otherwise it would split the line.
            string retVal = orignal.Replace('\t', ' ').Replace('\r', ' ').Replace('\n', ' ');
            try
            {
                double number ;
                if(double.TryParse(orignal,out number))
                {
                    // Numeric cells are rewritten in the current culture's default format.
                    // Example: "1.50" becomes "1.5". Text that does not parse is kept as is,
                    // but for tabs and line breaks.
                    retVal = number.ToString();
                }
            }
            catch (Exception)
            {
                
            }
            return retVal;
        }

        #region Events

        /// <summary>
        /// whatever the Save command can execute
        /// </summary>
        public void CanExecuteSaveCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            // Save needs IsValid, then a type and units on every column, then other text for every
            // "Other? - define:" choice. Example: units set to "Other? - define:" with empty
            // OtherUnitsInfo keeps Save disabled.
            e.CanExecute = IsValid();
            if (e.CanExecute)
            {
                e.CanExecute = ColumnsMappingEntities.FirstOrDefault(p => String.IsNullOrEmpty(p.ColumnUnits) || string.IsNullOrEmpty(p.ColumnType)) == null;
                if (e.CanExecute)
                {
                    e.CanExecute = ColumnsMappingEntities.FirstOrDefault(p => ( p.ColumnUnits == "Other? - define:" && string.IsNullOrEmpty(p.OtherUnitsInfo)) || (p.ColumnType == "Other? - define:" && string.IsNullOrEmpty(p.OtherTypeInfo))) == null;
                }
            }
        }

        /// <summary>
        /// whatever the save configuraiiton command can execute.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CanExecutedSaveConfiguration(object sender, CanExecuteRoutedEventArgs e)
        {
            // Saving a configuration applies exactly the same three checks as Save.
            e.CanExecute = IsValid();
            if (e.CanExecute)
            {
                e.CanExecute = ColumnsMappingEntities.FirstOrDefault(p => string.IsNullOrEmpty(p.ColumnUnits) || string.IsNullOrEmpty(p.ColumnType)) == null;
                if(e.CanExecute)
                {
                    e.CanExecute = ColumnsMappingEntities.FirstOrDefault(p => (p.ColumnUnits == "Other? - define:" && string.IsNullOrEmpty(p.OtherUnitsInfo)) || (p.ColumnType == "Other? - define:" && string.IsNullOrEmpty(p.OtherTypeInfo))) == null;
                }
            }
        }

        /// <summary>
        /// Executed when the has headers checkbox is checked/unchecked, reload the columns values.
        /// </summary>
        /// <param name="obj"></param>
        private void ExecutedHasHeaders(object obj)
        {
            // Ignored during setup and file loads. Only text files are reloaded here; Excel files
            // are not reloaded by this toggle.
            if (!_ignoreEvents)
            {
                if(IsTextFile)
                {
                    UpdateData();
                }
            }
        }
        /// <summary>
        /// On configuration save command executed.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ExecutedSaveConfiguration(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                WpfSaveConfiruation winSave = new WpfSaveConfiruation(){Owner = this};
                // Nothing is written unless the name dialog returns true.
                if (winSave.ShowDialog().GetValueOrDefault() && winSave.DialogResult.HasValue)
                {
                    Log.Debug("Saving to new configuration name: " + winSave.ConfigurationName);
                    using (var configAdapter = new ConfigurationTableTableAdapter())
                    {
                        using (var columnsConfigAdapter = new ConfigurationColumnsTableTableAdapter())
                        {
                            // The new id is the current maximum plus one, or 1 when no
                            // configuration exists. Example: a maximum of 7 gives 8.
                            var max = configAdapter.GetMaxConfigurationId();
                            int finalConfigId = 1;
                            if(max.HasValue)
                                finalConfigId = max.Value + 1;
                            configAdapter.Insert(finalConfigId,winSave.ConfigurationName,(int)_templateType);
                            // Points the window at the new configuration, which disables loading
                            // it again and is written into DataColumns on the next save.
                            _configurationId = finalConfigId;
                            foreach (var columnsMappingEntity in ColumnsMappingEntities)
                            {
                                // One row per column, keyed by ColumnName, which
                                // ExecutedLoadConfiguration later matches against the columns of a
                                // file.
                                columnsConfigAdapter.Insert(_configurationId, columnsMappingEntity.ColumnName,
                                                            columnsMappingEntity.ColumnType,
                                                            columnsMappingEntity.OtherTypeInfo,
                                                            columnsMappingEntity.ColumnUnits,
                                                            columnsMappingEntity.OtherUnitsInfo,
                                                            columnsMappingEntity.Accuracy, columnsMappingEntity.AccuracyValue,
                                                            columnsMappingEntity.AssayDesc, columnsMappingEntity.LowerDetectLimitNum,
                                                            columnsMappingEntity.UpperDetectLimitNum, columnsMappingEntity.PreferredFlag, columnsMappingEntity.AssayCompany);
                            }
                            // Refills the configuration list, refreshes the combo's items and then
                            // selects the new row by id.
                            Configuration.Clear();
                            configAdapter.FillByTemplateTypeId(Configuration,(int)_templateType);
                            //update the selection in the UI
                            _configurations.GetBindingExpression(ItemsControl.ItemsSourceProperty).UpdateTarget();
                            SelectedConfigurationIndex = Configuration.Select((item, index) => new { index, item.ConfigurationId }).Where(i => i.ConfigurationId == _configurationId).First().index;
                        }
                    }
                }
            }catch (Exception ex)
            {
                Log.Error(ex.Message, ex);
            }
        }

        /// <summary>
        /// When the Select Data Command made the application file dialog pops up and allow user to select the file.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ExecutedSelectDataCommand(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                // A newly chosen file is no longer tied to any earlier configuration.
                _configurationId = 0;
                OpenFileDialog openFileDlg = new OpenFileDialog()
                                                 {
                                                     Title = "Select Data File",
                                                     Filter = Properties.Resources.DRABELIO_DataSourcesSupportedFormats,
                                                     Multiselect = false,
                                                     CheckFileExists = true,
                                                     CustomPlaces = DrabelioCommonUtils.CustomPlaces
                                                 };
                bool? result = openFileDlg.ShowDialog();
                // Process open file dialog box results
                if (result.Value)
                {
                    // FileName must be set before UpdateData, which returns at once while it is
                    // empty.
                    FileName = openFileDlg.FileName;
                    // Prevents the header and worksheet handlers from reloading a second time
                    // while UpdateData runs.
                    _ignoreEvents = true;
                    UpdateData();
                    _ignoreEvents = false;
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex.Message, ex);
            }
        }

        /// <summary>
        /// whatever we can run execute load configuration command.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ExecutedLoadConfiguration(object sender, ExecutedRoutedEventArgs e)
        {
            using (var columnsConfigAdapter = new ConfigurationColumnsTableTableAdapter())
            {
                try
                {
                    // Remembers the applied configuration, which disables loading it again.
                    _configurationId = Configuration[SelectedConfigurationIndex].ConfigurationId;
                    var dataTable = columnsConfigAdapter.GetDataByConfigurationId(_configurationId);
                    foreach (var column in dataTable)
                    {
                        // Matches by exact ColumnName. Configuration columns with no same-named
                        // file column are skipped, and file columns missing from the configuration
                        // keep their current mapping.
                        var existColumn = ColumnsMappingEntities.FirstOrDefault(p => p.ColumnName == column.ColumnName);
                        if (existColumn != null)
                        {
                            existColumn.ColumnType = column.DataColumnCode;
                            existColumn.ColumnUnits = column.UnitCode;
                            existColumn.OtherTypeInfo = column.DataColumnOther;
                            existColumn.OtherUnitsInfo = column.UnitCodeOther;
                            existColumn.Accuracy = column.AccuracyNum;
                        }
                    }
                } catch (Exception ex)
                {
                    Log.Error(ex.Message,ex);
                }
            }
        }

        /// <summary>
        /// Save the mapping and the data to database.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ExecutedSaveCommand(object sender, ExecutedRoutedEventArgs e)
        {
            // Verify that all the assays have units.
            if (_templateType == DrabelioTemplateTypes.SurfaceAnalysis || _templateType == DrabelioTemplateTypes.DownholeAnalysis || _templateType == DrabelioTemplateTypes.DSurfaceAnalysisQa || _templateType == DrabelioTemplateTypes.SurfaceAnalysisQa)
            {
                // Pairs each mapped column with its reference code when that code is an assay,
                // giving type, units and other-unit text.
                var assays = _dataColumnsCodes.SelectMany(p => ColumnsMappingEntities,
                                                             (m, n) => new {m, n}).Where(c => c.m.DataColumnCode == c.n.ColumnType && c.m.IsAssay == true).Select(c => new System.Tuple<string, string, string>(c.n.ColumnType, c.n.ColumnUnits, c.n.OtherUnitsInfo));
                // If no assay column has both units and other-unit text other than "NA", the user
                // is asked, and answering No cancels the save and keeps the window open.
                var match = assays.FirstOrDefault(p => p.Item2 != "NA" && p.Item3 != "NA");
                if(match == null && EditAssaysCommand.IsEnabled)
                {
                    var answer = DrabelioCommonUtils.MessageBoxQuestionYesNo("Do all your assays have a unit of measure?");
                    if(answer == MessageBoxResult.No)
                    {
                        e.Handled = false;
                        return;
                    }
                }
            }
            // handle assay wrong field data.
            if (EditAssaysCommand.IsEnabled)
            {
                // show is true only when no column has any assay detail, in which case the user is
                // warned and the assay dialog opens before saving continues.
                bool show = ColumnsMappingEntities.FirstOrDefault(p => !String.IsNullOrEmpty(p.AssayDesc) || !String.IsNullOrEmpty(p.LowerDetectLimitNum) || !String.IsNullOrEmpty(p.UpperDetectLimitNum)
                                                                       || p.PreferredFlag || !String.IsNullOrEmpty(p.AssayCompany)) == null;
                if (show)
                {
                    DrabelioCommonUtils.MessageBoxWarningOk("Please Add Additional Assay Details!");
                    EditAssaysCommandExecuted(null);
                }
            }

            // Attempt to save.
            if (!SaveColumnsMapping())
            {
                // Setting DialogResult closes the window and tells the caller whether the mapping
                // was stored.
                DialogResult = false;
                e.Handled = false;
            }
            else
            {
                DialogResult = true;
                e.Handled = true;
            }
        }
        /// <summary>
        /// Executed when the cancel columns mapping is executed.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ExecutedCancelCommand(object sender, ExecutedRoutedEventArgs e)
        {
            // Closes without saving anything.
            DialogResult = false;
            e.Handled = true;
        }

        private void ExecutedFillRemaingFields(object sender, ExecutedRoutedEventArgs e)
        {
            // Fills only the missing parts. Example: a column named "Depth2" with no type becomes
            // "Other? - define:" with "Depth2" as other text, and missing units become "Other? -
            // define:" with "NA".
            foreach (var column in ColumnsMappingEntities.Where(p => string.IsNullOrEmpty(p.ColumnType) || string.IsNullOrEmpty(p.ColumnUnits)))
            {
                if (string.IsNullOrEmpty(column.ColumnType))
                {
                    column.ColumnType = "Other? - define:"; 
                    column.OtherTypeInfo = column.ColumnName; //the name of the column as described in the imported file
                }
                if (string.IsNullOrEmpty(column.ColumnUnits))
                {
                    column.ColumnUnits = "Other? - define:"; 
                    column.OtherUnitsInfo = "NA";
                }
            }
            e.Handled = true;
        }

        /// <summary>
        /// We enable this dialog once we open the add assays dlg.
        /// </summary>
        /// <param name="obj"></param>
        private void EditAssaysCommandExecuted(object obj)
        {
            try
            {
                // The dialog receives the same entity collection, so its edits apply to this
                // mapping directly.
                WpfAssayDetailsColumnSelector winAssaysDlg = new WpfAssayDetailsColumnSelector(ColumnsMappingEntities){Owner = this};
                winAssaysDlg.ShowDialog();
            }
            catch (Exception e)
            {
                Log.Error(e.Message, e);
            }
        }

        // Work Sheet Selection changed
        private void CmboWorkSheetSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A worksheet change reloads the columns unless a file load is in progress.
            if (!_ignoreEvents)
            {
                UpdateColumns();
            }
            e.Handled = true;
        }

        /// <summary>
        /// Each element that reports a validation error is added once.
        /// </summary>
        private void ValidationError(object sender, ValidationErrorEventArgs e)
        {
            if(!_isInvalidElements.Contains(sender))
                _isInvalidElements.Add(sender);
            e.Handled = true;
        }

        /// <summary>
        /// An element is removed from the list again when its binding moves a value to the target.
        /// </summary>
        private void TextBoxBindingTargetUpdated(object sender, DataTransferEventArgs e)
        {
            if (_isInvalidElements.Contains(sender))
                _isInvalidElements.Remove(sender);
            e.Handled = true;
        }

        /// <summary>
        /// An element is removed from the list again when its binding moves a value back to the
        /// source.
        /// </summary>
        private void TxtBoxBindingSourceUpdated(object sender, DataTransferEventArgs e)
        {
            if (_isInvalidElements.Contains(sender))
                _isInvalidElements.Remove(sender);
            e.Handled = true;
        }

        /// <summary>
        /// Whatever all the elements was initialized.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ThisInitialized(object sender, EventArgs e)
        {
            // Brings both panels up to date with the current lists.
            UpdateRequiredFields();
            UpdateRequiredUnits();
        }
        /// <summary>
        /// Update the required fields elements.
        /// </summary>
        private void UpdateRequiredFields()
        {
            // Builds the list with each code on its own line, preceded by a newline.
            RequiredFields = "";
            foreach (var required in _requiredDataColumns)
            {
                RequiredFields += "\n" + required.DataColumnCode;
            }
            if (string.IsNullOrEmpty(RequiredFields))
            {
                // When nothing is required, the brush starts yellow, but the animation's From
                // value makes it run once from black to WhiteSmoke over one second, and the text
                // turns white. Otherwise the text is gray.
                var brush = new SolidColorBrush(Colors.Yellow);
                _parRequiredFields.Background = brush;
                ColorAnimation animation = new ColorAnimation
                                               {
                                                   From = Colors.Black, 
                                                   To = Colors.WhiteSmoke, 
                                                   Duration = new Duration(TimeSpan.FromSeconds(1)),
                                                   RepeatBehavior = new RepeatBehavior(1.0f),
                                                   AutoReverse = false, //run yellow blink once,
                                               };
                brush.BeginAnimation(SolidColorBrush.ColorProperty, animation);
                _parRequiredFields.Foreground = Brushes.White;
            } else
            {
                _parRequiredFields.Foreground = Brushes.Gray; 
            }
        }

        /// <summary>
        /// Update required units elements
        /// </summary>
        private void UpdateRequiredUnits()
        {
            // True when the list was not empty before this call, so the flash plays only on the
            // change from some missing units to none. Example: filling the last missing unit
            // flashes, while a list that stays empty does not.
            bool isEmptyUnits = !string.IsNullOrEmpty(FieldsWithMissingRequiredUnits);
            FieldsWithMissingRequiredUnits = "";
            foreach (var field in _fieldsWithMissingUnits)
            {
                FieldsWithMissingRequiredUnits += "\n" + field.DataColumnCode;
            }
            // Before the constructor finishes, only the text color is set and no animation plays.
            if (!_started)
            {
                _parMissignRequiredUnits.Foreground = string.IsNullOrEmpty(FieldsWithMissingRequiredUnits) ? Brushes.WhiteSmoke : Brushes.Gray;
                return;
            }

            if(string.IsNullOrEmpty(FieldsWithMissingRequiredUnits) && isEmptyUnits)
            {
                var brush = new SolidColorBrush(Colors.Yellow);
                _parMissignRequiredUnits.Background = brush;
                ColorAnimation animation = new ColorAnimation
                {
                    From = Colors.Black,
                    To = Colors.WhiteSmoke,
                    Duration = new Duration(TimeSpan.FromSeconds(1)),
                    RepeatBehavior = new RepeatBehavior(1.0f),
                    AutoReverse = false, //run yellow blink once,
                };
                brush.BeginAnimation(SolidColorBrush.ColorProperty, animation);
                _parMissignRequiredUnits.Foreground = Brushes.WhiteSmoke;
            } else if(!string.IsNullOrEmpty(FieldsWithMissingRequiredUnits))
            {
                // While units are still missing, the list is shown in gray.
                _parMissignRequiredUnits.Foreground = Brushes.Gray;
            }
        }
        #endregion

        #region Dependency Properties

        /// <summary>
        /// File name.Dependency Property
        /// </summary>
        public static readonly DependencyProperty FileNameProperty =
            DependencyProperty.Register("FileName", typeof(string), typeof(WpfDrabelioColumnSelector),
                new PropertyMetadata(""));

        /// <summary>
        /// Gets or sets the FileName property. This dependency property 
        /// indicates file name.
        /// </summary>
        public string FileName
        {
            // Set only from the file dialog. UpdateData and UpdateColumns both read it.
            get { return (string)GetValue(FileNameProperty); }
            set { SetValue(FileNameProperty, value); }
        }

        /// <summary>
        /// Required fields Dependency Property
        /// </summary>
        public static readonly DependencyProperty RequiredFieldsProperty =
            DependencyProperty.Register("RequiredFields", typeof(string), typeof(WpfDrabelioColumnSelector),
                new PropertyMetadata(""));

        /// <summary>
        /// Gets or sets the RequiredFields property. This dependency property 
        /// indicates string that holds the missing required fields.
        /// </summary>
        public string RequiredFields
        {
            // Holds the newline-led list of required codes built by UpdateRequiredFields.
            get { return (string)GetValue(RequiredFieldsProperty); }
            set { SetValue(RequiredFieldsProperty, value); }
        }
        /// <summary>
        /// All the missing required units dependency property
        /// </summary>
        public static readonly DependencyProperty FieldsWithMissingRequiredUnitsProperty =
            DependencyProperty.Register("FieldsWithMissingRequiredUnits", typeof(string), typeof(WpfDrabelioColumnSelector),
                new PropertyMetadata(""));

        /// <summary>
        /// Gets or sets the FieldsWithMissingRequiredUnits property. This dependency property 
        /// indicates string that holds all the missing required units.
        /// </summary>
        public string FieldsWithMissingRequiredUnits
        {
            // Holds the newline-led list of codes that still need units, built by
            // UpdateRequiredUnits.
            get { return (string)GetValue(FieldsWithMissingRequiredUnitsProperty); }
            set { SetValue(FieldsWithMissingRequiredUnitsProperty, value); }
        }

        /// <summary>
        /// IsTextFile dependency property.
        /// </summary>
        public static readonly DependencyProperty IsTextFileProperty =
            DependencyProperty.Register("IsTextFile", typeof(bool), typeof(WpfDrabelioColumnSelector),
                new PropertyMetadata(false));

        /// <summary>
        /// Gets or sets the IsTextFile property. This dependency property 
        /// indicates binaryx flag that set to true when the given file type.
        /// </summary>
        public bool IsTextFile
        {
            // Set by UpdateData from the file extension. Decides between the text and Excel
            // branches and whether the header toggle reloads.
            get { return (bool)GetValue(IsTextFileProperty); }
            set { SetValue(IsTextFileProperty, value); }
        }

        /// <summary>
        /// separator dependency property
        /// </summary>
        public static readonly DependencyProperty SeparatorProperty =
            DependencyProperty.Register("Separator", typeof(string), typeof(WpfDrabelioColumnSelector),
                new PropertyMetadata("Tab"));

        /// <summary>
        /// Gets or sets the Separator property. This dependency property 
        /// indicates the separator type that is user for text file
        /// </summary>
        public string Separator
        {
            // Defaults to "Tab", which UpdateColumns compares case-insensitively with "TAB". Any
            // other value is used by its first character.
            get { return (string)GetValue(SeparatorProperty); }
            set { SetValue(SeparatorProperty, value); }
        }

        /// <summary>
        /// HasHeaders Dependency properties
        /// </summary>
        public static readonly DependencyProperty HasHeadersProperty =
            DependencyProperty.Register("HasHeaders", typeof(bool), typeof(WpfDrabelioColumnSelector),
                new PropertyMetadata(true));

        /// <summary>
        /// Gets or sets the HasHeaders property. This dependency property 
        /// indicates has headers flag binding to the file has headers.
        /// </summary>
        public bool HasHeaders
        {
            // Defaults to true, so the first line or row is taken as headers unless the user
            // clears it.
            get { return (bool) GetValue(HasHeadersProperty); }
            set { SetValue(HasHeadersProperty, value); }
        }
        /// <summary>
        /// WorkSheetSelectorVisibility Dependency property
        /// </summary>
        public static readonly DependencyProperty WorkSheetSelectorVisibilityProperty =
            DependencyProperty.Register("WorkSheetSelectorVisibility", typeof(Visibility), typeof(WpfDrabelioColumnSelector),
                new PropertyMetadata(Visibility.Collapsed));

        /// <summary>
        /// Gets or sets the WorkSheetSelectorVisibility property. This dependency property 
        /// indicates whatever we should show or hide the worksheets.
        /// </summary>
        public Visibility WorkSheetSelectorVisibility
        {
            // Shown only for Excel files, as set in UpdateData.
            get { return (Visibility) GetValue(WorkSheetSelectorVisibilityProperty); }
            set { SetValue(WorkSheetSelectorVisibilityProperty, value); }
        }

        /// <summary>
        /// Selected worksheet property.
        /// </summary>
        public static readonly DependencyProperty SelectedWorksheetProperty =
            DependencyProperty.Register("SelectedWorksheet", typeof(string), typeof(WpfDrabelioColumnSelector),
                                        new PropertyMetadata(""));

        /// <summary>
        /// Gets or sets the SelectedWorksheet property. This dependency property 
        /// indicates selected workshit.
        /// </summary>
        public string SelectedWorksheet
        {
            // The sheet name used as the table key when UpdateColumns reads an Excel file.
            get { return (string)GetValue(SelectedWorksheetProperty); }
            set { SetValue(SelectedWorksheetProperty, value); }
        }

        /// <summary>
        /// SelectedConfigurationIndex Dependency propery
        /// </summary>
        public static readonly DependencyProperty SelectedConfigurationIndexProperty =
            DependencyProperty.Register("SelectedConfigurationIndex", typeof(int), typeof(WpfDrabelioColumnSelector),
                new PropertyMetadata(-1));

        /// <summary>
        /// Gets or sets the SelectedConfigurationIndex property. This dependency property 
        /// indicates selected confogiruation index;
        /// </summary>
        public int SelectedConfigurationIndex
        {
            // -1 means no configuration is selected, which keeps Load Configuration disabled.
            get { return (int) GetValue(SelectedConfigurationIndexProperty); }
            set { SetValue(SelectedConfigurationIndexProperty, value); }
        }
        /// <summary>
        /// select data command
        /// </summary>
        public RoutedCommand SelectDataCommand { get; set; }

        /// <summary>
        /// save command
        /// </summary>
        public RoutedCommand SaveCommand { get; set; }

        /// <summary>
        /// cancel command
        /// </summary>
        public RoutedCommand CancelCommand { get; set; }

        /// <summary>
        /// Fill remaining fields.
        /// </summary>
        public RoutedCommand FillRemainingFields { get;set; }
        /// <summary>
        /// HasHeaders command (Execute).
        /// </summary>
        public RelayCommand HasHeadersCommand { get; set; }

        /// <summary>
        /// Bound in UpdateCommandBindings to ExecutedSaveConfiguration, guarded by
        /// CanExecutedSaveConfiguration.
        /// </summary>
        public RoutedCommand SaveColumnConfigCommand { get;set; }

        /// <summary>
        /// Bound in UpdateCommandBindings to ExecutedLoadConfiguration.
        /// </summary>
        public RoutedCommand LoadConfigurationCommand { get;set; }
        #endregion

        /// <summary>
        /// Opens the assay details dialog. Its IsEnabled flag, set in the constructor from the
        /// template type, also gates the assay save steps.
        /// </summary>
        public RelayCommand EditAssaysCommand { get;set; }
    }
}
