/*
 * Data access for the main database: one adapter class per table, each naming its table and
 * holding fixed SQL text with ? markers, whose values it passes in the same order to the inherited
 * GetDataWhere, FillWhere, Execute and Scalar calls. DrabelioMainTableAdapter gives every adapter
 * here the connection string from the settings and a Max helper built on Scalar. Reads return a
 * typed table of the dataset, most of them ordered by the table's key. Inserts take each column
 * value as a parameter; some tables get their ids from the caller, and several of those ids lie in
 * the range GetNewId in DrabelioCommonUtils reads across its tables.
 */
using System;
using System.Data;

namespace DRABELIO.database.DRABELIODataSetTableAdapters
{
    /// <summary>
    /// What the main database's adapters share: the connection string and the MAX queries.
    /// </summary>
    public abstract class DrabelioMainTableAdapter<TTable> : DrabelioTableAdapter<TTable> where TTable : DataTable, new()
    {
        /// <summary>
        /// Every adapter in this file, and IdsTableAdapter in DrabelioCommonUtils, gets its
        /// connection string here, so changing the setting moves all of them to another database at
        /// once.
        /// </summary>
        protected override string ConnectionString
        {
            get { return Properties.Settings.Default.DRABELIOConnectionString; }
        }

        /// <summary>
        /// The highest value of the column among the rows the clause picks; null when there is none.
        /// </summary>
        protected int? Max(string column, string clause = "", params object[] values)
        {
            // The column and table names go into the text inside brackets and the clause is
            // appended after a space, so the clause must be empty or begin with WHERE, and its ?
            // markers take the values in order. For example GetMaxReportId(7) sends SELECT
            // MAX([ReportId]) FROM [Reports] WHERE [ProjectId] = ? with 7 bound to the marker.
            var max = Scalar("SELECT MAX([" + column + "]) FROM [" + TableName + "] " + clause, values);
            // A non-null result from Scalar is turned into an int by Convert.ToInt32; a null
            // result passes through as an empty int?.
            return max == null ? (int?)null : Convert.ToInt32(max);
        }
    }

    /// <summary>
    /// Project rows keyed by ProjectID; ProjectID is one of the columns GetNewId's MAX query reads,
    /// so an id it hands out is above every stored project id at the time of the read.
    /// </summary>
    public class ProjectsTableAdapter : DrabelioMainTableAdapter<DRABELIODataSet.ProjectsDataTable>
    {
        /// <summary>
        /// Max builds its FROM clause from this name, so it must match the SQL table exactly; every
        /// adapter below overrides it the same way.
        /// </summary>
        protected override string TableName { get { return "Projects"; } }

        public DRABELIODataSet.ProjectsDataTable GetData()
        {
            // No WHERE clause, only ordering, so every project comes back, lowest ProjectID first.
            return GetDataWhere("ORDER BY [ProjectID]");
        }

        public DRABELIODataSet.ProjectsDataTable GetDataByProjectId(int ProjectID)
        {
            // An unknown id gives an empty table; GetState in DrabelioCommonUtils takes
            // FirstOrDefault of it and so returns an empty state code for such a project.
            return GetDataWhere("WHERE [ProjectID] = ?", ProjectID);
        }

        /// <summary>
        /// Writes a new project with only its id, a temporary name, its state and the new flag.
        /// </summary>
        public int AddNewRow(int ProjectID, string ProjectNameDesc, string StateCode, bool IsNew)
        {
            // The four values fill the four markers in the order of the column list; ProjectID
            // comes from the caller, and any column not named here is left to the database.
            return Execute("INSERT INTO [Projects] ([ProjectID], [ProjectNameDesc], [StateCode], [IsNew]) VALUES (?, ?, ?, ?)",
                           ProjectID, ProjectNameDesc, StateCode, IsNew);
        }

        /// <summary>
        /// Deletes the project with its holders and map sheets, so a later project that gets its id starts empty.
        /// </summary>
        public int DeleteById(int ProjectID)
        {
            // Holder rows go first, then map rows, then the project row; only the last delete's
            // result is returned, so a caller learns about the project row but not how many child
            // rows went.
            Execute("DELETE FROM [ProjectHolders] WHERE [ProjectID] = ?", ProjectID);
            Execute("DELETE FROM [ProjectMaps] WHERE [ProjectID] = ?", ProjectID);
            return Execute("DELETE FROM [Projects] WHERE [ProjectID] = ?", ProjectID);
        }
    }

    /// <summary>
    /// Holder rows of one project, in ID order; this class has no delete, and
    /// ProjectsTableAdapter.DeleteById removes a project's holders.
    /// </summary>
    public class ProjectHoldersTableAdapter : DrabelioMainTableAdapter<DRABELIODataSet.ProjectHoldersDataTable>
    {
        protected override string TableName { get { return "ProjectHolders"; } }

        public DRABELIODataSet.ProjectHoldersDataTable GetDataByProjectId(int ProjectID)
        {
            return GetDataWhere("WHERE [ProjectID] = ? ORDER BY [ID]", ProjectID);
        }
    }

    /// <summary>
    /// Map sheet rows of one project, in ID order.
    /// </summary>
    public class ProjectMapsTableAdapter : DrabelioMainTableAdapter<DRABELIODataSet.ProjectMapsDataTable>
    {
        protected override string TableName { get { return "ProjectMaps"; } }

        public DRABELIODataSet.ProjectMapsDataTable GetDataByProjectId(int ProjectID)
        {
            return GetDataWhere("WHERE [ProjectID] = ? ORDER BY [ID]", ProjectID);
        }

        /// <summary>
        /// Removes every map row of the project while keeping the project row;
        /// ProjectsTableAdapter.DeleteById runs the same statement as one of its steps.
        /// </summary>
        public int DeleteByProjectId(int ProjectID)
        {
            return Execute("DELETE FROM [ProjectMaps] WHERE [ProjectID] = ?", ProjectID);
        }
    }

    /// <summary>
    /// The state code a new project starts with (the row with ID 1).
    /// </summary>
    public class StateCodeTableAdapter : DrabelioMainTableAdapter<DRABELIODataSet.StateCodeDataTable>
    {
        protected override string TableName { get { return "StateCode"; } }

        public DRABELIODataSet.StateCodeDataTable GetData()
        {
            // Every state code row, in ID order.
            return GetDataWhere("ORDER BY [ID]");
        }

        /// <summary>
        /// Stores the state code if the row still holds the original one; an empty original is one not read yet.
        /// </summary>
        public int Update(string StateCode, int Original_ID, string Original_StateCode)
        {
            // Four markers take three values, because the original code fills both the empty test
            // and the comparison. With Original_StateCode null or empty the first test reads '' =
            // '' and the row is updated whatever it holds; with an original of ABC the row changes
            // only while it still holds ABC, and otherwise nothing is updated.
            return Execute("UPDATE [StateCode] SET [StateCode] = ? WHERE [ID] = ? AND (? = '' OR [StateCode] = ?)",
                           StateCode, Original_ID, Original_StateCode ?? string.Empty, Original_StateCode);
        }
    }

    /// <summary>
    /// Report rows, read one by id or all of a project; ReportId is not among the columns
    /// GetNewId's MAX query reads, and Insert does not take it.
    /// </summary>
    public class ReportsTableAdapter : DrabelioMainTableAdapter<DRABELIODataSet.ReportsDataTable>
    {
        protected override string TableName { get { return "Reports"; } }

        public DRABELIODataSet.ReportsDataTable GetDataByReportId(int ReportId)
        {
            return GetDataWhere("WHERE [ReportId] = ?", ReportId);
        }

        public DRABELIODataSet.ReportsDataTable GetDataByProjectId(int ProjectId)
        {
            // Every report of the project, oldest id first.
            return GetDataWhere("WHERE [ProjectId] = ? ORDER BY [ReportId]", ProjectId);
        }

        /// <summary>
        /// Inserts a report; the database gives its id (see GetMaxReportId).
        /// </summary>
        public int Insert(int ProjectId, int ReportTypeId, string ReportNameDesc, DateTime StartDate, DateTime EndDate, string ReportTypeOther, bool IsNew)
        {
            // The seven values fill the markers in the order of the column list; StartDate and
            // EndDate are bound as DateTime values, not as text.
            return Execute("INSERT INTO [Reports] ([ProjectId], [ReportTypeId], [ReportNameDesc], [StartDate], [EndDate], [ReportTypeOther], [IsNew]) " +
                           "VALUES (?, ?, ?, ?, ?, ?, ?)", ProjectId, ReportTypeId, ReportNameDesc, StartDate, EndDate, ReportTypeOther, IsNew);
        }

        /// <summary>
        /// The highest report id of the project.
        /// </summary>
        public int? GetMaxReportId(int ProjectId)
        {
            // The maximum is taken within the one project only, not across all reports.
            return Max("ReportId", "WHERE [ProjectId] = ?", ProjectId);
        }

        public int DeleteById(int ReportId)
        {
            // Removes the report row only; templates, columns, verification items and other rows
            // carrying its ReportId are left to their own adapters' deletes.
            return Execute("DELETE FROM [Reports] WHERE [ReportId] = ?", ReportId);
        }
    }

    public class ReportFileVerificationTableAdapter : DrabelioMainTableAdapter<DRABELIODataSet.ReportFileVerificationDataTable>
    {
        protected override string TableName { get { return "ReportFileVerification"; } }

        public DRABELIODataSet.ReportFileVerificationDataTable GetDataByReportId(int ReportId)
        {
            // File verification rows of one report in ID order; no ID value is passed by Insert.
            return GetDataWhere("WHERE [ReportId] = ? ORDER BY [ID]", ReportId);
        }

        public int Insert(int ReportId, string FileName, bool IsNew)
        {
            return Execute("INSERT INTO [ReportFileVerification] ([ReportId], [FileName], [IsNew]) VALUES (?, ?, ?)", ReportId, FileName, IsNew);
        }
    }

    public class TemplatesTableAdapter : DrabelioMainTableAdapter<DRABELIODataSet.TemplatesDataTable>
    {
        protected override string TableName { get { return "Templates"; } }

        public DRABELIODataSet.TemplatesDataTable GetDataByReportId(int ReportId)
        {
            // Every template of the report in TemplateID order, whatever its TemplateTypeID.
            return GetDataWhere("WHERE [ReportId] = ? ORDER BY [TemplateID]", ReportId);
        }

        /// <summary>
        /// Inserts a hole location with its placeholder values (the vertical datum level is left empty).
        /// </summary>
        public int Insert(int TemplateID, short TemplateTypeID, int ReportId, int ProjectId, int RowsCountNum, string LocationMethodCode,
                          string LocationMethodOther, string SurveyCompanyDesc, string CommentDesc, string DownholeSurveyFlag, string MetaFileName,
                          string HoleCollarSurveyInstrument, string HoleCollarSurveyInstrumentOther)
        {
            // All thirteen values are bound in the order of the column list; TemplateID comes from
            // the caller and is one of the ids GetNewId's MAX query covers, and TemplateTypeID
            // together with TemplateID is what the delete, file, column and drilling method
            // queries match on.
            return Execute("INSERT INTO [Templates] ([TemplateID], [TemplateTypeID], [ReportId], [ProjectId], [RowsCountNum], [LocationMethodCode], " +
                           "[LocationMethodOther], [SurveyCompanyDesc], [CommentDesc], [DownholeSurveyFlag], [MetaFileName], " +
                           "[HoleCollarSurveyInstrument], [HoleCollarSurveyInstrumentOther]) VALUES (?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?)",
                           TemplateID, TemplateTypeID, ReportId, ProjectId, RowsCountNum, LocationMethodCode, LocationMethodOther,
                           SurveyCompanyDesc, CommentDesc, DownholeSurveyFlag, MetaFileName, HoleCollarSurveyInstrument, HoleCollarSurveyInstrumentOther);
        }

        public int DeleteByid(int TemplateID, short TemplateTypeID)
        {
            // Matching on both TemplateID and TemplateTypeID removes only the template of that
            // type; rows in TemplateFiles, DataColumns and the other tables pointing at it are not
            // touched by this statement.
            return Execute("DELETE FROM [Templates] WHERE [TemplateID] = ? AND [TemplateTypeID] = ?", TemplateID, TemplateTypeID);
        }
    }

    public class TemplateFilesTableAdapter : DrabelioMainTableAdapter<DRABELIODataSet.TemplateFilesDataTable>
    {
        protected override string TableName { get { return "TemplateFiles"; } }

        public DRABELIODataSet.TemplateFilesDataTable GetDataByTemplateIdAndTemplateTypeId(int TemplateID, short TemplateTypeId)
        {
            // Both parts of the template key are matched, so files of another template type
            // sharing the same TemplateID are not returned.
            return GetDataWhere("WHERE [TemplateID] = ? AND [TemplateTypeId] = ? ORDER BY [ID]", TemplateID, TemplateTypeId);
        }

        public int Insert(int ID, int TemplateID, string FileName, int NumberOfRecords, byte[] File, short FileType, short TemplateTypeId)
        {
            // The file content travels as a byte array in the File column, with NumberOfRecords
            // and FileType stored beside it as given; ID and TemplateID come from the caller, and
            // TemplateFiles is among the tables GetNewId reads.
            return Execute("INSERT INTO [TemplateFiles] ([ID], [TemplateID], [FileName], [NumberOfRecords], [File], [FileType], [TemplateTypeId]) " +
                           "VALUES (?, ?, ?, ?, ?, ?, ?)", ID, TemplateID, FileName, NumberOfRecords, File, FileType, TemplateTypeId);
        }

        public int DeleteById(int ID, int TemplateID)
        {
            // ID and TemplateID must both match, so an ID paired with the wrong template deletes
            // nothing.
            return Execute("DELETE FROM [TemplateFiles] WHERE [ID] = ? AND [TemplateID] = ?", ID, TemplateID);
        }

        public int DeleteByTemplateIdFileNameAndTemplateTypeId(string FileName, int TemplateID, short TemplateTypeId)
        {
            // Deletes by name within one template and type, so every file of that name there goes,
            // whatever its ID, while a file of the same name under another template is kept.
            return Execute("DELETE FROM [TemplateFiles] WHERE [FileName] = ? AND [TemplateID] = ? AND [TemplateTypeId] = ?", FileName, TemplateID, TemplateTypeId);
        }
    }

    public class DataColumnsTableAdapter : DrabelioMainTableAdapter<DRABELIODataSet.DataColumnsDataTable>
    {
        /// <summary>
        /// Shared by the fill and the read so both give the columns in the same order: by
        /// SortOrder, and for equal SortOrder by DataColumnId, so SortOrder 2 with ids 9 and 5
        /// yields 5 before 9.
        /// </summary>
        private const string ByTemplate = "WHERE [TemplateID] = ? AND [TemplateTypeID] = ? ORDER BY [SortOrder], [DataColumnId]";

        protected override string TableName { get { return "DataColumns"; } }

        public int FillByTemplateIdAndTemplateTypeId(DRABELIODataSet.DataColumnsDataTable dataTable, int TemplateID, short TemplateTypeID)
        {
            // Loads into a table the caller already holds instead of a new one, with the same
            // clause and values as GetDataByTemplateIdAndTemplateTypeId.
            return FillWhere(dataTable, ByTemplate, TemplateID, TemplateTypeID);
        }

        public DRABELIODataSet.DataColumnsDataTable GetDataByTemplateIdAndTemplateTypeId(int TemplateID, short TemplateTypeID)
        {
            return GetDataWhere(ByTemplate, TemplateID, TemplateTypeID);
        }

        /// <summary>
        /// Inserts one mapped column; the database gives its id.
        /// </summary>
        public int Insert(int ReportId, int TemplateID, int ConfigurationId, short TemplateTypeID, string DataColumnCode, string DataColumnOther,
                          string UnitCode, string UnitCodeOther, double AccuracyNum, string AccuracyValue, short SortOrder, string AssayDesc,
                          string LowerDetectLimitNum, string UpperDetectLimitNum, bool PreferredFlag, string ColumnName, string SampleValues,
                          string AssayCompany)
        {
            // Eighteen values fill eighteen markers in the order of the column list, with no
            // DataColumnId passed; LowerDetectLimitNum and UpperDetectLimitNum are bound as text
            // while AccuracyNum is a double.
            return Execute("INSERT INTO [DataColumns] ([ReportId], [TemplateID], [ConfigurationId], [TemplateTypeID], [DataColumnCode], [DataColumnOther], " +
                           "[UnitCode], [UnitCodeOther], [AccuracyNum], [AccuracyValue], [SortOrder], [AssayDesc], [LowerDetectLimitNum], " +
                           "[UpperDetectLimitNum], [PreferredFlag], [ColumnName], [SampleValues], [AssayCompany]) " +
                           "VALUES (?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?)",
                           ReportId, TemplateID, ConfigurationId, TemplateTypeID, DataColumnCode, DataColumnOther, UnitCode, UnitCodeOther,
                           AccuracyNum, AccuracyValue, SortOrder, AssayDesc, LowerDetectLimitNum, UpperDetectLimitNum, PreferredFlag,
                           ColumnName, SampleValues, AssayCompany);
        }

        public int DeleteByColumnId(int DataColumnId)
        {
            // Deletes one mapped column by its own id, whatever template it belongs to.
            return Execute("DELETE FROM [DataColumns] WHERE [DataColumnId] = ?", DataColumnId);
        }
    }

    public class DrillingMethodsTableAdapter : DrabelioMainTableAdapter<DRABELIODataSet.DrillingMethodsDataTable>
    {
        protected override string TableName { get { return "DrillingMethods"; } }

        public DRABELIODataSet.DrillingMethodsDataTable GetDataByTemplateIdAndTemplateTypeId(int TemplateID, short TemplateTypeID)
        {
            // Methods of one template and type, in ID order.
            return GetDataWhere("WHERE [TemplateID] = ? AND [TemplateTypeID] = ? ORDER BY [ID]", TemplateID, TemplateTypeID);
        }

        public int Insert(int ID, int TemplateID, short TemplateTypeID, string DrillingMethodCode, string DrillingMethodDesc, string DrillingMethodOther,
                          string DrillingCompany, string Description, bool IsNew)
        {
            // ID comes from the caller; DrillingMethods is in GetNewId's MAX query, so an id from
            // GetNewId is above every stored drilling method id when it is read.
            return Execute("INSERT INTO [DrillingMethods] ([ID], [TemplateID], [TemplateTypeID], [DrillingMethodCode], [DrillingMethodDesc], " +
                           "[DrillingMethodOther], [DrillingCompany], [Description], [IsNew]) VALUES (?, ?, ?, ?, ?, ?, ?, ?, ?)",
                           ID, TemplateID, TemplateTypeID, DrillingMethodCode, DrillingMethodDesc, DrillingMethodOther, DrillingCompany, Description, IsNew);
        }

        public int DeleteById(int ID)
        {
            return Execute("DELETE FROM [DrillingMethods] WHERE [ID] = ?", ID);
        }
    }

    public class DrillholeLocationDownholSurveyTableAdapter : DrabelioMainTableAdapter<DRABELIODataSet.DrillholeLocationDownholSurveyDataTable>
    {
        protected override string TableName { get { return "DrillholeLocationDownholSurvey"; } }

        /// <summary>
        /// Location and downhole survey rows of one drill hole, in ID order.
        /// </summary>
        public DRABELIODataSet.DrillholeLocationDownholSurveyDataTable GetDataByDrillHoleId(int DrillHoleId)
        {
            return GetDataWhere("WHERE [DrillHoleId] = ? ORDER BY [ID]", DrillHoleId);
        }

        /// <summary>
        /// With no clause Max looks at every row of the table; since GetNewId reads this table too,
        /// the next id it gives is above the value returned here at the time both read.
        /// </summary>
        public int? GetMaxId()
        {
            return Max("ID");
        }

        public int Insert(int ID, int DrillHoleId, int ReportId, string FileName, string Comments)
        {
            // The five values fill the markers in column order; ID is the caller's.
            return Execute("INSERT INTO [DrillholeLocationDownholSurvey] ([ID], [DrillHoleId], [ReportId], [FileName], [Comments]) VALUES (?, ?, ?, ?, ?)",
                           ID, DrillHoleId, ReportId, FileName, Comments);
        }

        public int DeleteById(int ID)
        {
            return Execute("DELETE FROM [DrillholeLocationDownholSurvey] WHERE [ID] = ?", ID);
        }
    }

    public class DownholeSurverySurveyCompanyTableAdapter : DrabelioMainTableAdapter<DRABELIODataSet.DownholeSurverySurveyCompanyDataTable>
    {
        protected override string TableName { get { return "DownholeSurverySurveyCompany"; } }

        public DRABELIODataSet.DownholeSurverySurveyCompanyDataTable GetData()
        {
            return GetDataWhere("ORDER BY [ID]");
        }

        public DRABELIODataSet.DownholeSurverySurveyCompanyDataTable GetDataByDownholeSurveyId(int DownholeSurveyId)
        {
            // Survey company rows of one downhole survey, in ID order; GetData above returns the
            // rows of every survey.
            return GetDataWhere("WHERE [DownholeSurveyId] = ? ORDER BY [ID]", DownholeSurveyId);
        }

        public int Insert(int ID, int DownholeSurveyId, string DirectionalSurveyCompany, string DirectionalSurveyInstrument, bool IsNew)
        {
            // ID comes from the caller and lies in the range GetNewId's MAX query covers.
            return Execute("INSERT INTO [DownholeSurverySurveyCompany] ([ID], [DownholeSurveyId], [DirectionalSurveyCompany], [DirectionalSurveyInstrument], [IsNew]) " +
                           "VALUES (?, ?, ?, ?, ?)", ID, DownholeSurveyId, DirectionalSurveyCompany, DirectionalSurveyInstrument, IsNew);
        }

        public int DeleteById(int ID)
        {
            return Execute("DELETE FROM [DownholeSurverySurveyCompany] WHERE [ID] = ?", ID);
        }
    }

    public class DrillHoleSurfaceAnalysisTableAdapter : DrabelioMainTableAdapter<DRABELIODataSet.DrillHoleSurfaceAnalysisDataTable>
    {
        protected override string TableName { get { return "DrillHoleSurfaceAnalysis"; } }

        public DRABELIODataSet.DrillHoleSurfaceAnalysisDataTable GetDataByDrillHoleId(int DrillholeId)
        {
            return GetDataWhere("WHERE [DrillholeId] = ? ORDER BY [ID]", DrillholeId);
        }

        /// <summary>
        /// Highest ID across the whole table, with no clause; GetNewId's query covers this table as
        /// well.
        /// </summary>
        public int? GetMaxId()
        {
            return Max("ID");
        }

        public int Insert(int ID, int DrillholeId, string Comments, string JobNumber, bool MoreThanOneJobNumber)
        {
            // MoreThanOneJobNumber is stored as a flag beside the JobNumber text, both as given.
            return Execute("INSERT INTO [DrillHoleSurfaceAnalysis] ([ID], [DrillholeId], [Comments], [JobNumber], [MoreThanOneJobNumber]) VALUES (?, ?, ?, ?, ?)",
                           ID, DrillholeId, Comments, JobNumber, MoreThanOneJobNumber);
        }

        public int DeleteById(int ID)
        {
            return Execute("DELETE FROM [DrillHoleSurfaceAnalysis] WHERE [ID] = ?", ID);
        }
    }

    public class AssaysTableAdapter : DrabelioMainTableAdapter<DRABELIODataSet.AssaysDataTable>
    {
        protected override string TableName { get { return "Assays"; } }

        /// <summary>
        /// Every assay of every template, ordered by AssayID; this adapter has no per-template
        /// read.
        /// </summary>
        public DRABELIODataSet.AssaysDataTable GetData()
        {
            return GetDataWhere("ORDER BY [AssayID]");
        }

        public int Insert(int AssayID, int TemplateID, short TemplateTypeID, string AssayTypeCode, string AssayTypeOther, string AssayCompanyDesc,
                          string AssayCompanySpecificDesc, string AssayCompanyCode, string AssayCode, int ReportId, bool IsNew)
        {
            // AssayID comes from the caller; Assays is one of the tables GetNewId reads, so an id
            // from GetNewId is above every stored AssayID when it is read.
            return Execute("INSERT INTO [Assays] ([AssayID], [TemplateID], [TemplateTypeID], [AssayTypeCode], [AssayTypeOther], [AssayCompanyDesc], " +
                           "[AssayCompanySpecificDesc], [AssayCompanyCode], [AssayCode], [ReportId], [IsNew]) VALUES (?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?)",
                           AssayID, TemplateID, TemplateTypeID, AssayTypeCode, AssayTypeOther, AssayCompanyDesc, AssayCompanySpecificDesc,
                           AssayCompanyCode, AssayCode, ReportId, IsNew);
        }

        public int DeleteById(int AssayID)
        {
            return Execute("DELETE FROM [Assays] WHERE [AssayID] = ?", AssayID);
        }
    }

    public class SamplesTableAdapter : DrabelioMainTableAdapter<DRABELIODataSet.SamplesDataTable>
    {
        protected override string TableName { get { return "Samples"; } }

        public DRABELIODataSet.SamplesDataTable GetData()
        {
            return GetDataWhere("ORDER BY [SampleID]");
        }

        public int Insert(int SampleID, int ProjectID, int ReportId, int TemplateID, short TemplateTypeID, string SampleTypeCode, string SampleTypeOther,
                          string SampleDesc, string SampleType, bool IsNew)
        {
            // ProjectID, ReportId and the template pair all go on the sample row, so each of them
            // is stored with it; SampleID is the caller's and is covered by GetNewId's query.
            return Execute("INSERT INTO [Samples] ([SampleID], [ProjectID], [ReportId], [TemplateID], [TemplateTypeID], [SampleTypeCode], " +
                           "[SampleTypeOther], [SampleDesc], [SampleType], [IsNew]) VALUES (?, ?, ?, ?, ?, ?, ?, ?, ?, ?)",
                           SampleID, ProjectID, ReportId, TemplateID, TemplateTypeID, SampleTypeCode, SampleTypeOther, SampleDesc, SampleType, IsNew);
        }

        public int DeleteById(int SampleID)
        {
            return Execute("DELETE FROM [Samples] WHERE [SampleID] = ?", SampleID);
        }
    }

    public class SamplePrepsTableAdapter : DrabelioMainTableAdapter<DRABELIODataSet.SamplePrepsDataTable>
    {
        protected override string TableName { get { return "SamplePreps"; } }

        public DRABELIODataSet.SamplePrepsDataTable GetData()
        {
            // Every sample preparation row, ordered by SamplePrepID.
            return GetDataWhere("ORDER BY [SamplePrepID]");
        }

        public int Insert(int SamplePrepID, int ProjectID, int ReportId, int TemplateID, short TemplateTypeID, string SamplePrepCode, string SamplePrepDesc,
                          string JobNumberCode, bool IsNew)
        {
            // SamplePrepID is the caller's and is covered by GetNewId's query; the other values
            // fill the markers in column order.
            return Execute("INSERT INTO [SamplePreps] ([SamplePrepID], [ProjectID], [ReportId], [TemplateID], [TemplateTypeID], [SamplePrepCode], " +
                           "[SamplePrepDesc], [JobNumberCode], [IsNew]) VALUES (?, ?, ?, ?, ?, ?, ?, ?, ?)",
                           SamplePrepID, ProjectID, ReportId, TemplateID, TemplateTypeID, SamplePrepCode, SamplePrepDesc, JobNumberCode, IsNew);
        }

        public int DeleteById(int SamplePrepID)
        {
            return Execute("DELETE FROM [SamplePreps] WHERE [SamplePrepID] = ?", SamplePrepID);
        }
    }

    public class ReportGeologicalEventsTableAdapter : DrabelioMainTableAdapter<DRABELIODataSet.ReportGeologicalEventsDataTable>
    {
        protected override string TableName { get { return "ReportGeologicalEvents"; } }

        public DRABELIODataSet.ReportGeologicalEventsDataTable GetDataByReportId(int ReportId)
        {
            // Geological events of one report, in ID order.
            return GetDataWhere("WHERE [ReportId] = ? ORDER BY [ID]", ReportId);
        }

        /// <summary>
        /// Highest event ID across all reports; GetNewId's query reads this table too.
        /// </summary>
        public int? GetMaxId()
        {
            return Max("ID");
        }

        public int Insert(int ID, int ReportId, string EventType, string EventTypeOther, string DHGeologicalServeyInstrument, string LoggoingCodeFileName,
                          bool IsWaterDataIncluded, string Comments, string GeoPhysicalSurveyCompany)
        {
            return Execute("INSERT INTO [ReportGeologicalEvents] ([ID], [ReportId], [EventType], [EventTypeOther], [DHGeologicalServeyInstrument], " +
                           "[LoggoingCodeFileName], [IsWaterDataIncluded], [Comments], [GeoPhysicalSurveyCompany]) VALUES (?, ?, ?, ?, ?, ?, ?, ?, ?)",
                           ID, ReportId, EventType, EventTypeOther, DHGeologicalServeyInstrument, LoggoingCodeFileName, IsWaterDataIncluded,
                           Comments, GeoPhysicalSurveyCompany);
        }

        public int DeleteById(int ID)
        {
            return Execute("DELETE FROM [ReportGeologicalEvents] WHERE [ID] = ?", ID);
        }
    }

    public class ReportSurfaceAnalysisTableAdapter : DrabelioMainTableAdapter<DRABELIODataSet.ReportSurfaceAnalysisDataTable>
    {
        protected override string TableName { get { return "ReportSurfaceAnalysis"; } }

        public DRABELIODataSet.ReportSurfaceAnalysisDataTable GetDataByReportId(int ReportId)
        {
            // Surface analysis rows of one report, ordered by TemplateId, which is this table's
            // key.
            return GetDataWhere("WHERE [ReportId] = ? ORDER BY [TemplateId]", ReportId);
        }

        public int Insert(int TemplateId, int ReportId, string SampleLocationMethod, string SampleLocationOther, string SurveyCompany,
                          string SurfaceGeoPhysicalSurveyCompany, string SurfaceGeoPhysicalSurveyInstrument, bool MoreThanOneJobNumber,
                          string LabJobNumber, string Comments, string GeochemEventCode, string GeochemEventCodeOther, bool IsOnlySamples)
        {
            // TemplateId comes from the caller and is one of the ids GetNewId's MAX query covers;
            // the thirteen values fill the markers in column order.
            return Execute("INSERT INTO [ReportSurfaceAnalysis] ([TemplateId], [ReportId], [SampleLocationMethod], [SampleLocationOther], [SurveyCompany], " +
                           "[SurfaceGeoPhysicalSurveyCompany], [SurfaceGeoPhysicalSurveyInstrument], [MoreThanOneJobNumber], [LabJobNumber], [Comments], " +
                           "[GeochemEventCode], [GeochemEventCodeOther], [IsOnlySamples]) VALUES (?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?)",
                           TemplateId, ReportId, SampleLocationMethod, SampleLocationOther, SurveyCompany, SurfaceGeoPhysicalSurveyCompany,
                           SurfaceGeoPhysicalSurveyInstrument, MoreThanOneJobNumber, LabJobNumber, Comments, GeochemEventCode,
                           GeochemEventCodeOther, IsOnlySamples);
        }

        public int DeleteById(int TemplateId)
        {
            // Deletes by TemplateId alone, with no template type, unlike
            // TemplatesTableAdapter.DeleteByid.
            return Execute("DELETE FROM [ReportSurfaceAnalysis] WHERE [TemplateId] = ?", TemplateId);
        }
    }

    public class VerifListItemsTableAdapter : DrabelioMainTableAdapter<DRABELIODataSet.VerifListItemsDataTable>
    {
        protected override string TableName { get { return "VerifListItems"; } }

        public DRABELIODataSet.VerifListItemsDataTable GetDataByReportId(int ReportId)
        {
            return GetDataWhere("WHERE [ReportId] = ? ORDER BY [VerifListItemID]", ReportId);
        }

        /// <summary>
        /// The highest item id of all reports (the ids are given by the program).
        /// </summary>
        public int? GetMaxRecordId()
        {
            // GetNewId's query does not read this table, so its ids give no bound here; this
            // maximum is the highest VerifListItemID stored across all reports.
            return Max("VerifListItemID");
        }

        public int Insert(int VerifListItemID, int ReportId, int ItemID, string FileNameDesc, string FileFormatCode, string ItemOther, bool IsNew)
        {
            // VerifListItemID is the caller's; ItemID and FileFormatCode are stored as given
            // beside the file name.
            return Execute("INSERT INTO [VerifListItems] ([VerifListItemID], [ReportId], [ItemID], [FileNameDesc], [FileFormatCode], [ItemOther], [IsNew]) " +
                           "VALUES (?, ?, ?, ?, ?, ?, ?)", VerifListItemID, ReportId, ItemID, FileNameDesc, FileFormatCode, ItemOther, IsNew);
        }

        public int DeleteById(int VerifListItemID)
        {
            return Execute("DELETE FROM [VerifListItems] WHERE [VerifListItemID] = ?", VerifListItemID);
        }
    }

    public class ConfigurationTableTableAdapter : DrabelioMainTableAdapter<DRABELIODataSet.ConfigurationTableDataTable>
    {
        /// <summary>
        /// Shared by the read and the fill so both list configurations of a template type in
        /// ConfigurationId order.
        /// </summary>
        private const string ByTemplateType = "WHERE [TemplateTypeId] = ? ORDER BY [ConfigurationId]";

        protected override string TableName { get { return "ConfigurationTable"; } }

        public DRABELIODataSet.ConfigurationTableDataTable GetDataByTemplateTypeId(int TemplateTypeId)
        {
            return GetDataWhere(ByTemplateType, TemplateTypeId);
        }

        public int FillByTemplateTypeId(DRABELIODataSet.ConfigurationTableDataTable dataTable, int TemplateTypeId)
        {
            // Loads into a table the caller already holds, with the same clause as
            // GetDataByTemplateTypeId.
            return FillWhere(dataTable, ByTemplateType, TemplateTypeId);
        }

        public int? GetMaxConfigurationId()
        {
            // ConfigurationTable is outside GetNewId's query, so this maximum is the only bound on
            // its ids shown here.
            return Max("ConfigurationId");
        }

        public int Insert(int ConfigurationId, string ConfigurationName, int TemplateTypeId)
        {
            // ConfigurationId comes from the caller, and nothing here keeps configuration names
            // unique.
            return Execute("INSERT INTO [ConfigurationTable] ([ConfigurationId], [ConfigurationName], [TemplateTypeId]) VALUES (?, ?, ?)",
                           ConfigurationId, ConfigurationName, TemplateTypeId);
        }
    }

    public class ConfigurationColumnsTableTableAdapter : DrabelioMainTableAdapter<DRABELIODataSet.ConfigurationColumnsTableDataTable>
    {
        protected override string TableName { get { return "ConfigurationColumnsTable"; } }

        public DRABELIODataSet.ConfigurationColumnsTableDataTable GetDataByConfigurationId(int ConfigurationId)
        {
            // Column rows of one configuration, in ID order.
            return GetDataWhere("WHERE [ConfigurationId] = ? ORDER BY [ID]", ConfigurationId);
        }

        public int Insert(int ConfigurationId, string ColumnName, string DataColumnCode, string DataColumnOther, string UnitCode, string UnitCodeOther,
                          double AccuracyNum, string AccuracyValue, string AssayDesc, string LowerDetectLimitNum, string UpperDetectLimitNum,
                          bool PreferredFlag, string AssayCompany)
        {
            // The settings stored per column are those of DataColumnsTableAdapter.Insert without
            // report, template, sort order and sample values, keyed by ConfigurationId; the
            // thirteen values fill the markers in column order.
            return Execute("INSERT INTO [ConfigurationColumnsTable] ([ConfigurationId], [ColumnName], [DataColumnCode], [DataColumnOther], [UnitCode], " +
                           "[UnitCodeOther], [AccuracyNum], [AccuracyValue], [AssayDesc], [LowerDetectLimitNum], [UpperDetectLimitNum], [PreferredFlag], " +
                           "[AssayCompany]) VALUES (?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?)",
                           ConfigurationId, ColumnName, DataColumnCode, DataColumnOther, UnitCode, UnitCodeOther, AccuracyNum, AccuracyValue,
                           AssayDesc, LowerDetectLimitNum, UpperDetectLimitNum, PreferredFlag, AssayCompany);
        }
    }
}
