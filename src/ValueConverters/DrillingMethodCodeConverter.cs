/*
 * A WPF value converter that turns a drilling method code into its description and a description
 * back into its code. Each call creates its own table adapter and disposes of it in a finally
 * block. Errors are logged and swallowed, so the binding gets an empty string instead of an
 * exception.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using DRABELIO.database.DRABELIODataSetTableAdapters;
using DRABELIO.database.DRABELIORefDatasetTableAdapters;


namespace DRABELIO.ValueConverters
{
    class DrillingMethodCodeConverter : IValueConverter
    {
        private static readonly log4net.ILog Log = log4net.LogManager.GetLogger(typeof(DrillingMethodCodeConverter));

        /// <summary>
        /// Null or non-string values skip the query and yield an empty string; otherwise the
        /// adapter's result is returned unchanged.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value != null && value is string)
            {

                string code = value as string;
                QueriesTableAdapter adapter = null;
                try
                {
                    adapter = new QueriesTableAdapter();
                    return adapter.GetDrillingCodeDescription(code);
                }
                catch (Exception ex)
                {
                    // The exception is swallowed here, and control falls through to the
                    // empty-string return.
                    Log.Error(ex.Message,ex);
                }
                finally
                {
                    // Runs on both the return path and the exception path, so the adapter is
                    // disposed either way.
                    if (adapter != null)
                        adapter.Dispose();
                }
            }
            return string.Empty;
        }


        /// <summary>
        /// Searches the whole reference table and returns the code of the first row whose
        /// description matches exactly, or null if none does. Null input or errors give an empty
        /// string.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value != null)
            {
                REF_DrillingMethodCodesTableAdapter adapter = null;
                try
                {
                    adapter = new REF_DrillingMethodCodesTableAdapter();

                    // Loads the whole reference table on every call and matches the row in memory,
                    // not in the query.
                    DRABELIO.database.DRABELIORefDataset.REF_DrillingMethodCodesDataTable drillingMethodCodes = adapter.GetData();
                    string strDesc = value as string;
                    var row = drillingMethodCodes.FirstOrDefault(v => v.DrillingMethodDesc == strDesc);
                    return row != null ? row.DrillingMethodCode : null;
                }
                catch (Exception ex)
                {
                    Log.Error(ex.Message, ex);
                }
                finally
                {
                    if (adapter != null)
                        adapter.Dispose();
                }
            }
            // Reached only for null input or after a logged exception, which differs from the null
            // returned when nothing matches.
            return string.Empty;
        }

    }

}
