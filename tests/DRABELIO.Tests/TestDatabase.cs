using System;
using System.IO;

namespace DRABELIO.Tests
{
    /// <summary>
    /// Points both connection settings at fresh copies of the shipped databases (database\ beside the test
    /// assembly), for one test; Mono ignores the connectionStrings override of settings, so they are set directly.
    /// </summary>
    public sealed class TestDatabase : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "drabelio-" + Guid.NewGuid().ToString("N"));

        public TestDatabase()
        {
            Directory.CreateDirectory(_folder);
            Point("DRABELIOConnectionString", "DRABELIO.mdb");
            Point("DRABELIORefConnectionString", "DRABELIORef.mdb");
        }

        public string Folder
        {
            get { return _folder; }
        }

        private void Point(string setting, string fileName)
        {
            var shipped = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "database", fileName);
            var copy = Path.Combine(_folder, fileName);
            if (File.Exists(shipped)) File.Copy(shipped, copy);
            Properties.Settings.Default[setting] = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + copy + ";Persist Security Info=True";
        }

        public void Dispose()
        {
            try
            {
                Directory.Delete(_folder, true);
            }
            catch (IOException)
            {
            }
        }
    }
}
