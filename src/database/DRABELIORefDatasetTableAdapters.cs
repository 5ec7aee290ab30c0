/*
 * Adapters that read lists and one single value from the reference database. Each subclass hands
 * its table name to the shared base, which takes the reference connection string from the
 * settings. The base DrabelioTableAdapter then builds "SELECT * FROM [name] " plus the clause,
 * binds the positional ? values in order and runs it over SQLite. Lists are ordered either by an
 * id column or by rowid, so the rows come back in the order they were inserted. The filtered
 * adapters bind a state code or a template type id as their only parameter.
 */
using System.ComponentModel;

namespace DRABELIO.database.DRABELIORefDatasetTableAdapters
{
    /// <summary>
    /// What the reference adapters share: the reference database and their table's name. Lists come in the
    /// order the combo boxes show them: by id, or as the reference script lists them (rowid).
    /// </summary>
    [DesignerCategory("code")]
    public abstract class DRABELIORefTableAdapter<TTable> : DrabelioTableAdapter<TTable> where TTable : System.Data.DataTable, new()
    {
        /// <summary>
        /// Fixed for the adapter's lifetime: the base uses it both for the filling SELECT and for
        /// the SELECT * that Update builds its insert, update and delete commands from.
        /// </summary>
        private readonly string _tableName;

        /// <summary>
        /// Each subclass passes its table's literal name; a wrong name fails only when the first
        /// query runs.
        /// </summary>
        protected DRABELIORefTableAdapter(string tableName)
        {
            _tableName = tableName;
        }

        /// <summary>
        /// Read again by every OpenConnection, so a new value put into the settings (as
        /// TestDatabase does) reaches the next query without creating the adapter again.
        /// </summary>
        protected override string ConnectionString
        {
            get { return Properties.Settings.Default.DRABELIORefConnectionString; }
        }

        /// <summary>
        /// For example, REF_States with "ORDER BY rowid" becomes "SELECT * FROM [REF_States] ORDER
        /// BY rowid".
        /// </summary>
        protected override string TableName
        {
            get { return _tableName; }
        }
    }

    public class REF_StatesTableAdapter : DRABELIORefTableAdapter<DRABELIORefDataset.REF_StatesDataTable>
    {
        public REF_StatesTableAdapter() : base("REF_States") { }

        /// <summary>
        /// Returns a new table on each call, so callers never share rows between calls.
        /// </summary>
        public DRABELIORefDataset.REF_StatesDataTable GetData()
        {
            // rowid is SQLite's implicit row key, which follows the order the rows were inserted
            // in.
            return GetDataWhere("ORDER BY rowid");
        }
    }

    public class REF_StateTenCodeTableAdapter : DRABELIORefTableAdapter<DRABELIORefDataset.REF_StateTenCodeDataTable>
    {
        public REF_StateTenCodeTableAdapter() : base("REF_StateTenCode") { }

        public DRABELIORefDataset.REF_StateTenCodeDataTable GetData()
        {
            return GetDataWhere("ORDER BY rowid");
        }
    }

    public class REF_DatumsTableAdapter : DRABELIORefTableAdapter<DRABELIORefDataset.REF_DatumsDataTable>
    {
        public REF_DatumsTableAdapter() : base("REF_Datums") { }

        public DRABELIORefDataset.REF_DatumsDataTable GetData()
        {
            // Ordered by the Id column, not by insertion order.
            return GetDataWhere("ORDER BY Id");
        }
    }

    public class REF_CoordSysTableAdapter : DRABELIORefTableAdapter<DRABELIORefDataset.REF_CoordSysDataTable>
    {
        public REF_CoordSysTableAdapter() : base("REF_CoordSys") { }

        /// <summary>
        /// Fills the caller's table and returns the row count that SQLiteDataAdapter.Fill reports;
        /// the caller owns the table and decides whether it is cleared first.
        /// </summary>
        public int Fill(DRABELIORefDataset.REF_CoordSysDataTable dataTable)
        {
            return FillWhere(dataTable, "ORDER BY Id");
        }
    }

    public class REF_ProjectionsTableAdapter : DRABELIORefTableAdapter<DRABELIORefDataset.REF_ProjectionsDataTable>
    {
        public REF_ProjectionsTableAdapter() : base("REF_Projections") { }

        public int Fill(DRABELIORefDataset.REF_ProjectionsDataTable dataTable)
        {
            return FillWhere(dataTable, "ORDER BY Id");
        }
    }

    public class REF_ZonesTableAdapter : DRABELIORefTableAdapter<DRABELIORefDataset.REF_ZonesDataTable>
    {
        public REF_ZonesTableAdapter() : base("REF_Zones") { }

        public int Fill(DRABELIORefDataset.REF_ZonesDataTable dataTable)
        {
            return FillWhere(dataTable, "ORDER BY Id");
        }
    }

    public class REF_VertDatumsTableAdapter : DRABELIORefTableAdapter<DRABELIORefDataset.REF_VertDatumsDataTable>
    {
        public REF_VertDatumsTableAdapter() : base("REF_VertDatums") { }

        public int Fill(DRABELIORefDataset.REF_VertDatumsDataTable dataTable)
        {
            return FillWhere(dataTable, "ORDER BY Id");
        }
    }

    public class REF_MapsTableAdapter : DRABELIORefTableAdapter<DRABELIORefDataset.REF_MapsDataTable>
    {
        public REF_MapsTableAdapter() : base("REF_Maps") { }

        /// <summary>
        /// StateCode is bound to the single ? parameter; a null is sent as DBNull, and "State =
        /// NULL" matches no row in SQL, so a null code yields no rows.
        /// </summary>
        public int FillByStateCode(DRABELIORefDataset.REF_MapsDataTable dataTable, string StateCode)
        {
            return FillWhere(dataTable, "WHERE State = ? ORDER BY rowid", StateCode);
        }

        /// <summary>
        /// Same query as FillByStateCode, but it returns a new table instead of filling one.
        /// </summary>
        public DRABELIORefDataset.REF_MapsDataTable GetDataByStateCode(string StateCode)
        {
            return GetDataWhere("WHERE State = ? ORDER BY rowid", StateCode);
        }
    }

    public class REF_ReportTypesTableAdapter : DRABELIORefTableAdapter<DRABELIORefDataset.REF_ReportTypesDataTable>
    {
        public REF_ReportTypesTableAdapter() : base("REF_ReportTypes") { }

        public int Fill(DRABELIORefDataset.REF_ReportTypesDataTable dataTable)
        {
            // This table's key column is ReportTypeId, so it orders by that instead of Id.
            return FillWhere(dataTable, "ORDER BY ReportTypeId");
        }
    }

    public class REF_HoleCollarSurveyInstrumentsTableAdapter : DRABELIORefTableAdapter<DRABELIORefDataset.REF_HoleCollarSurveyInstrumentsDataTable>
    {
        public REF_HoleCollarSurveyInstrumentsTableAdapter() : base("REF_HoleCollarSurveyInstruments") { }

        public int Fill(DRABELIORefDataset.REF_HoleCollarSurveyInstrumentsDataTable dataTable)
        {
            return FillWhere(dataTable, "ORDER BY Id");
        }
    }

    public class REF_DrillingMethodCodesTableAdapter : DRABELIORefTableAdapter<DRABELIORefDataset.REF_DrillingMethodCodesDataTable>
    {
        public REF_DrillingMethodCodesTableAdapter() : base("REF_DrillingMethodCodes") { }

        public DRABELIORefDataset.REF_DrillingMethodCodesDataTable GetData()
        {
            return GetDataWhere("ORDER BY rowid");
        }
    }

    public class REF_LocationMethodCodesTableAdapter : DRABELIORefTableAdapter<DRABELIORefDataset.REF_LocationMethodCodesDataTable>
    {
        public REF_LocationMethodCodesTableAdapter() : base("REF_LocationMethodCodes") { }

        /// <summary>
        /// The short is boxed into the parameter array and bound as the first ?; only rows of that
        /// template type come back, in rowid order.
        /// </summary>
        public DRABELIORefDataset.REF_LocationMethodCodesDataTable GetDataByTemplateTypeId(short TemplateTypeID)
        {
            return GetDataWhere("WHERE TemplateTypeID = ? ORDER BY rowid", TemplateTypeID);
        }
    }

    public class REF_AssayTypeCodesTableAdapter : DRABELIORefTableAdapter<DRABELIORefDataset.REF_AssayTypeCodesDataTable>
    {
        public REF_AssayTypeCodesTableAdapter() : base("REF_AssayTypeCodes") { }

        public DRABELIORefDataset.REF_AssayTypeCodesDataTable GetData()
        {
            return GetDataWhere("ORDER BY rowid");
        }
    }

    public class REF_SampleTypeCodesTableAdapter : DRABELIORefTableAdapter<DRABELIORefDataset.REF_SampleTypeCodesDataTable>
    {
        public REF_SampleTypeCodesTableAdapter() : base("REF_SampleTypeCodes") { }

        public DRABELIORefDataset.REF_SampleTypeCodesDataTable GetData()
        {
            return GetDataWhere("ORDER BY rowid");
        }
    }

    public class REF_GeollogicalEventsTableAdapter : DRABELIORefTableAdapter<DRABELIORefDataset.REF_GeollogicalEventsDataTable>
    {
        public REF_GeollogicalEventsTableAdapter() : base("REF_GeollogicalEvents") { }

        public DRABELIORefDataset.REF_GeollogicalEventsDataTable GetData()
        {
            return GetDataWhere("ORDER BY rowid");
        }
    }

    public class REF_GeochemistryEventsTableAdapter : DRABELIORefTableAdapter<DRABELIORefDataset.REF_GeochemistryEventsDataTable>
    {
        public REF_GeochemistryEventsTableAdapter() : base("REF_GeochemistryEvents") { }

        public DRABELIORefDataset.REF_GeochemistryEventsDataTable GetData()
        {
            return GetDataWhere("ORDER BY rowid");
        }
    }

    public class REF_VerifListItemsTableAdapter : DRABELIORefTableAdapter<DRABELIORefDataset.REF_VerifListItemsDataTable>
    {
        public REF_VerifListItemsTableAdapter() : base("REF_VerifListItems") { }

        public DRABELIORefDataset.REF_VerifListItemsDataTable GetData()
        {
            // Ordered by ItemID, the key this table uses.
            return GetDataWhere("ORDER BY ItemID");
        }
    }

    /// <summary>
    /// The units and the data column codes are asked for by template type (the methods keep their designer names).
    /// </summary>
    public class REF_UnitCodesTableAdapter : DRABELIORefTableAdapter<DRABELIORefDataset.REF_UnitCodesDataTable>
    {
        public REF_UnitCodesTableAdapter() : base("REF_UnitCodes") { }

        /// <summary>
        /// The parameter is named TemplateTypeID, and the query filters on that column.
        /// </summary>
        public DRABELIORefDataset.REF_UnitCodesDataTable GetDataByTemplateId(short TemplateTypeID)
        {
            return GetDataWhere("WHERE TemplateTypeID = ? ORDER BY rowid", TemplateTypeID);
        }
    }

    public class REF_DataColumnCodesTableAdapter : DRABELIORefTableAdapter<DRABELIORefDataset.REF_DataColumnCodesDataTable>
    {
        public REF_DataColumnCodesTableAdapter() : base("REF_DataColumnCodes") { }

        public DRABELIORefDataset.REF_DataColumnCodesDataTable GetDataByTemplateId(short TemplateTypeID)
        {
            // Same filter and order as REF_UnitCodes: one template type's rows, in insertion
            // order.
            return GetDataWhere("WHERE TemplateTypeID = ? ORDER BY rowid", TemplateTypeID);
        }
    }

    /// <summary>
    /// The reference database's single-value queries.
    /// </summary>
    public class QueriesTableAdapter : DRABELIORefTableAdapter<DRABELIORefDataset.REF_DrillingMethodCodesDataTable>
    {
        /// <summary>
        /// The table name given here is used only by the inherited Update; the query below names
        /// its table in its own SQL.
        /// </summary>
        public QueriesTableAdapter() : base("REF_DrillingMethodCodes") { }

        public string GetDrillingCodeDescription(string DrillingMethodCode)
        {
            // Scalar returns the first column of the first row; no matching code, or a NULL
            // description, both come back as null.
            return (string)Scalar("SELECT DrillingMethodDesc FROM REF_DrillingMethodCodes WHERE DrillingMethodCode = ?", DrillingMethodCode);
        }
    }
}
