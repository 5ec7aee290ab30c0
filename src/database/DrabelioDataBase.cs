using System;
using System.ComponentModel;
using System.Data;
using System.Data.SQLite;

namespace DRABELIO.database
{
    /// <summary>
    /// What the designer's typed tables share: typed rows, a typed indexer and the columns they declare.
    /// </summary>
    [Serializable]
    public abstract class DrabelioDataTable<TRow> : TypedTableBase<TRow> where TRow : DataRow
    {
        private readonly Func<DataRowBuilder, TRow> _newRow;

        protected DrabelioDataTable(string tableName, Func<DataRowBuilder, TRow> newRow)
        {
            TableName = tableName;
            _newRow = newRow;
        }

        public int Count
        {
            get { return Rows.Count; }
        }

        public TRow this[int index]
        {
            get { return (TRow)Rows[index]; }
        }

        /// <summary>
        /// Declares a column; a column that allows no null gets the default a new row starts with.
        /// </summary>
        protected DataColumn AddColumn(string name, Type type, bool allowNull = true, object defaultValue = null)
        {
            var column = new DataColumn(name, type) { AllowDBNull = allowNull };
            if (defaultValue != null) column.DefaultValue = defaultValue;
            Columns.Add(column);
            return column;
        }

        /// <summary>
        /// Declares a column whose value the database gives (an AutoNumber).
        /// </summary>
        protected DataColumn AddAutoColumn(string name)
        {
            var column = AddColumn(name, typeof(int), false);
            column.AutoIncrement = true;
            column.AutoIncrementSeed = -1;
            column.AutoIncrementStep = -1;
            return column;
        }

        protected TRow AddRowWith(params object[] values)
        {
            return (TRow)Rows.Add(values);
        }

        protected override Type GetRowType()
        {
            return typeof(TRow);
        }

        protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
        {
            return _newRow(builder);
        }
    }

    /// <summary>
    /// What the designer's typed rows share: a typed read that refuses DBNull, as the generated properties do.
    /// </summary>
    public abstract class DrabelioDataRow : DataRow
    {
        protected DrabelioDataRow(DataRowBuilder rb) : base(rb)
        {
        }

        protected T Get<T>(string column)
        {
            var value = this[column];
            if (value is DBNull)
                throw new StrongTypingException(string.Format("The value for column '{0}' in table '{1}' is DBNull.", column, Table.TableName), null);
            return (T)value;
        }

        /// <summary>
        /// A text column read with no null check: a null reads as empty (the designer's NullValue "(Empty)").
        /// </summary>
        protected string GetString(string column)
        {
            var value = this[column];
            return value is DBNull ? string.Empty : (string)value;
        }
    }

    /// <summary>
    /// What the designer's TableAdapters share. The connection strings name the Access engine, which can't be had;
    /// System.Data.SQLite reads the same strings (it passes over Provider and Persist Security Info), the same
    /// positional ? parameters and [bracketed] names, so the adapters hand on to SQLite.
    /// </summary>
    [DesignerCategory("code")]
    public abstract class DrabelioTableAdapter<TTable> : Component where TTable : DataTable, new()
    {
        protected abstract string ConnectionString { get; }

        protected abstract string TableName { get; }

        protected SQLiteConnection OpenConnection()
        {
            var connection = new SQLiteConnection(ConnectionString);
            connection.Open();
            return connection;
        }

        private static SQLiteCommand CreateCommand(SQLiteConnection connection, string sql, object[] values)
        {
            var command = new SQLiteCommand(sql, connection);
            foreach (var value in values)
                command.Parameters.Add(new SQLiteParameter { Value = value ?? DBNull.Value });
            return command;
        }

        /// <summary>
        /// Fills the table with the rows of this adapter's table that the clause (WHERE/ORDER BY, with ? parameters) picks.
        /// </summary>
        protected int FillWhere(TTable dataTable, string clause, params object[] values)
        {
            using (var connection = OpenConnection())
            using (var command = CreateCommand(connection, "SELECT * FROM [" + TableName + "] " + clause, values))
            using (var adapter = new SQLiteDataAdapter(command))
            {
                return adapter.Fill(dataTable);
            }
        }

        protected TTable GetDataWhere(string clause, params object[] values)
        {
            var dataTable = new TTable();
            FillWhere(dataTable, clause, values);
            return dataTable;
        }

        protected int Execute(string sql, params object[] values)
        {
            using (var connection = OpenConnection())
            using (var command = CreateCommand(connection, sql, values))
            {
                return command.ExecuteNonQuery();
            }
        }

        protected object Scalar(string sql, params object[] values)
        {
            using (var connection = OpenConnection())
            using (var command = CreateCommand(connection, sql, values))
            {
                var value = command.ExecuteScalar();
                return value is DBNull ? null : value;
            }
        }

        public int Update(TTable dataTable)
        {
            return Update(adapter => adapter.Update(dataTable));
        }

        public int Update(DataRow dataRow)
        {
            return Update(new[] { dataRow });
        }

        public int Update(DataRow[] dataRows)
        {
            return Update(adapter => adapter.Update(dataRows));
        }

        /// <summary>
        /// The standard batch update: inserts, updates and deletes by the table's primary key.
        /// </summary>
        private int Update(Func<SQLiteDataAdapter, int> update)
        {
            using (var connection = OpenConnection())
            using (var adapter = new SQLiteDataAdapter("SELECT * FROM [" + TableName + "]", connection))
            using (var builder = new SQLiteCommandBuilder(adapter))
            {
                builder.ConflictOption = ConflictOption.OverwriteChanges;
                // A row inserted into a table whose key the database gives takes that key, so it can be updated or deleted later.
                adapter.RowUpdated += (sender, e) =>
                {
                    var key = e.Row.Table.PrimaryKey;
                    if (e.StatementType == StatementType.Insert && e.Status == UpdateStatus.Continue && key.Length == 1 && key[0].AutoIncrement)
                        e.Row[key[0]] = connection.LastInsertRowId;
                };
                return update(adapter);
            }
        }
    }
}
