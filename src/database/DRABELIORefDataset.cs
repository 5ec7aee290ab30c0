/*
 * Declares strongly typed table and row classes for reference code tables, nested inside a DataSet
 * subclass. Each table class passes its table name and a row factory lambda to the
 * DrabelioDataTable base, then registers its columns with AddColumn in its constructor. Each row
 * class wraps a DataRowBuilder and exposes read-only properties that call Get<T> with the same
 * column name string the table used. Columns that can lack a value get an IsXNull method built on
 * DataRow.IsNull. Only REF_VerifListItems sets a primary key, which its FindByItemID lookup
 * depends on.
 */
using System.ComponentModel;
using System.Data;

namespace DRABELIO.database
{
    /// <summary>
    /// The typed tables of the reference database (database\DRABELIORef.mdb): read-only codes and lists.
    /// Only the columns and members the program reads are declared.
    /// </summary>
    [DesignerCategory("code")]
    public class DRABELIORefDataset : DataSet
    {
        #region REF_States

        /// <summary>
        /// Holds one row per state code with a UseMapCode flag; all of its columns are defined in
        /// the constructor, so every instance has the same schema.
        /// </summary>
        public class REF_StatesDataTable : DrabelioDataTable<REF_StatesRow>
        {
            /// <summary>
            /// The lambda turns the builder supplied by the base table into a REF_StatesRow.
            /// Because the row constructor is internal, code outside this assembly gets typed rows
            /// through the table, not by constructing them directly.
            /// </summary>
            public REF_StatesDataTable() : base("REF_States", builder => new REF_StatesRow(builder))
            {
                AddColumn("StateCode", typeof(string), false);
                // UseMapCode is the only column in this table given a fourth argument, true.
                // StateCode gets only the false third argument.
                AddColumn("UseMapCode", typeof(bool), false, true);
            }
        }

        /// <summary>
        /// Typed view of a REF_States row. It adds no state of its own; every value is read from
        /// the underlying DataRow on each access.
        /// </summary>
        public class REF_StatesRow : DrabelioDataRow
        {
            internal REF_StatesRow(DataRowBuilder rb) : base(rb)
            {
            }

            /// <summary>
            /// The getter and the AddColumn call use the same column name string. Renaming one
            /// without the other makes the getter look up a column the table does not have.
            /// </summary>
            public string StateCode { get { return Get<string>("StateCode"); } }
            public bool UseMapCode { get { return Get<bool>("UseMapCode"); } }
        }

        #endregion

        #region REF_StateTenCode

        /// <summary>
        /// Keyed by StateCode like REF_States. The remaining five columns are added with only a
        /// name and type, and those five are the ones the row gives IsXNull checks.
        /// </summary>
        public class REF_StateTenCodeDataTable : DrabelioDataTable<REF_StateTenCodeRow>
        {
            public REF_StateTenCodeDataTable() : base("REF_StateTenCode", builder => new REF_StateTenCodeRow(builder))
            {
                AddColumn("StateCode", typeof(string), false);
                AddColumn("TenementExxpression", typeof(string));
                AddColumn("CombRepExpression", typeof(string));
                AddColumn("FootNoteForTenement", typeof(string));
                AddColumn("FootNoteForCombRep", typeof(string));
                // CombindReport is a bool column declared without the false third argument. Since
                // the bool property below cannot carry null, IsCombindReportNull is how a caller
                // learns the value is missing.
                AddColumn("CombindReport", typeof(bool));
            }
        }

        /// <summary>
        /// Each string getter here has a matching IsXNull method. Callers test the null check
        /// first, then read the value.
        /// </summary>
        public class REF_StateTenCodeRow : DrabelioDataRow
        {
            internal REF_StateTenCodeRow(DataRowBuilder rb) : base(rb)
            {
            }

            public string StateCode { get { return Get<string>("StateCode"); } }
            public string TenementExxpression { get { return Get<string>("TenementExxpression"); } }
            public string CombRepExpression { get { return Get<string>("CombRepExpression"); } }
            public string FootNoteForTenement { get { return Get<string>("FootNoteForTenement"); } }
            public string FootNoteForCombRep { get { return Get<string>("FootNoteForCombRep"); } }
            /// <summary>
            /// Returns bool, so a DBNull in this column cannot be represented by the property
            /// itself; call IsCombindReportNull before this getter.
            /// </summary>
            public bool CombindReport { get { return Get<bool>("CombindReport"); } }
            /// <summary>
            /// Each Is...Null method wraps DataRow.IsNull with the column name. It returns true
            /// when the field holds DBNull.
            /// </summary>
            public bool IsTenementExxpressionNull() { return IsNull("TenementExxpression"); }
            public bool IsCombRepExpressionNull() { return IsNull("CombRepExpression"); }
            public bool IsFootNoteForTenementNull() { return IsNull("FootNoteForTenement"); }
            public bool IsFootNoteForCombRepNull() { return IsNull("FootNoteForCombRep"); }
            public bool IsCombindReportNull() { return IsNull("CombindReport"); }
        }

        #endregion

        #region REF_Datums, REF_CoordSys, REF_Projections, REF_Zones, REF_VertDatums

        /// <summary>
        /// The five tables in this region share one shape: an int Id and a string code column, both
        /// added with false as the third AddColumn argument.
        /// </summary>
        public class REF_DatumsDataTable : DrabelioDataTable<REF_DatumsRow>
        {
            public REF_DatumsDataTable() : base("REF_Datums", builder => new REF_DatumsRow(builder))
            {
                AddColumn("Id", typeof(int), false);
                AddColumn("DatumCode", typeof(string), false);
            }
        }

        /// <summary>
        /// Read-only access to a datum's Id and code. There are no null checks because both columns
        /// get the false third argument.
        /// </summary>
        public class REF_DatumsRow : DrabelioDataRow
        {
            internal REF_DatumsRow(DataRowBuilder rb) : base(rb)
            {
            }

            public int Id { get { return Get<int>("Id"); } }
            public string DatumCode { get { return Get<string>("DatumCode"); } }
        }

        /// <summary>
        /// Same layout as REF_Datums, but the code column is named CoordsysCode. The row getter
        /// must spell it the same way.
        /// </summary>
        public class REF_CoordSysDataTable : DrabelioDataTable<REF_CoordSysRow>
        {
            public REF_CoordSysDataTable() : base("REF_CoordSys", builder => new REF_CoordSysRow(builder))
            {
                AddColumn("Id", typeof(int), false);
                AddColumn("CoordsysCode", typeof(string), false);
            }
        }

        public class REF_CoordSysRow : DrabelioDataRow
        {
            internal REF_CoordSysRow(DataRowBuilder rb) : base(rb)
            {
            }

            public int Id { get { return Get<int>("Id"); } }
            public string CoordsysCode { get { return Get<string>("CoordsysCode"); } }
        }

        /// <summary>
        /// Id plus ProjectionCode, following the same two-column pattern as the other coordinate
        /// tables.
        /// </summary>
        public class REF_ProjectionsDataTable : DrabelioDataTable<REF_ProjectionsRow>
        {
            public REF_ProjectionsDataTable() : base("REF_Projections", builder => new REF_ProjectionsRow(builder))
            {
                AddColumn("Id", typeof(int), false);
                AddColumn("ProjectionCode", typeof(string), false);
            }
        }

        public class REF_ProjectionsRow : DrabelioDataRow
        {
            internal REF_ProjectionsRow(DataRowBuilder rb) : base(rb)
            {
            }

            public int Id { get { return Get<int>("Id"); } }
            public string ProjectionCode { get { return Get<string>("ProjectionCode"); } }
        }

        /// <summary>
        /// Id plus ZoneCode, following the same two-column pattern.
        /// </summary>
        public class REF_ZonesDataTable : DrabelioDataTable<REF_ZonesRow>
        {
            public REF_ZonesDataTable() : base("REF_Zones", builder => new REF_ZonesRow(builder))
            {
                AddColumn("Id", typeof(int), false);
                AddColumn("ZoneCode", typeof(string), false);
            }
        }

        public class REF_ZonesRow : DrabelioDataRow
        {
            internal REF_ZonesRow(DataRowBuilder rb) : base(rb)
            {
            }

            public int Id { get { return Get<int>("Id"); } }
            public string ZoneCode { get { return Get<string>("ZoneCode"); } }
        }

        /// <summary>
        /// Uses the column name DatumCode, as REF_Datums does, but it is a separate table named
        /// REF_VertDatums with its own row type. Rows of the two tables are not interchangeable.
        /// </summary>
        public class REF_VertDatumsDataTable : DrabelioDataTable<REF_VertDatumsRow>
        {
            public REF_VertDatumsDataTable() : base("REF_VertDatums", builder => new REF_VertDatumsRow(builder))
            {
                AddColumn("Id", typeof(int), false);
                AddColumn("DatumCode", typeof(string), false);
            }
        }

        public class REF_VertDatumsRow : DrabelioDataRow
        {
            internal REF_VertDatumsRow(DataRowBuilder rb) : base(rb)
            {
            }

            public int Id { get { return Get<int>("Id"); } }
            public string DatumCode { get { return Get<string>("DatumCode"); } }
        }

        #endregion

        #region REF_Maps

        /// <summary>
        /// MapCode and State are the only columns given the false third argument. ParentMapCode,
        /// MapName and MapScale are added with name and type only and have IsXNull checks on the
        /// row.
        /// </summary>
        public class REF_MapsDataTable : DrabelioDataTable<REF_MapsRow>
        {
            public REF_MapsDataTable() : base("REF_Maps", builder => new REF_MapsRow(builder))
            {
                AddColumn("MapCode", typeof(string), false);
                AddColumn("ParentMapCode", typeof(string));
                AddColumn("MapName", typeof(string));
                AddColumn("MapScale", typeof(string));
                AddColumn("State", typeof(string), false);
            }
        }

        /// <summary>
        /// The three optional map fields should be tested with their IsXNull methods before their
        /// getters are read.
        /// </summary>
        public class REF_MapsRow : DrabelioDataRow
        {
            internal REF_MapsRow(DataRowBuilder rb) : base(rb)
            {
            }

            public string MapCode { get { return Get<string>("MapCode"); } }
            public string ParentMapCode { get { return Get<string>("ParentMapCode"); } }
            public string MapName { get { return Get<string>("MapName"); } }
            public string MapScale { get { return Get<string>("MapScale"); } }
            public string State { get { return Get<string>("State"); } }
            public bool IsParentMapCodeNull() { return IsNull("ParentMapCode"); }
            public bool IsMapNameNull() { return IsNull("MapName"); }
            public bool IsMapScaleNull() { return IsNull("MapScale"); }
        }

        #endregion

        #region REF_ReportTypes

        /// <summary>
        /// Pairs an int ReportTypeId with its description. Both columns take the false third
        /// argument.
        /// </summary>
        public class REF_ReportTypesDataTable : DrabelioDataTable<REF_ReportTypesRow>
        {
            public REF_ReportTypesDataTable() : base("REF_ReportTypes", builder => new REF_ReportTypesRow(builder))
            {
                AddColumn("ReportTypeId", typeof(int), false);
                AddColumn("ReportTypeDescription", typeof(string), false);
            }
        }

        public class REF_ReportTypesRow : DrabelioDataRow
        {
            internal REF_ReportTypesRow(DataRowBuilder rb) : base(rb)
            {
            }

            public int ReportTypeId { get { return Get<int>("ReportTypeId"); } }
            public string ReportTypeDescription { get { return Get<string>("ReportTypeDescription"); } }
        }

        #endregion

        #region REF_HoleCollarSurveyInstruments (bound by Name)

        /// <summary>
        /// Declares Id and Name columns, but the row class below exposes neither.
        /// </summary>
        public class REF_HoleCollarSurveyInstrumentsDataTable : DrabelioDataTable<REF_HoleCollarSurveyInstrumentsRow>
        {
            public REF_HoleCollarSurveyInstrumentsDataTable() : base("REF_HoleCollarSurveyInstruments", builder => new REF_HoleCollarSurveyInstrumentsRow(builder))
            {
                AddColumn("Id", typeof(int), false);
                AddColumn("Name", typeof(string), false);
            }
        }

        /// <summary>
        /// No properties are declared, so any code reading Id or Name goes by column name, through
        /// the indexer DataRow provides or through data binding. Those column name strings are what
        /// such readers rely on.
        /// </summary>
        public class REF_HoleCollarSurveyInstrumentsRow : DrabelioDataRow
        {
            internal REF_HoleCollarSurveyInstrumentsRow(DataRowBuilder rb) : base(rb)
            {
            }
        }

        #endregion

        #region REF_DrillingMethodCodes

        /// <summary>
        /// Maps each drilling method code to a description. Both columns take the false third
        /// argument.
        /// </summary>
        public class REF_DrillingMethodCodesDataTable : DrabelioDataTable<REF_DrillingMethodCodesRow>
        {
            public REF_DrillingMethodCodesDataTable() : base("REF_DrillingMethodCodes", builder => new REF_DrillingMethodCodesRow(builder))
            {
                AddColumn("DrillingMethodCode", typeof(string), false);
                AddColumn("DrillingMethodDesc", typeof(string), false);
            }
        }

        public class REF_DrillingMethodCodesRow : DrabelioDataRow
        {
            internal REF_DrillingMethodCodesRow(DataRowBuilder rb) : base(rb)
            {
            }

            public string DrillingMethodCode { get { return Get<string>("DrillingMethodCode"); } }

            public string DrillingMethodDesc { get { return Get<string>("DrillingMethodDesc"); } }
        }

        #endregion

        #region REF_LocationMethodCodes

        /// <summary>
        /// TemplateTypeID is declared as short, while the row exposes only LocationMethodCode.
        /// </summary>
        public class REF_LocationMethodCodesDataTable : DrabelioDataTable<REF_LocationMethodCodesRow>
        {
            public REF_LocationMethodCodesDataTable() : base("REF_LocationMethodCodes", builder => new REF_LocationMethodCodesRow(builder))
            {
                // Reading TemplateTypeID by column name yields a boxed short. Unboxing it directly
                // as int throws InvalidCastException, so it must be cast to short first.
                AddColumn("TemplateTypeID", typeof(short), false);
                AddColumn("LocationMethodCode", typeof(string), false);
            }
        }

        public class REF_LocationMethodCodesRow : DrabelioDataRow
        {
            internal REF_LocationMethodCodesRow(DataRowBuilder rb) : base(rb)
            {
            }

            public string LocationMethodCode { get { return Get<string>("LocationMethodCode"); } }
        }

        #endregion

        #region REF_AssayTypeCodes

        /// <summary>
        /// Code and description pair for assay types, both with the false third argument.
        /// </summary>
        public class REF_AssayTypeCodesDataTable : DrabelioDataTable<REF_AssayTypeCodesRow>
        {
            public REF_AssayTypeCodesDataTable() : base("REF_AssayTypeCodes", builder => new REF_AssayTypeCodesRow(builder))
            {
                AddColumn("AssayTypeCode", typeof(string), false);
                AddColumn("AssayTypeDesc", typeof(string), false);
            }
        }

        public class REF_AssayTypeCodesRow : DrabelioDataRow
        {
            internal REF_AssayTypeCodesRow(DataRowBuilder rb) : base(rb)
            {
            }

            public string AssayTypeCode { get { return Get<string>("AssayTypeCode"); } }
            public string AssayTypeDesc { get { return Get<string>("AssayTypeDesc"); } }
        }

        #endregion

        #region REF_SampleTypeCodes

        /// <summary>
        /// Unlike REF_LocationMethodCodes and REF_UnitCodes, this table's row exposes
        /// TemplateTypeID as a typed property.
        /// </summary>
        public class REF_SampleTypeCodesDataTable : DrabelioDataTable<REF_SampleTypeCodesRow>
        {
            public REF_SampleTypeCodesDataTable() : base("REF_SampleTypeCodes", builder => new REF_SampleTypeCodesRow(builder))
            {
                AddColumn("TemplateTypeID", typeof(short), false);
                AddColumn("SampleTypeCode", typeof(string), false);
                AddColumn("SampleTypeDesc", typeof(string), false);
            }
        }

        public class REF_SampleTypeCodesRow : DrabelioDataRow
        {
            internal REF_SampleTypeCodesRow(DataRowBuilder rb) : base(rb)
            {
            }

            /// <summary>
            /// The generic argument is short to match the column type declared in the table
            /// constructor.
            /// </summary>
            public short TemplateTypeID { get { return Get<short>("TemplateTypeID"); } }
            public string SampleTypeCode { get { return Get<string>("SampleTypeCode"); } }
            public string SampleTypeDesc { get { return Get<string>("SampleTypeDesc"); } }
        }

        #endregion

        #region REF_GeollogicalEvents and REF_GeochemistryEvents (bound by EventType and GeochemEventCode)

        /// <summary>
        /// Declares only the EventType column, and its row class has no properties, so EventType is
        /// read by column name.
        /// </summary>
        public class REF_GeollogicalEventsDataTable : DrabelioDataTable<REF_GeollogicalEventsRow>
        {
            public REF_GeollogicalEventsDataTable() : base("REF_GeollogicalEvents", builder => new REF_GeollogicalEventsRow(builder))
            {
                AddColumn("EventType", typeof(string), false);
            }
        }

        public class REF_GeollogicalEventsRow : DrabelioDataRow
        {
            internal REF_GeollogicalEventsRow(DataRowBuilder rb) : base(rb)
            {
            }
        }

        /// <summary>
        /// Declares only the GeochemEventCode column. As with REF_GeollogicalEvents, the row class
        /// exposes no properties.
        /// </summary>
        public class REF_GeochemistryEventsDataTable : DrabelioDataTable<REF_GeochemistryEventsRow>
        {
            public REF_GeochemistryEventsDataTable() : base("REF_GeochemistryEvents", builder => new REF_GeochemistryEventsRow(builder))
            {
                AddColumn("GeochemEventCode", typeof(string), false);
            }
        }

        public class REF_GeochemistryEventsRow : DrabelioDataRow
        {
            internal REF_GeochemistryEventsRow(DataRowBuilder rb) : base(rb)
            {
            }
        }

        #endregion

        #region REF_VerifListItems

        /// <summary>
        /// The only table in this dataset with a primary key, which FindByItemID relies on.
        /// </summary>
        public class REF_VerifListItemsDataTable : DrabelioDataTable<REF_VerifListItemsRow>
        {
            public REF_VerifListItemsDataTable() : base("REF_VerifListItems", builder => new REF_VerifListItemsRow(builder))
            {
                // AddColumn returns the new DataColumn, so the key column is created and made the
                // primary key in one step. Setting DataTable.PrimaryKey adds a unique constraint
                // and disallows nulls on ItemID, so adding a second row with an existing ItemID
                // throws a ConstraintException.
                PrimaryKey = new[] { AddColumn("ItemID", typeof(int), false) };
                AddColumn("Category1", typeof(string), false);
                AddColumn("Category2", typeof(string));
                AddColumn("Description", typeof(string), false);
            }

            /// <summary>
            /// Rows.Find searches by the primary key set in the constructor and returns null when
            /// no row matches. For example, FindByItemID(7) returns the row whose ItemID is 7, or
            /// null, so callers must check the result before using it.
            /// </summary>
            public REF_VerifListItemsRow FindByItemID(int ItemID)
            {
                // The cast succeeds because rows in this table are created by the
                // REF_VerifListItemsRow factory given to the base constructor.
                return (REF_VerifListItemsRow)Rows.Find(ItemID);
            }
        }

        public class REF_VerifListItemsRow : DrabelioDataRow
        {
            internal REF_VerifListItemsRow(DataRowBuilder rb) : base(rb)
            {
            }

            public int ItemID { get { return Get<int>("ItemID"); } }
            public string Category1 { get { return Get<string>("Category1"); } }
            public string Category2 { get { return Get<string>("Category2"); } }
            public string Description { get { return Get<string>("Description"); } }
            /// <summary>
            /// Category2 is the only column here added without the false third argument, so it is
            /// the only one given a null check.
            /// </summary>
            public bool IsCategory2Null() { return IsNull("Category2"); }
        }

        #endregion

        #region REF_UnitCodes

        /// <summary>
        /// Declares TemplateTypeID as short, but the row exposes only UnitCode. The same short cast
        /// applies when reading TemplateTypeID by name.
        /// </summary>
        public class REF_UnitCodesDataTable : DrabelioDataTable<REF_UnitCodesRow>
        {
            public REF_UnitCodesDataTable() : base("REF_UnitCodes", builder => new REF_UnitCodesRow(builder))
            {
                AddColumn("TemplateTypeID", typeof(short), false);
                AddColumn("UnitCode", typeof(string), false);
            }
        }

        public class REF_UnitCodesRow : DrabelioDataRow
        {
            internal REF_UnitCodesRow(DataRowBuilder rb) : base(rb)
            {
            }

            public string UnitCode { get { return Get<string>("UnitCode"); } }
        }

        #endregion

        #region REF_DataColumnCodes

        /// <summary>
        /// RequirementLevel, UnitesRequired and IsAssay each get a fourth AddColumn argument.
        /// DatumId and DefaultUnit are added with name and type only and get IsXNull checks on the
        /// row.
        /// </summary>
        public class REF_DataColumnCodesDataTable : DrabelioDataTable<REF_DataColumnCodesRow>
        {
            public REF_DataColumnCodesDataTable() : base("REF_DataColumnCodes", builder => new REF_DataColumnCodesRow(builder))
            {
                AddColumn("TemplateTypeID", typeof(short), false);
                AddColumn("DataColumnCode", typeof(string), false);
                // The literal is cast to short so its type matches the column's declared short
                // type rather than being a boxed int.
                AddColumn("RequirementLevel", typeof(short), false, (short)0);
                AddColumn("DatumId", typeof(int));
                AddColumn("UnitesRequired", typeof(bool), false, false);
                AddColumn("DefaultUnit", typeof(string));
                AddColumn("IsAssay", typeof(bool), false, false);
            }
        }

        public class REF_DataColumnCodesRow : DrabelioDataRow
        {
            internal REF_DataColumnCodesRow(DataRowBuilder rb) : base(rb)
            {
            }

            public string DataColumnCode { get { return Get<string>("DataColumnCode"); } }
            public short RequirementLevel { get { return Get<short>("RequirementLevel"); } }
            /// <summary>
            /// DatumId is optional in the table, but the property returns int, which cannot hold
            /// null. Check IsDatumIdNull before reading it.
            /// </summary>
            public int DatumId { get { return Get<int>("DatumId"); } }
            public bool UnitesRequired { get { return Get<bool>("UnitesRequired"); } }
            /// <summary>
            /// DefaultUnit may hold DBNull; IsDefaultUnitNull reports that case before the getter
            /// is called.
            /// </summary>
            public string DefaultUnit { get { return Get<string>("DefaultUnit"); } }
            public bool IsAssay { get { return Get<bool>("IsAssay"); } }
            public bool IsDatumIdNull() { return IsNull("DatumId"); }
            public bool IsDefaultUnitNull() { return IsNull("DefaultUnit"); }
        }

        #endregion
    }
}
