/*
 * Loads reference lists and the current state code from database table adapters on first read and
 * caches each in a static field, so later reads reuse it without another query. A failed load is
 * only logged and leaves its cache unset. A list property then returns null, or the state code
 * returns an empty string, and the next read runs the query again. The state code is the only
 * writable value, and its setter writes to the database before the cache changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using log4net;
using DRABELIO.database;

namespace DRABELIO.Commons
{
    public static class DrabelioComboboxArrays
    {
        /// <summary>
        /// Each entry pairs a state code with that state's UseMapCode flag, in the order the states
        /// query returns its rows.
        /// </summary>
        private static List<Tuple<string, bool>> _stats = null;
        private static string _stateCode = string.Empty;
        private static List<DRABELIORefDataset.REF_StateTenCodeRow> _stateTenementTable = null;
        private static List<DRABELIORefDataset.REF_DatumsRow> _datumsTable = null;
        private static readonly ILog log = LogManager.GetLogger(typeof(DrabelioComboboxArrays));

        public static List<DRABELIORefDataset.REF_DatumsRow> Datums
        {
            get
            {
                // Null means either not yet loaded or the last load failed, and in both cases this
                // read queries the database.
                if (_datumsTable == null)
                {
                    try
                    {
                        using (database.DRABELIORefDatasetTableAdapters.REF_DatumsTableAdapter datumsAdapter = new database.DRABELIORefDatasetTableAdapters.REF_DatumsTableAdapter())
                        {
                            _datumsTable = datumsAdapter.GetData().ToList();
                        }
                    }
                    catch (Exception ex)
                    {
                        log.Error(ex.Message, ex);
                    }
                }
                // Callers receive the cached list itself, so any change one caller makes to it is
                // seen by every later reader.
                return _datumsTable;
            }
        }

        public static List<DRABELIORefDataset.REF_StateTenCodeRow> StateTenementTable
        {
            get
            {
                if (_stateTenementTable == null)
                {
                    try
                    {
                        using (database.DRABELIORefDatasetTableAdapters.REF_StateTenCodeTableAdapter stateTenementCodeAdapter = new database.DRABELIORefDatasetTableAdapters.REF_StateTenCodeTableAdapter())
                        {
                            _stateTenementTable = stateTenementCodeAdapter.GetData().ToList();
                        }
                    }
                    catch (Exception ex)
                    {
                        log.Error(ex.Message, ex);
                    }
                }
                return _stateTenementTable;
            }
        }

        public static List<Tuple<string, bool>> Stats
        {
            get
            {
                if (_stats == null)
                {
                    try
                    {
                        using (database.DRABELIORefDatasetTableAdapters.REF_StatesTableAdapter statesAdapter = new database.DRABELIORefDatasetTableAdapters.REF_StatesTableAdapter())
                        {
                            DRABELIORefDataset.REF_StatesDataTable statesDataTable = statesAdapter.GetData();
                            // The list is filled locally and stored only after every row has been
                            // read, so an exception partway through leaves _stats null rather than
                            // half filled.
                            var stats = new List<Tuple<string, bool>>();

                            foreach (DRABELIORefDataset.REF_StatesRow dr in statesDataTable)
                            {
                                stats.Add(new Tuple<string, bool>(dr.StateCode, dr.UseMapCode));
                            }
                            _stats = stats;
                        }
                    }
                    catch (Exception ex)
                    {
                        log.Error(ex.Message, ex);
                    }
                }
                return _stats;
            }
        }

        public static string StateCode
        {
            get
            {
                // An empty cached code is treated as not loaded, so while the table has no rows
                // every read repeats the query.
                if (string.IsNullOrEmpty(_stateCode))
                {
                    try
                    {
                        using (database.DRABELIODataSetTableAdapters.StateCodeTableAdapter stateCodeAdapter = new database.DRABELIODataSetTableAdapters.StateCodeTableAdapter())
                        {
                            DRABELIODataSet.StateCodeDataTable stateCodeTable = stateCodeAdapter.GetData();

                            if (stateCodeTable.Count > 0)
                            {
                                // Only the first row is used, and any further rows are ignored.
                                _stateCode = stateCodeTable[0].StateCode;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        log.Error(ex.Message, ex);
                    }
                }
                return _stateCode;
            }
            set
            {
                // The comparison uses the field rather than the getter. If the code has never been
                // read, the field is still empty, and that empty string is what the adapter
                // receives as the old code.
                if (value != _stateCode)
                {
                    try
                    {
                        using (database.DRABELIODataSetTableAdapters.StateCodeTableAdapter stateCodeAdapter = new database.DRABELIODataSetTableAdapters.StateCodeTableAdapter())
                        {
                            // The update runs before the cache changes, so the old code is still
                            // available to be passed to the adapter. The cache takes the new code
                            // only once the update has succeeded.
                            stateCodeAdapter.Update(value, 1, _stateCode);
                            _stateCode = value;
                        }
                    }
                    catch (Exception ex)
                    {
                        // If the update throws, the cache keeps its previous code and the error is
                        // only logged, so the caller sees no exception.
                        log.Error(ex.Message, ex);
                    }
                }
            }
        }
    }
}
