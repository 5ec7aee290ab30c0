/*
 * Typed ADO.NET tables and rows cover projects, reports, templates and their files, mapped data
 * columns, drill holes, assays, samples, sample preps, geological events, surface analyses,
 * verification items and column-mapping configurations. Each table class passes its name and a
 * row-making lambda to DrabelioDataTable, then builds its schema in its constructor and takes the
 * primary key from the DataColumn that AddColumn or AddAutoColumn returns. Each row class has an
 * internal constructor taking a DataRowBuilder, so code outside this assembly cannot create rows,
 * and it exposes columns as typed properties read through Get or GetString and written through the
 * string indexer. The Find methods wrap DataRowCollection.Find on the key. The tables are also
 * created on their own, as WpfSurfaceAnalysis does with its two DataColumnsDataTable instances.
 */
using System;
using System.Data;

namespace DRABELIO.database
{
    /// <summary>
    /// The main database's typed tables and rows (database\DRABELIO.mdb; the schema is DRABELIO.sql), with the
    /// members the program uses. The adapters are in DRABELIODataSetTableAdapters.
    /// </summary>
    [Serializable]
    [System.ComponentModel.DesignerCategory("code")]
    public class DRABELIODataSet : DataSet
    {
        #region Projects

        /// <summary>
        /// Projects are keyed by a ProjectID that callers supply, since the key comes from
        /// AddColumn and not AddAutoColumn. A duplicate id is rejected by the primary key's unique
        /// constraint when the row is added.
        /// </summary>
        public class ProjectsDataTable : DrabelioDataTable<ProjectsRow>
        {
            /// <summary>
            /// The lambda gives the base a way to make a ProjectsRow from a DataRowBuilder; every
            /// table below repeats this pattern with its own row class.
            /// </summary>
            public ProjectsDataTable() : base("Projects", builder => new ProjectsRow(builder))
            {
                // PrimaryKey takes a DataColumn array, so AddColumn returns the column it adds.
                // Setting the key also makes the column unique and disallows DBNull in it.
                PrimaryKey = new[] { AddColumn("ProjectID", typeof(int), false) };
                // The twelve text columns are added in this order, and that is also their order in
                // each row's ItemArray.
                foreach (var name in new[] { "ProjectNameDesc", "TenementDesc", "OperatorDesc", "StateCode", "Project_Code", "CombindReportingNumber",
                                             "DatumCode", "ProjectionCode", "CoordSysCode", "ZoneCode", "VertDatum", "LocalGridDesc" })
                    AddColumn(name, typeof(string));
                // IsNew is the only column here given a fourth argument, false, of the column's
                // own type; every IsNew column below is added with the same two trailing
                // arguments.
                AddColumn("IsNew", typeof(bool), false, false);
            }
        }

        /// <summary>
        /// ProjectID has a getter only, so the key can be changed only through the row indexer;
        /// every other column has a matching setter.
        /// </summary>
        public class ProjectsRow : DrabelioDataRow
        {
            internal ProjectsRow(DataRowBuilder rb) : base(rb)
            {
            }

            public int ProjectID { get { return Get<int>("ProjectID"); } }
            /// <summary>
            /// Setters write straight through the indexer. DataRow rejects a value of the wrong
            /// type with an ArgumentException, and a column name mistyped in one of these literals
            /// fails only at run time.
            /// </summary>
            public string ProjectNameDesc { get { return Get<string>("ProjectNameDesc"); } set { this["ProjectNameDesc"] = value; } }
            public string TenementDesc { get { return Get<string>("TenementDesc"); } set { this["TenementDesc"] = value; } }
            public string OperatorDesc { get { return Get<string>("OperatorDesc"); } set { this["OperatorDesc"] = value; } }
            public string StateCode { get { return Get<string>("StateCode"); } set { this["StateCode"] = value; } }
            public string Project_Code { get { return Get<string>("Project_Code"); } set { this["Project_Code"] = value; } }
            public string CombindReportingNumber { get { return Get<string>("CombindReportingNumber"); } set { this["CombindReportingNumber"] = value; } }
            public string DatumCode { get { return Get<string>("DatumCode"); } set { this["DatumCode"] = value; } }
            public string ProjectionCode { get { return Get<string>("ProjectionCode"); } set { this["ProjectionCode"] = value; } }
            public string CoordSysCode { get { return Get<string>("CoordSysCode"); } set { this["CoordSysCode"] = value; } }
            public string ZoneCode { get { return Get<string>("ZoneCode"); } set { this["ZoneCode"] = value; } }
            public string VertDatum { get { return Get<string>("VertDatum"); } set { this["VertDatum"] = value; } }
            public string LocalGridDesc { get { return Get<string>("LocalGridDesc"); } set { this["LocalGridDesc"] = value; } }
            public bool IsNew { get { return Get<bool>("IsNew"); } set { this["IsNew"] = value; } }

            /// <summary>
            /// These use DataRow.IsNull by column name and let a caller test for DBNull before
            /// reading the matching property.
            /// </summary>
            public bool IsProjectNameDescNull() { return IsNull("ProjectNameDesc"); }
            public bool IsTenementDescNull() { return IsNull("TenementDesc"); }
            public bool IsOperatorDescNull() { return IsNull("OperatorDesc"); }
            public bool IsStateCodeNull() { return IsNull("StateCode"); }
            public bool IsProject_CodeNull() { return IsNull("Project_Code"); }
            public bool IsCombindReportingNumberNull() { return IsNull("CombindReportingNumber"); }
            public bool IsDatumCodeNull() { return IsNull("DatumCode"); }
            public bool IsProjectionCodeNull() { return IsNull("ProjectionCode"); }
            public bool IsCoordSysCodeNull() { return IsNull("CoordSysCode"); }
            public bool IsZoneCodeNull() { return IsNull("ZoneCode"); }
            public bool IsVertDatumNull() { return IsNull("VertDatum"); }
            public bool IsLocalGridDescNull() { return IsNull("LocalGridDesc"); }
        }

        #endregion

        #region ProjectHolders, ProjectMaps and StateCode

        /// <summary>
        /// Holders form a list under a project and are linked to it only by the ProjectID value.
        /// </summary>
        public class ProjectHoldersDataTable : DrabelioDataTable<ProjectHoldersRow>
        {
            public ProjectHoldersDataTable() : base("ProjectHolders", builder => new ProjectHoldersRow(builder))
            {
                // The key comes from AddAutoColumn, so callers pass null for it, as
                // AddProjectHoldersRow does.
                PrimaryKey = new[] { AddAutoColumn("ID") };
                AddColumn("ProjectID", typeof(int), false);
                AddColumn("HolderDesc", typeof(string));
            }

            /// <summary>
            /// Adds a holder of the project; the project's id is taken from its row, so the table may stand alone.
            /// </summary>
            public ProjectHoldersRow AddProjectHoldersRow(ProjectsRow parentProjectsRowByFK_Projects_ProjectHolders, string HolderDesc)
            {
                // The three values follow the column order set in the constructor: null for ID,
                // then ProjectID, then HolderDesc, so reordering the AddColumn calls would
                // misplace them. A null parent row throws as soon as its ProjectID is read.
                return AddRowWith(null, parentProjectsRowByFK_Projects_ProjectHolders.ProjectID, HolderDesc);
            }
        }

        /// <summary>
        /// Only HolderDesc is exposed, and it is read-only; the ID and ProjectID columns are
        /// reached through the indexer.
        /// </summary>
        public class ProjectHoldersRow : DrabelioDataRow
        {
            internal ProjectHoldersRow(DataRowBuilder rb) : base(rb)
            {
            }

            public string HolderDesc { get { return Get<string>("HolderDesc"); } }
        }

        /// <summary>
        /// ProjectMaps has the same shape as ProjectHolders, with MapCode in place of HolderDesc.
        /// </summary>
        public class ProjectMapsDataTable : DrabelioDataTable<ProjectMapsRow>
        {
            public ProjectMapsDataTable() : base("ProjectMaps", builder => new ProjectMapsRow(builder))
            {
                PrimaryKey = new[] { AddAutoColumn("ID") };
                AddColumn("ProjectID", typeof(int), false);
                AddColumn("MapCode", typeof(string));
            }

            /// <summary>
            /// Adds a map sheet of the project; the project's id is taken from its row, so the table may stand alone.
            /// </summary>
            public ProjectMapsRow AddProjectMapsRow(ProjectsRow parentProjectsRowByFK_Projects_ProjectMaps, string MapCode)
            {
                // As with holders, the values are null for the auto ID, then the parent's
                // ProjectID, then MapCode.
                return AddRowWith(null, parentProjectsRowByFK_Projects_ProjectMaps.ProjectID, MapCode);
            }
        }

        public class ProjectMapsRow : DrabelioDataRow
        {
            internal ProjectMapsRow(DataRowBuilder rb) : base(rb)
            {
            }

            /// <summary>
            /// MapCode is read-only, like HolderDesc.
            /// </summary>
            public string MapCode { get { return Get<string>("MapCode"); } }
        }

        /// <summary>
        /// StateCode is a flat list of codes under an auto ID.
        /// </summary>
        public class StateCodeDataTable : DrabelioDataTable<StateCodeRow>
        {
            public StateCodeDataTable() : base("StateCode", builder => new StateCodeRow(builder))
            {
                PrimaryKey = new[] { AddAutoColumn("ID") };
                // This column gets string.Empty as its fourth argument, in the same way
                // ConfigurationColumnsTable's AccuracyNum gets 0d.
                AddColumn("StateCode", typeof(string), false, string.Empty);
            }
        }

        public class StateCodeRow : DrabelioDataRow
        {
            internal StateCodeRow(DataRowBuilder rb) : base(rb)
            {
            }

            /// <summary>
            /// The code is read-only here, and the row has no null test for it.
            /// </summary>
            public string StateCode { get { return Get<string>("StateCode"); } }
        }

        #endregion

        #region Reports and ReportFileVerification

        /// <summary>
        /// Report ids come from AddAutoColumn, while ProjectId links each report to a project.
        /// </summary>
        public class ReportsDataTable : DrabelioDataTable<ReportsRow>
        {
            public ReportsDataTable() : base("Reports", builder => new ReportsRow(builder))
            {
                PrimaryKey = new[] { AddAutoColumn("ReportId") };
                AddColumn("ProjectId", typeof(int), false);
                AddColumn("ReportNameDesc", typeof(string));
                // StartDate and EndDate are DateTime columns read through Get<DateTime>, so
                // IsStartDateNull and IsEndDateNull are the checks to make before reading an empty
                // date.
                AddColumn("StartDate", typeof(DateTime));
                AddColumn("EndDate", typeof(DateTime));
                AddColumn("ReportTypeId", typeof(int));
                AddColumn("ReportTypeOther", typeof(string));
                AddColumn("IsNew", typeof(bool), false, false);
            }
        }

        public class ReportsRow : DrabelioDataRow
        {
            internal ReportsRow(DataRowBuilder rb) : base(rb)
            {
            }

            /// <summary>
            /// Unlike the other auto keys, ReportId has a setter, which writes the key through the
            /// indexer.
            /// </summary>
            public int ReportId { get { return Get<int>("ReportId"); } set { this["ReportId"] = value; } }
            public int ProjectId { get { return Get<int>("ProjectId"); } set { this["ProjectId"] = value; } }
            public string ReportNameDesc { get { return Get<string>("ReportNameDesc"); } set { this["ReportNameDesc"] = value; } }
            public DateTime StartDate { get { return Get<DateTime>("StartDate"); } set { this["StartDate"] = value; } }
            public DateTime EndDate { get { return Get<DateTime>("EndDate"); } set { this["EndDate"] = value; } }
            public int ReportTypeId { get { return Get<int>("ReportTypeId"); } set { this["ReportTypeId"] = value; } }
            /// <summary>
            /// ReportTypeOther is a free-text column kept beside ReportTypeId.
            /// </summary>
            public string ReportTypeOther { get { return Get<string>("ReportTypeOther"); } set { this["ReportTypeOther"] = value; } }
            public bool IsNew { get { return Get<bool>("IsNew"); } set { this["IsNew"] = value; } }

            public bool IsReportNameDescNull() { return IsNull("ReportNameDesc"); }
            public bool IsStartDateNull() { return IsNull("StartDate"); }
            public bool IsEndDateNull() { return IsNull("EndDate"); }
            public bool IsReportTypeIdNull() { return IsNull("ReportTypeId"); }
            public bool IsReportTypeOtherNull() { return IsNull("ReportTypeOther"); }
            /// <summary>
            /// Unlike ProjectsRow, this row also offers a null test for IsNew.
            /// </summary>
            public bool IsIsNewNull() { return IsNull("IsNew"); }
        }

        public class ReportFileVerificationDataTable : DrabelioDataTable<ReportFileVerificationRow>
        {
            public ReportFileVerificationDataTable() : base("ReportFileVerification", builder => new ReportFileVerificationRow(builder))
            {
                PrimaryKey = new[] { AddAutoColumn("ID") };
                AddColumn("ReportId", typeof(int), false);
                AddColumn("FileName", typeof(string));
                // Each file name is tied to a report by ReportId under an auto ID, with IsNew
                // added the same way as elsewhere.
                AddColumn("IsNew", typeof(bool), false, false);
            }
        }

        /// <summary>
        /// The verification list of one report: its file name.
        /// </summary>
        public class ReportFileVerificationRow : DrabelioDataRow
        {
            internal ReportFileVerificationRow(DataRowBuilder rb) : base(rb)
            {
            }

            /// <summary>
            /// ReportId is read-only here and FileName can be set; IsNew has no property on this
            /// row and is reached only through the indexer.
            /// </summary>
            public int ReportId { get { return Get<int>("ReportId"); } }
            public string FileName { get { return Get<string>("FileName"); } set { this["FileName"] = value; } }
        }

        #endregion

        #region Templates, TemplateFiles and DataColumns

        /// <summary>
        /// Templates use a two-part key, TemplateID with TemplateTypeID, so the same TemplateID can
        /// appear once per template type. For example, id 7 with type 1 and id 7 with type 2 are
        /// two different rows.
        /// </summary>
        public class TemplatesDataTable : DrabelioDataTable<TemplatesRow>
        {
            public TemplatesDataTable() : base("Templates", builder => new TemplatesRow(builder))
            {
                // Both key columns are created inside the array, so their order here fixes the
                // order in which Find expects the key values.
                PrimaryKey = new[] { AddColumn("TemplateID", typeof(int), false), AddColumn("TemplateTypeID", typeof(short), false) };
                AddColumn("ProjectId", typeof(int));
                AddColumn("ReportId", typeof(int));
                // RowsCountNum and VertDatumLevel are ints, and every column from
                // LocationMethodCode on is text.
                AddColumn("RowsCountNum", typeof(int));
                AddColumn("VertDatumLevel", typeof(int));
                foreach (var name in new[] { "LocationMethodCode", "LocationMethodOther", "SurveyCompanyDesc", "CommentDesc", "DownholeSurveyFlag",
                                             "MetaFileName", "HoleCollarSurveyInstrument", "HoleCollarSurveyInstrumentOther" })
                    AddColumn(name, typeof(string));
            }

            /// <summary>
            /// The values go in as an object array in key order, TemplateID first. Find returns
            /// null when no row matches, and the cast keeps it null.
            /// </summary>
            public TemplatesRow FindByTemplateIDTemplateTypeID(int TemplateID, short TemplateTypeID)
            {
                return (TemplatesRow)Rows.Find(new object[] { TemplateID, TemplateTypeID });
            }
        }

        public class TemplatesRow : DrabelioDataRow
        {
            internal TemplatesRow(DataRowBuilder rb) : base(rb)
            {
            }

            /// <summary>
            /// TemplateID is read-only here, while TemplateTypeID has a setter even though it is
            /// also a key column; setting it changes the row's key.
            /// </summary>
            public int TemplateID { get { return Get<int>("TemplateID"); } }
            public short TemplateTypeID { get { return Get<short>("TemplateTypeID"); } set { this["TemplateTypeID"] = value; } }
            public int ProjectId { get { return Get<int>("ProjectId"); } set { this["ProjectId"] = value; } }
            public int ReportId { get { return Get<int>("ReportId"); } set { this["ReportId"] = value; } }
            public int RowsCountNum { get { return Get<int>("RowsCountNum"); } set { this["RowsCountNum"] = value; } }
            public int VertDatumLevel { get { return Get<int>("VertDatumLevel"); } set { this["VertDatumLevel"] = value; } }
            public string LocationMethodCode { get { return Get<string>("LocationMethodCode"); } set { this["LocationMethodCode"] = value; } }
            public string LocationMethodOther { get { return Get<string>("LocationMethodOther"); } set { this["LocationMethodOther"] = value; } }
            public string SurveyCompanyDesc { get { return Get<string>("SurveyCompanyDesc"); } set { this["SurveyCompanyDesc"] = value; } }
            public string CommentDesc { get { return Get<string>("CommentDesc"); } set { this["CommentDesc"] = value; } }
            public string DownholeSurveyFlag { get { return Get<string>("DownholeSurveyFlag"); } set { this["DownholeSurveyFlag"] = value; } }
            public string MetaFileName { get { return Get<string>("MetaFileName"); } set { this["MetaFileName"] = value; } }
            public string HoleCollarSurveyInstrument { get { return Get<string>("HoleCollarSurveyInstrument"); } set { this["HoleCollarSurveyInstrument"] = value; } }
            public string HoleCollarSurveyInstrumentOther { get { return Get<string>("HoleCollarSurveyInstrumentOther"); } set { this["HoleCollarSurveyInstrumentOther"] = value; } }

            /// <summary>
            /// The key columns have no null tests because a primary key column cannot hold DBNull.
            /// </summary>
            public bool IsProjectIdNull() { return IsNull("ProjectId"); }
            public bool IsReportIdNull() { return IsNull("ReportId"); }
            public bool IsRowsCountNumNull() { return IsNull("RowsCountNum"); }
            public bool IsVertDatumLevelNull() { return IsNull("VertDatumLevel"); }
            public bool IsLocationMethodCodeNull() { return IsNull("LocationMethodCode"); }
            public bool IsLocationMethodOtherNull() { return IsNull("LocationMethodOther"); }
            public bool IsSurveyCompanyDescNull() { return IsNull("SurveyCompanyDesc"); }
            public bool IsCommentDescNull() { return IsNull("CommentDesc"); }
            public bool IsDownholeSurveyFlagNull() { return IsNull("DownholeSurveyFlag"); }
            public bool IsMetaFileNameNull() { return IsNull("MetaFileName"); }
            public bool IsHoleCollarSurveyInstrumentNull() { return IsNull("HoleCollarSurveyInstrument"); }
            public bool IsHoleCollarSurveyInstrumentOtherNull() { return IsNull("HoleCollarSurveyInstrumentOther"); }
        }

        /// <summary>
        /// Each file row belongs to a template by TemplateID and TemplateTypeId, but its own key is
        /// the single ID column, supplied by the caller.
        /// </summary>
        public class TemplateFilesDataTable : DrabelioDataTable<TemplateFilesRow>
        {
            public TemplateFilesDataTable() : base("TemplateFiles", builder => new TemplateFilesRow(builder))
            {
                PrimaryKey = new[] { AddColumn("ID", typeof(int), false) };
                AddColumn("TemplateID", typeof(int), false);
                AddColumn("TemplateTypeId", typeof(short), false);
                AddColumn("FileName", typeof(string));
                AddColumn("NumberOfRecords", typeof(int));
                // File is a byte array column, so the file's bytes travel with the row whenever
                // the table is filled or saved.
                AddColumn("File", typeof(byte[]));
                AddColumn("FileType", typeof(short));
            }

            /// <summary>
            /// This looks up by ID only; to get a template's files, rows have to be filtered on
            /// TemplateID and TemplateTypeId.
            /// </summary>
            public TemplateFilesRow FindByID(int ID)
            {
                // A single value works with Rows.Find only because this key has one column; Find
                // throws if the table has no primary key.
                return (TemplateFilesRow)Rows.Find(ID);
            }
        }

        public class TemplateFilesRow : DrabelioDataRow
        {
            internal TemplateFilesRow(DataRowBuilder rb) : base(rb)
            {
            }

            /// <summary>
            /// ID, TemplateID and TemplateTypeId have getters only, while FileName,
            /// NumberOfRecords, File and FileType can be set.
            /// </summary>
            public int ID { get { return Get<int>("ID"); } }
            public int TemplateID { get { return Get<int>("TemplateID"); } }
            public short TemplateTypeId { get { return Get<short>("TemplateTypeId"); } }
            public string FileName { get { return Get<string>("FileName"); } set { this["FileName"] = value; } }
            public int NumberOfRecords { get { return Get<int>("NumberOfRecords"); } set { this["NumberOfRecords"] = value; } }
            /// <summary>
            /// NumberOfRecords and FileType have no null tests, unlike FileName and File.
            /// </summary>
            public byte[] File { get { return Get<byte[]>("File"); } set { this["File"] = value; } }
            public short FileType { get { return Get<short>("FileType"); } set { this["FileType"] = value; } }

            public bool IsFileNameNull() { return IsNull("FileName"); }
            public bool IsFileNull() { return IsNull("File"); }
        }

        /// <summary>
        /// The mapped columns of a template file (the pages list them by ColumnName).
        /// </summary>
        public class DataColumnsDataTable : DrabelioDataTable<DataColumnsRow>
        {
            public DataColumnsDataTable() : base("DataColumns", builder => new DataColumnsRow(builder))
            {
                // The key is generated by AddAutoColumn; TemplateID and TemplateTypeID are what
                // tie each mapped column to a template.
                PrimaryKey = new[] { AddAutoColumn("DataColumnId") };
                AddColumn("ReportId", typeof(int));
                // TemplateID and TemplateTypeID are the two values WpfSurfaceAnalysis passes to
                // FillByTemplateIdAndTemplateTypeId, once for each template type, to fill its data
                // and QA column tables.
                AddColumn("TemplateID", typeof(int), false);
                AddColumn("ConfigurationId", typeof(int));
                AddColumn("TemplateTypeID", typeof(short), false);
                foreach (var name in new[] { "DataColumnCode", "DataColumnOther", "UnitCode", "UnitCodeOther" })
                    AddColumn(name, typeof(string));
                // AccuracyNum is a double and AccuracyValue a string, kept as two separate
                // columns.
                AddColumn("AccuracyNum", typeof(double));
                AddColumn("AccuracyValue", typeof(string));
                AddColumn("SortOrder", typeof(short));
                // The two detect limit columns hold text, so comparing them as numbers needs
                // parsing first.
                foreach (var name in new[] { "AssayDesc", "LowerDetectLimitNum", "UpperDetectLimitNum" })
                    AddColumn(name, typeof(string));
                // PreferredFlag gets false as its fourth argument, the same pattern as the IsNew
                // columns.
                AddColumn("PreferredFlag", typeof(bool), false, false);
                // ColumnName, SampleValues and AssayCompany are added last, so they are the final
                // three values of each row's ItemArray.
                foreach (var name in new[] { "ColumnName", "SampleValues", "AssayCompany" })
                    AddColumn(name, typeof(string));
            }
        }

        public class DataColumnsRow : DrabelioDataRow
        {
            internal DataColumnsRow(DataRowBuilder rb) : base(rb)
            {
            }

            /// <summary>
            /// Only the key is exposed; the other columns, ColumnName among them, are read through
            /// the indexer or by binding to the column names.
            /// </summary>
            public int DataColumnId { get { return Get<int>("DataColumnId"); } }
        }

        #endregion

        #region Hole location: drilling methods, downhole surveys, downhole analyses

        /// <summary>
        /// Drilling method rows belong to a template through TemplateID and TemplateTypeID, under
        /// an ID key supplied by the caller.
        /// </summary>
        public class DrillingMethodsDataTable : DrabelioDataTable<DrillingMethodsRow>
        {
            public DrillingMethodsDataTable() : base("DrillingMethods", builder => new DrillingMethodsRow(builder))
            {
                PrimaryKey = new[] { AddColumn("ID", typeof(int), false) };
                AddColumn("TemplateID", typeof(int), false);
                AddColumn("TemplateTypeID", typeof(short), false);
                foreach (var name in new[] { "DrillingMethodCode", "DrillingMethodDesc", "DrillingMethodOther", "DrillingCompany", "Description" })
                    AddColumn(name, typeof(string));
                AddColumn("IsNew", typeof(bool), false, false);
            }

            public DrillingMethodsRow FindByID(int ID)
            {
                return (DrillingMethodsRow)Rows.Find(ID);
            }
        }

        /// <summary>
        /// A drilling method of a hole location. Its texts are read with no null check, so a null reads as empty.
        /// </summary>
        public class DrillingMethodsRow : DrabelioDataRow
        {
            internal DrillingMethodsRow(DataRowBuilder rb) : base(rb)
            {
            }

            /// <summary>
            /// The key is read-only and TemplateTypeID has a setter, while TemplateID has no
            /// property at all.
            /// </summary>
            public int ID { get { return Get<int>("ID"); } }
            public short TemplateTypeID { get { return Get<short>("TemplateTypeID"); } set { this["TemplateTypeID"] = value; } }
            public string DrillingMethodCode { get { return GetString("DrillingMethodCode"); } set { this["DrillingMethodCode"] = value; } }
            public string DrillingMethodDesc { get { return GetString("DrillingMethodDesc"); } set { this["DrillingMethodDesc"] = value; } }
            public string DrillingMethodOther { get { return GetString("DrillingMethodOther"); } set { this["DrillingMethodOther"] = value; } }
            public string DrillingCompany { get { return GetString("DrillingCompany"); } set { this["DrillingCompany"] = value; } }
            public string Description { get { return GetString("Description"); } set { this["Description"] = value; } }
            /// <summary>
            /// IsNew reads through Get&lt;bool&gt; rather than GetString, and this row has no null
            /// test for it.
            /// </summary>
            public bool IsNew { get { return Get<bool>("IsNew"); } set { this["IsNew"] = value; } }
        }

        /// <summary>
        /// Downhole surveys tie a drill hole to a report by DrillHoleId and ReportId, both added
        /// with false as the third argument, like the caller-supplied ID key.
        /// </summary>
        public class DrillholeLocationDownholSurveyDataTable : DrabelioDataTable<DrillholeLocationDownholSurveyRow>
        {
            public DrillholeLocationDownholSurveyDataTable() : base("DrillholeLocationDownholSurvey", builder => new DrillholeLocationDownholSurveyRow(builder))
            {
                PrimaryKey = new[] { AddColumn("ID", typeof(int), false) };
                AddColumn("DrillHoleId", typeof(int), false);
                AddColumn("ReportId", typeof(int), false);
                AddColumn("FileName", typeof(string));
                AddColumn("Comments", typeof(string));
            }

            /// <summary>
            /// This looks up by the caller-supplied ID and returns null when no row has it.
            /// </summary>
            public DrillholeLocationDownholSurveyRow FindByID(int ID)
            {
                return (DrillholeLocationDownholSurveyRow)Rows.Find(ID);
            }
        }

        public class DrillholeLocationDownholSurveyRow : DrabelioDataRow
        {
            internal DrillholeLocationDownholSurveyRow(DataRowBuilder rb) : base(rb)
            {
            }

            public int ID { get { return Get<int>("ID"); } }
            /// <summary>
            /// DrillHoleId and ReportId are read-only, only Comments can be set, and FileName has
            /// no property here.
            /// </summary>
            public int DrillHoleId { get { return Get<int>("DrillHoleId"); } }
            public int ReportId { get { return Get<int>("ReportId"); } }
            public string Comments { get { return Get<string>("Comments"); } set { this["Comments"] = value; } }

            public bool IsCommentsNull() { return IsNull("Comments"); }
        }

        /// <summary>
        /// Each row ties a survey company and instrument to a downhole survey by DownholeSurveyId.
        /// </summary>
        public class DownholeSurverySurveyCompanyDataTable : DrabelioDataTable<DownholeSurverySurveyCompanyRow>
        {
            public DownholeSurverySurveyCompanyDataTable() : base("DownholeSurverySurveyCompany", builder => new DownholeSurverySurveyCompanyRow(builder))
            {
                PrimaryKey = new[] { AddColumn("ID", typeof(int), false) };
                AddColumn("DownholeSurveyId", typeof(int), false);
                AddColumn("DirectionalSurveyCompany", typeof(string));
                AddColumn("DirectionalSurveyInstrument", typeof(string));
                // IsNew here gets false as its fourth argument as well, and the row still offers
                // IsIsNewNull.
                AddColumn("IsNew", typeof(bool), false, false);
            }

            public DownholeSurverySurveyCompanyRow FindByID(int ID)
            {
                return (DownholeSurverySurveyCompanyRow)Rows.Find(ID);
            }
        }

        public class DownholeSurverySurveyCompanyRow : DrabelioDataRow
        {
            internal DownholeSurverySurveyCompanyRow(DataRowBuilder rb) : base(rb)
            {
            }

            /// <summary>
            /// DownholeSurveyId has no property, so the link to the survey is read through the
            /// indexer.
            /// </summary>
            public int ID { get { return Get<int>("ID"); } }
            public string DirectionalSurveyCompany { get { return Get<string>("DirectionalSurveyCompany"); } set { this["DirectionalSurveyCompany"] = value; } }
            public string DirectionalSurveyInstrument { get { return Get<string>("DirectionalSurveyInstrument"); } set { this["DirectionalSurveyInstrument"] = value; } }
            public bool IsNew { get { return Get<bool>("IsNew"); } set { this["IsNew"] = value; } }

            public bool IsDirectionalSurveyCompanyNull() { return IsNull("DirectionalSurveyCompany"); }
            public bool IsDirectionalSurveyInstrumentNull() { return IsNull("DirectionalSurveyInstrument"); }
            public bool IsIsNewNull() { return IsNull("IsNew"); }
        }

        /// <summary>
        /// A surface analysis row is tied to a drill hole by DrillholeId, with comments, a job
        /// number and the MoreThanOneJobNumber flag.
        /// </summary>
        public class DrillHoleSurfaceAnalysisDataTable : DrabelioDataTable<DrillHoleSurfaceAnalysisRow>
        {
            public DrillHoleSurfaceAnalysisDataTable() : base("DrillHoleSurfaceAnalysis", builder => new DrillHoleSurfaceAnalysisRow(builder))
            {
                PrimaryKey = new[] { AddColumn("ID", typeof(int), false) };
                AddColumn("DrillholeId", typeof(int), false);
                AddColumn("Comments", typeof(string));
                AddColumn("JobNumber", typeof(string));
                // MoreThanOneJobNumber is added without a third argument, unlike IsNew, and
                // IsMoreThanOneJobNumberNull is the check to make before reading the bool.
                AddColumn("MoreThanOneJobNumber", typeof(bool));
            }

            public DrillHoleSurfaceAnalysisRow FindByID(int ID)
            {
                return (DrillHoleSurfaceAnalysisRow)Rows.Find(ID);
            }
        }

        public class DrillHoleSurfaceAnalysisRow : DrabelioDataRow
        {
            internal DrillHoleSurfaceAnalysisRow(DataRowBuilder rb) : base(rb)
            {
            }

            public int ID { get { return Get<int>("ID"); } }
            public int DrillholeId { get { return Get<int>("DrillholeId"); } }
            public string Comments { get { return Get<string>("Comments"); } set { this["Comments"] = value; } }
            public string JobNumber { get { return Get<string>("JobNumber"); } set { this["JobNumber"] = value; } }
            /// <summary>
            /// ReportSurfaceAnalysisRow carries the same pair of fields, as LabJobNumber and
            /// MoreThanOneJobNumber.
            /// </summary>
            public bool MoreThanOneJobNumber { get { return Get<bool>("MoreThanOneJobNumber"); } set { this["MoreThanOneJobNumber"] = value; } }

            public bool IsCommentsNull() { return IsNull("Comments"); }
            public bool IsJobNumberNull() { return IsNull("JobNumber"); }
            public bool IsMoreThanOneJobNumberNull() { return IsNull("MoreThanOneJobNumber"); }
        }

        #endregion

        #region Assays, Samples and SamplePreps

        /// <summary>
        /// Assays carry the same template link as samples and preps, TemplateID plus
        /// TemplateTypeID, under a caller-supplied AssayID. WpfSurfaceAnalysis filters the
        /// adapter's assay rows on TemplateID, TemplateTypeID and IsNew.
        /// </summary>
        public class AssaysDataTable : DrabelioDataTable<AssaysRow>
        {
            public AssaysDataTable() : base("Assays", builder => new AssaysRow(builder))
            {
                PrimaryKey = new[] { AddColumn("AssayID", typeof(int), false) };
                AddColumn("TemplateID", typeof(int), false);
                AddColumn("TemplateTypeID", typeof(short), false);
                foreach (var name in new[] { "AssayTypeCode", "AssayTypeOther", "AssayCompanyDesc", "AssayCompanySpecificDesc", "AssayCompanyCode", "AssayCode" })
                    AddColumn(name, typeof(string));
                // ReportId comes after the six text columns, so it is not next to TemplateID in
                // the ItemArray.
                AddColumn("ReportId", typeof(int));
                AddColumn("IsNew", typeof(bool), false, false);
            }

            public AssaysRow FindByAssayID(int AssayID)
            {
                return (AssaysRow)Rows.Find(AssayID);
            }
        }

        public class AssaysRow : DrabelioDataRow
        {
            internal AssaysRow(DataRowBuilder rb) : base(rb)
            {
            }

            /// <summary>
            /// The three link columns are read-only, and each text column has both a setter and a
            /// null test.
            /// </summary>
            public int AssayID { get { return Get<int>("AssayID"); } }
            public int TemplateID { get { return Get<int>("TemplateID"); } }
            public short TemplateTypeID { get { return Get<short>("TemplateTypeID"); } }
            public string AssayTypeCode { get { return Get<string>("AssayTypeCode"); } set { this["AssayTypeCode"] = value; } }
            public string AssayTypeOther { get { return Get<string>("AssayTypeOther"); } set { this["AssayTypeOther"] = value; } }
            public string AssayCompanyDesc { get { return Get<string>("AssayCompanyDesc"); } set { this["AssayCompanyDesc"] = value; } }
            public string AssayCompanySpecificDesc { get { return Get<string>("AssayCompanySpecificDesc"); } set { this["AssayCompanySpecificDesc"] = value; } }
            public string AssayCompanyCode { get { return Get<string>("AssayCompanyCode"); } set { this["AssayCompanyCode"] = value; } }
            public string AssayCode { get { return Get<string>("AssayCode"); } set { this["AssayCode"] = value; } }
            public bool IsNew { get { return Get<bool>("IsNew"); } set { this["IsNew"] = value; } }

            public bool IsAssayTypeCodeNull() { return IsNull("AssayTypeCode"); }
            public bool IsAssayTypeOtherNull() { return IsNull("AssayTypeOther"); }
            public bool IsAssayCompanyDescNull() { return IsNull("AssayCompanyDesc"); }
            public bool IsAssayCompanySpecificDescNull() { return IsNull("AssayCompanySpecificDesc"); }
            public bool IsAssayCompanyCodeNull() { return IsNull("AssayCompanyCode"); }
            public bool IsAssayCodeNull() { return IsNull("AssayCode"); }
            public bool IsIsNewNull() { return IsNull("IsNew"); }
        }

        /// <summary>
        /// Samples belong to a project by ProjectID and to a template by TemplateID and
        /// TemplateTypeID. WpfSurfaceAnalysis keeps only rows of its own template and type whose
        /// IsNew is false.
        /// </summary>
        public class SamplesDataTable : DrabelioDataTable<SamplesRow>
        {
            public SamplesDataTable() : base("Samples", builder => new SamplesRow(builder))
            {
                PrimaryKey = new[] { AddColumn("SampleID", typeof(int), false) };
                AddColumn("ProjectID", typeof(int), false);
                AddColumn("ReportId", typeof(int));
                AddColumn("TemplateID", typeof(int), false);
                AddColumn("TemplateTypeID", typeof(short), false);
                // SampleTypeCode and SampleTypeOther sit beside a separate SampleType column, and
                // all four are text.
                foreach (var name in new[] { "SampleTypeCode", "SampleTypeOther", "SampleDesc", "SampleType" })
                    AddColumn(name, typeof(string));
                AddColumn("IsNew", typeof(bool), false, false);
            }

            public SamplesRow FindBySampleID(int SampleID)
            {
                return (SamplesRow)Rows.Find(SampleID);
            }
        }

        public class SamplesRow : DrabelioDataRow
        {
            internal SamplesRow(DataRowBuilder rb) : base(rb)
            {
            }

            /// <summary>
            /// ReportId has no property here, and the project and template links are read-only.
            /// </summary>
            public int SampleID { get { return Get<int>("SampleID"); } }
            public int ProjectID { get { return Get<int>("ProjectID"); } }
            public int TemplateID { get { return Get<int>("TemplateID"); } }
            public short TemplateTypeID { get { return Get<short>("TemplateTypeID"); } }
            public string SampleTypeCode { get { return Get<string>("SampleTypeCode"); } set { this["SampleTypeCode"] = value; } }
            public string SampleTypeOther { get { return Get<string>("SampleTypeOther"); } set { this["SampleTypeOther"] = value; } }
            public string SampleDesc { get { return Get<string>("SampleDesc"); } set { this["SampleDesc"] = value; } }
            public string SampleType { get { return Get<string>("SampleType"); } set { this["SampleType"] = value; } }
            public bool IsNew { get { return Get<bool>("IsNew"); } set { this["IsNew"] = value; } }

            public bool IsSampleTypeCodeNull() { return IsNull("SampleTypeCode"); }
            public bool IsSampleTypeOtherNull() { return IsNull("SampleTypeOther"); }
            public bool IsSampleDescNull() { return IsNull("SampleDesc"); }
            public bool IsSampleTypeNull() { return IsNull("SampleType"); }
            public bool IsIsNewNull() { return IsNull("IsNew"); }
        }

        /// <summary>
        /// Sample preps follow the same layout as samples, with SamplePrepCode, SamplePrepDesc and
        /// JobNumberCode as the text columns.
        /// </summary>
        public class SamplePrepsDataTable : DrabelioDataTable<SamplePrepsRow>
        {
            public SamplePrepsDataTable() : base("SamplePreps", builder => new SamplePrepsRow(builder))
            {
                PrimaryKey = new[] { AddColumn("SamplePrepID", typeof(int), false) };
                AddColumn("ProjectID", typeof(int), false);
                AddColumn("ReportId", typeof(int));
                AddColumn("TemplateID", typeof(int), false);
                AddColumn("TemplateTypeID", typeof(short), false);
                foreach (var name in new[] { "SamplePrepCode", "SamplePrepDesc", "JobNumberCode" })
                    AddColumn(name, typeof(string));
                AddColumn("IsNew", typeof(bool), false, false);
            }

            /// <summary>
            /// This is the same single-key lookup as the other Find methods and returns null when
            /// no SamplePrepID matches.
            /// </summary>
            public SamplePrepsRow FindBySamplePrepID(int SamplePrepID)
            {
                return (SamplePrepsRow)Rows.Find(SamplePrepID);
            }
        }

        public class SamplePrepsRow : DrabelioDataRow
        {
            internal SamplePrepsRow(DataRowBuilder rb) : base(rb)
            {
            }

            /// <summary>
            /// As in SamplesRow, the key and link columns are read-only, and ReportId is reached
            /// only through the indexer.
            /// </summary>
            public int SamplePrepID { get { return Get<int>("SamplePrepID"); } }
            public int ProjectID { get { return Get<int>("ProjectID"); } }
            public int TemplateID { get { return Get<int>("TemplateID"); } }
            public short TemplateTypeID { get { return Get<short>("TemplateTypeID"); } }
            public string SamplePrepCode { get { return Get<string>("SamplePrepCode"); } set { this["SamplePrepCode"] = value; } }
            public string SamplePrepDesc { get { return Get<string>("SamplePrepDesc"); } set { this["SamplePrepDesc"] = value; } }
            public string JobNumberCode { get { return Get<string>("JobNumberCode"); } set { this["JobNumberCode"] = value; } }
            public bool IsNew { get { return Get<bool>("IsNew"); } set { this["IsNew"] = value; } }

            public bool IsSamplePrepCodeNull() { return IsNull("SamplePrepCode"); }
            public bool IsSamplePrepDescNull() { return IsNull("SamplePrepDesc"); }
            public bool IsJobNumberCodeNull() { return IsNull("JobNumberCode"); }
            public bool IsIsNewNull() { return IsNull("IsNew"); }
        }

        #endregion

        #region Geological logs and surface analyses

        /// <summary>
        /// Geological events belong to a report by ReportId under a caller-supplied ID. They hold
        /// text for the event type, instrument, file name and survey company.
        /// </summary>
        public class ReportGeologicalEventsDataTable : DrabelioDataTable<ReportGeologicalEventsRow>
        {
            public ReportGeologicalEventsDataTable() : base("ReportGeologicalEvents", builder => new ReportGeologicalEventsRow(builder))
            {
                PrimaryKey = new[] { AddColumn("ID", typeof(int), false) };
                AddColumn("ReportId", typeof(int), false);
                // The column names are spelled as they stand, and the row properties repeat these
                // literals, so renaming a column means changing both places.
                foreach (var name in new[] { "EventType", "EventTypeOther", "DHGeologicalServeyInstrument", "LoggoingCodeFileName" })
                    AddColumn(name, typeof(string));
                // IsWaterDataIncluded is a bool added without a third argument, and
                // IsIsWaterDataIncludedNull is its DBNull check.
                AddColumn("IsWaterDataIncluded", typeof(bool));
                AddColumn("Comments", typeof(string));
                AddColumn("GeoPhysicalSurveyCompany", typeof(string));
            }

            public ReportGeologicalEventsRow FindByID(int ID)
            {
                return (ReportGeologicalEventsRow)Rows.Find(ID);
            }
        }

        public class ReportGeologicalEventsRow : DrabelioDataRow
        {
            internal ReportGeologicalEventsRow(DataRowBuilder rb) : base(rb)
            {
            }

            public int ID { get { return Get<int>("ID"); } }
            public int ReportId { get { return Get<int>("ReportId"); } }
            /// <summary>
            /// Every column except the two ids has both a setter and a null test.
            /// </summary>
            public string EventType { get { return Get<string>("EventType"); } set { this["EventType"] = value; } }
            public string EventTypeOther { get { return Get<string>("EventTypeOther"); } set { this["EventTypeOther"] = value; } }
            public string DHGeologicalServeyInstrument { get { return Get<string>("DHGeologicalServeyInstrument"); } set { this["DHGeologicalServeyInstrument"] = value; } }
            public string LoggoingCodeFileName { get { return Get<string>("LoggoingCodeFileName"); } set { this["LoggoingCodeFileName"] = value; } }
            public bool IsWaterDataIncluded { get { return Get<bool>("IsWaterDataIncluded"); } set { this["IsWaterDataIncluded"] = value; } }
            public string Comments { get { return Get<string>("Comments"); } set { this["Comments"] = value; } }
            public string GeoPhysicalSurveyCompany { get { return Get<string>("GeoPhysicalSurveyCompany"); } set { this["GeoPhysicalSurveyCompany"] = value; } }

            public bool IsEventTypeNull() { return IsNull("EventType"); }
            public bool IsEventTypeOtherNull() { return IsNull("EventTypeOther"); }
            public bool IsDHGeologicalServeyInstrumentNull() { return IsNull("DHGeologicalServeyInstrument"); }
            public bool IsLoggoingCodeFileNameNull() { return IsNull("LoggoingCodeFileName"); }
            public bool IsIsWaterDataIncludedNull() { return IsNull("IsWaterDataIncluded"); }
            public bool IsCommentsNull() { return IsNull("Comments"); }
            public bool IsGeoPhysicalSurveyCompanyNull() { return IsNull("GeoPhysicalSurveyCompany"); }
        }

        /// <summary>
        /// Surface analyses are keyed by TemplateId alone, so the table holds at most one row per
        /// TemplateId, with ReportId as a second link.
        /// </summary>
        public class ReportSurfaceAnalysisDataTable : DrabelioDataTable<ReportSurfaceAnalysisRow>
        {
            public ReportSurfaceAnalysisDataTable() : base("ReportSurfaceAnalysis", builder => new ReportSurfaceAnalysisRow(builder))
            {
                // Because TemplateId is the whole key, FindByTemplateId returns at most one row.
                PrimaryKey = new[] { AddColumn("TemplateId", typeof(int), false) };
                AddColumn("ReportId", typeof(int), false);
                foreach (var name in new[] { "SampleLocationMethod", "SampleLocationOther", "SurveyCompany", "SurfaceGeoPhysicalSurveyCompany", "SurfaceGeoPhysicalSurveyInstrument" })
                    AddColumn(name, typeof(string));
                // MoreThanOneJobNumber sits between the location and lab job number columns.
                // WpfSurfaceAnalysis clears an entity property named LabJobNumber when the
                // entity's flag of this same name is set.
                AddColumn("MoreThanOneJobNumber", typeof(bool));
                foreach (var name in new[] { "LabJobNumber", "Comments", "GeochemEventCode", "GeochemEventCodeOther" })
                    AddColumn(name, typeof(string));
                // IsOnlySamples is the last column, a bool checked for DBNull through
                // IsIsOnlySamplesNull.
                AddColumn("IsOnlySamples", typeof(bool));
            }

            public ReportSurfaceAnalysisRow FindByTemplateId(int TemplateId)
            {
                return (ReportSurfaceAnalysisRow)Rows.Find(TemplateId);
            }
        }

        public class ReportSurfaceAnalysisRow : DrabelioDataRow
        {
            internal ReportSurfaceAnalysisRow(DataRowBuilder rb) : base(rb)
            {
            }

            public int TemplateId { get { return Get<int>("TemplateId"); } }
            public int ReportId { get { return Get<int>("ReportId"); } }
            /// <summary>
            /// All text columns and both flags have setters, while TemplateId and ReportId are
            /// read-only.
            /// </summary>
            public string SampleLocationMethod { get { return Get<string>("SampleLocationMethod"); } set { this["SampleLocationMethod"] = value; } }
            public string SampleLocationOther { get { return Get<string>("SampleLocationOther"); } set { this["SampleLocationOther"] = value; } }
            public string SurveyCompany { get { return Get<string>("SurveyCompany"); } set { this["SurveyCompany"] = value; } }
            public string SurfaceGeoPhysicalSurveyCompany { get { return Get<string>("SurfaceGeoPhysicalSurveyCompany"); } set { this["SurfaceGeoPhysicalSurveyCompany"] = value; } }
            public string SurfaceGeoPhysicalSurveyInstrument { get { return Get<string>("SurfaceGeoPhysicalSurveyInstrument"); } set { this["SurfaceGeoPhysicalSurveyInstrument"] = value; } }
            public bool MoreThanOneJobNumber { get { return Get<bool>("MoreThanOneJobNumber"); } set { this["MoreThanOneJobNumber"] = value; } }
            public string LabJobNumber { get { return Get<string>("LabJobNumber"); } set { this["LabJobNumber"] = value; } }
            public string Comments { get { return Get<string>("Comments"); } set { this["Comments"] = value; } }
            public string GeochemEventCode { get { return Get<string>("GeochemEventCode"); } set { this["GeochemEventCode"] = value; } }
            public string GeochemEventCodeOther { get { return Get<string>("GeochemEventCodeOther"); } set { this["GeochemEventCodeOther"] = value; } }
            public bool IsOnlySamples { get { return Get<bool>("IsOnlySamples"); } set { this["IsOnlySamples"] = value; } }

            public bool IsSampleLocationMethodNull() { return IsNull("SampleLocationMethod"); }
            public bool IsSampleLocationOtherNull() { return IsNull("SampleLocationOther"); }
            public bool IsSurveyCompanyNull() { return IsNull("SurveyCompany"); }
            public bool IsSurfaceGeoPhysicalSurveyCompanyNull() { return IsNull("SurfaceGeoPhysicalSurveyCompany"); }
            public bool IsSurfaceGeoPhysicalSurveyInstrumentNull() { return IsNull("SurfaceGeoPhysicalSurveyInstrument"); }
            public bool IsMoreThanOneJobNumberNull() { return IsNull("MoreThanOneJobNumber"); }
            public bool IsLabJobNumberNull() { return IsNull("LabJobNumber"); }
            public bool IsCommentsNull() { return IsNull("Comments"); }
            public bool IsGeochemEventCodeNull() { return IsNull("GeochemEventCode"); }
            public bool IsGeochemEventCodeOtherNull() { return IsNull("GeochemEventCodeOther"); }
            public bool IsIsOnlySamplesNull() { return IsNull("IsOnlySamples"); }
        }

        #endregion

        #region VerifListItems

        /// <summary>
        /// Verification items belong to a report by ReportId under a caller-supplied
        /// VerifListItemID, with an int ItemID and three text columns.
        /// </summary>
        public class VerifListItemsDataTable : DrabelioDataTable<VerifListItemsRow>
        {
            public VerifListItemsDataTable() : base("VerifListItems", builder => new VerifListItemsRow(builder))
            {
                PrimaryKey = new[] { AddColumn("VerifListItemID", typeof(int), false) };
                AddColumn("ReportId", typeof(int), false);
                // ItemID is added without a third argument, and the row offers IsItemIDNull to
                // test it.
                AddColumn("ItemID", typeof(int));
                foreach (var name in new[] { "FileNameDesc", "FileFormatCode", "ItemOther" })
                    AddColumn(name, typeof(string));
                AddColumn("IsNew", typeof(bool), false, false);
            }
        }

        public class VerifListItemsRow : DrabelioDataRow
        {
            internal VerifListItemsRow(DataRowBuilder rb) : base(rb)
            {
            }

            /// <summary>
            /// The key, ReportId and FileNameDesc are read-only, while ItemID, FileFormatCode,
            /// ItemOther and IsNew can be set.
            /// </summary>
            public int VerifListItemID { get { return Get<int>("VerifListItemID"); } }
            public int ReportId { get { return Get<int>("ReportId"); } }
            public int ItemID { get { return Get<int>("ItemID"); } set { this["ItemID"] = value; } }
            /// <summary>
            /// FileNameDesc reads through Get&lt;string&gt; while ItemOther uses GetString, so the
            /// two text properties go through different helpers.
            /// </summary>
            public string FileNameDesc { get { return Get<string>("FileNameDesc"); } }
            public string FileFormatCode { get { return Get<string>("FileFormatCode"); } set { this["FileFormatCode"] = value; } }
            /// <summary>Read with no null check, so a null reads as empty.</summary>
            public string ItemOther { get { return GetString("ItemOther"); } set { this["ItemOther"] = value; } }
            public bool IsNew { get { return Get<bool>("IsNew"); } set { this["IsNew"] = value; } }

            public bool IsItemIDNull() { return IsNull("ItemID"); }
            public bool IsFileNameDescNull() { return IsNull("FileNameDesc"); }
            public bool IsFileFormatCodeNull() { return IsNull("FileFormatCode"); }
            public bool IsIsNewNull() { return IsNull("IsNew"); }
        }

        #endregion

        #region Column-mapping configurations

        /// <summary>
        /// A configuration is a named column mapping for one template type, keyed by a
        /// caller-supplied ConfigurationId; DataColumns rows carry a ConfigurationId column of the
        /// same name.
        /// </summary>
        public class ConfigurationTableDataTable : DrabelioDataTable<ConfigurationTableRow>
        {
            public ConfigurationTableDataTable() : base("ConfigurationTable", builder => new ConfigurationTableRow(builder))
            {
                PrimaryKey = new[] { AddColumn("ConfigurationId", typeof(int), false) };
                AddColumn("ConfigurationName", typeof(string));
                // TemplateTypeId here is an int, while the template tables store TemplateTypeID as
                // a short, so a value copied between them needs a cast.
                AddColumn("TemplateTypeId", typeof(int), false);
            }
        }

        public class ConfigurationTableRow : DrabelioDataRow
        {
            internal ConfigurationTableRow(DataRowBuilder rb) : base(rb)
            {
            }

            /// <summary>
            /// Only the key is exposed; ConfigurationName and TemplateTypeId are read through the
            /// indexer.
            /// </summary>
            public int ConfigurationId { get { return Get<int>("ConfigurationId"); } }
        }

        /// <summary>
        /// Each row is one column of a configuration, linked by ConfigurationId. It has the mapping
        /// fields of DataColumns except ReportId, TemplateID, TemplateTypeID, SortOrder and
        /// SampleValues.
        /// </summary>
        public class ConfigurationColumnsTableDataTable : DrabelioDataTable<ConfigurationColumnsTableRow>
        {
            public ConfigurationColumnsTableDataTable() : base("ConfigurationColumnsTable", builder => new ConfigurationColumnsTableRow(builder))
            {
                // The key comes from AddAutoColumn, so a saved column needs no id from the caller.
                PrimaryKey = new[] { AddAutoColumn("ID") };
                AddColumn("ConfigurationId", typeof(int), false);
                foreach (var name in new[] { "ColumnName", "DataColumnCode", "DataColumnOther", "UnitCode", "UnitCodeOther" })
                    AddColumn(name, typeof(string));
                // AccuracyNum takes 0d as a fourth argument here, while the DataColumns column of
                // the same name takes none.
                AddColumn("AccuracyNum", typeof(double), false, 0d);
                foreach (var name in new[] { "AccuracyValue", "AssayDesc", "LowerDetectLimitNum", "UpperDetectLimitNum" })
                    AddColumn(name, typeof(string));
                // PreferredFlag gets false in the same way as it does in DataColumns.
                AddColumn("PreferredFlag", typeof(bool), false, false);
                AddColumn("AssayCompany", typeof(string));
            }
        }

        /// <summary>
        /// One column of a saved configuration. Its texts are read with no null check, so a null reads as empty.
        /// </summary>
        public class ConfigurationColumnsTableRow : DrabelioDataRow
        {
            internal ConfigurationColumnsTableRow(DataRowBuilder rb) : base(rb)
            {
            }

            /// <summary>
            /// Only the column name, codes, units and accuracy are exposed; AccuracyValue, the
            /// detect limits, PreferredFlag and AssayCompany are read through the indexer.
            /// </summary>
            public string ColumnName { get { return GetString("ColumnName"); } }
            public string DataColumnCode { get { return GetString("DataColumnCode"); } }
            public string DataColumnOther { get { return GetString("DataColumnOther"); } }
            public string UnitCode { get { return GetString("UnitCode"); } }
            public string UnitCodeOther { get { return GetString("UnitCodeOther"); } }
            /// <summary>
            /// AccuracyNum is the only non-text property and reads through Get&lt;double&gt;; this
            /// row has no null test for it.
            /// </summary>
            public double AccuracyNum { get { return Get<double>("AccuracyNum"); } }
        }

        #endregion
    }
}
