using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.Configuration.Install;
using System.IO;
using System.Windows.Forms;

namespace DRABELIO
{
    [RunInstaller(true)]
    public class DrabelioInstaller : Installer
    {
        private readonly StreamWriter _instalStreamWriter;
        private IContainer components;

        public DrabelioInstaller()
        {
            try
            {
                // Appends to DrabelioInstall.txt in the TEMP folder, so the log of every run is kept.
                // If the file cannot be opened, the writer stays null and setup goes on without
                // logging.
                _instalStreamWriter = new StreamWriter(Environment.GetEnvironmentVariable("TEMP") + "\\DrabelioInstall.txt", true);
                WriteLog("Started ...");
            }
            catch (Exception)
            {
                _instalStreamWriter = null;
            }
            InitializeComponent();
        }

        /// <summary>
        /// Logging must never stop the install, so write errors are swallowed.
        /// </summary>
        private void WriteLog(string message)
        {
            try
            {
                if (_instalStreamWriter != null) _instalStreamWriter.WriteLine(message);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// The finalizer closes the writer if Install or Uninstall did not. Its file stream may
        /// already be finalized, so a failure here is swallowed, as in WriteLog.
        /// </summary>
        ~DrabelioInstaller()
        {
            try
            {
                if (_instalStreamWriter != null)
                {
                    _instalStreamWriter.Close();
                    _instalStreamWriter.Dispose();
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Rewrites both connection strings in the installed Drabelio.exe config so they point at the
        /// chosen data folder. Any failure is logged and shown, and the install still completes.
        /// </summary>
        public override void Install(IDictionary stateSaver)
        {
            base.Install(stateSaver);
            try
            {
                var targetDir = Context.Parameters["TargetDir"];
                WriteLog(string.Format("Target directory: {0}", targetDir));

                // Plain concatenation, so TargetDir must already end in a backslash. "C:\App\"
                // gives "C:\App\Drabelio.exe".
                var exeFile = String.Format("{0}Drabelio.exe", targetDir);
                WriteLog(string.Format("Executable directory: {0}", exeFile));

                var dataDir = Context.Parameters["DataDir"];
                WriteLog(string.Format("Data directory: {0}", dataDir));

                Configuration config = ConfigurationManager.OpenExeConfiguration(exeFile);
                // Doubled backslashes in DataDir are collapsed before the file name is appended.
                // "D:\\Data" becomes "D:\Data\database\DRABELIO_1_4_0.mdb".
                config.ConnectionStrings.ConnectionStrings["DRABELIO.Properties.Settings.DRABELIOConnectionString"].ConnectionString =
                    String.Format("Provider=Microsoft.Jet.OLEDB.4.0;Data Source={0};Persist Security Info=True", Path.Combine(dataDir.Replace(@"\\", @"\"), @"database\DRABELIO_1_4_0.mdb"));
                config.ConnectionStrings.ConnectionStrings["DRABELIO.Properties.Settings.DRABELIORefConnectionString"].ConnectionString =
                    string.Format("Provider=Microsoft.Jet.OLEDB.4.0;Data Source={0};Persist Security Info=True", Path.Combine(dataDir.Replace(@"\\", @"\"), @"database\DRABELIORef_1_4_0.mdb"));
                config.Save();
            }
            catch (Exception ex)
            {
                WriteLog(ex.Message);
                WriteLog(ex.StackTrace);
                MessageBox.Show(ex.Message, "Drabelio Setup", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            // The writer is closed here because the run is over. Later WriteLog calls still pass
            // the null check but write to a closed stream, and the catch hides that.
            if (_instalStreamWriter != null)
            {
                _instalStreamWriter.Close();
                _instalStreamWriter.Dispose();
            }
        }

        public override void Uninstall(IDictionary savedState)
        {
            base.Uninstall(savedState);

            if (_instalStreamWriter != null)
            {
                _instalStreamWriter.Close();
                _instalStreamWriter.Dispose();
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
        }
        #endregion
    }
}
