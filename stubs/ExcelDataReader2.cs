// Stand-in for the Excel workbook reader API of the ExcelDataReader package's 2.x versions (namespace Excel:
// ExcelReaderFactory.CreateBinaryReader/CreateOpenXmlReader, IExcelDataReader.IsFirstRowAsColumnNames and AsDataSet),
// which the package registry does not serve. Only the members WpfDrabelioColumnSelector calls; the reading is
// handed on to ExcelDataReader 3.6.0 and the DataSet is built here.
using System;
using System.Data;
using System.IO;

namespace Excel
{
    /// <summary>
    /// A workbook reader.
    /// </summary>
    public interface IExcelDataReader : IDisposable
    {
        /// <summary>
        /// The first row of each worksheet gives the column names.
        /// </summary>
        bool IsFirstRowAsColumnNames { get; set; }

        /// <summary>
        /// One DataTable per worksheet, named after it.
        /// </summary>
        DataSet AsDataSet();
    }

    /// <summary>
    /// Creates the reader for a workbook stream.
    /// </summary>
    public static class ExcelReaderFactory
    {
        /// <summary>
        /// Reader of a binary (.xls) workbook.
        /// </summary>
        public static IExcelDataReader CreateBinaryReader(Stream fileStream)
        {
            return new ExcelDataReader2(ExcelDataReader.ExcelReaderFactory.CreateBinaryReader(fileStream));
        }

        /// <summary>
        /// Reader of an Open XML (.xlsx) workbook.
        /// </summary>
        public static IExcelDataReader CreateOpenXmlReader(Stream fileStream)
        {
            return new ExcelDataReader2(ExcelDataReader.ExcelReaderFactory.CreateOpenXmlReader(fileStream));
        }
    }

    internal sealed class ExcelDataReader2 : IExcelDataReader
    {
        private readonly ExcelDataReader.IExcelDataReader _reader;

        public ExcelDataReader2(ExcelDataReader.IExcelDataReader reader)
        {
            _reader = reader;
        }

        public bool IsFirstRowAsColumnNames { get; set; }

        public DataSet AsDataSet()
        {
            var result = new DataSet();
            _reader.Reset();
            do
            {
                var table = new DataTable(_reader.Name);
                bool first = true;
                while (_reader.Read())
                {
                    if (first && IsFirstRowAsColumnNames)
                    {
                        for (int i = 0; i < _reader.FieldCount; i++)
                        {
                            var name = Convert.ToString(_reader.GetValue(i));
                            // An empty or repeated header gets the table's own name for the column (Column1, ...).
                            table.Columns.Add(string.IsNullOrEmpty(name) || table.Columns.Contains(name) ? null : name, typeof(object));
                        }
                    }
                    else
                    {
                        while (table.Columns.Count < _reader.FieldCount)
                        {
                            table.Columns.Add(null, typeof(object));
                        }
                        var values = new object[_reader.FieldCount];
                        for (int i = 0; i < values.Length; i++)
                        {
                            values[i] = _reader.GetValue(i) ?? DBNull.Value;
                        }
                        table.Rows.Add(values);
                    }
                    first = false;
                }
                result.Tables.Add(table);
            } while (_reader.NextResult());
            return result;
        }

        public void Dispose()
        {
            _reader.Dispose();
        }
    }
}
