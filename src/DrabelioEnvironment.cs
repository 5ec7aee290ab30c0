/*
 * Holds application-wide state behind a lazily created single instance: the main window, a
 * cancellable background worker, and a per-user registry key under the company and product names
 * where a few integers are persisted. The integer properties read and write that key through
 * GetRegIntValue and SetRegIntValue or directly, falling back to defaults and logging on errors.
 * GetProject and GetReport look up loaded projects and their reports through MainWindow, which
 * must be assigned before they are called.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using log4net;
using Microsoft.Win32;
using DRABELIO.Composite;
using DRABELIO.database;
using DRABELIO.enums;
using DRABELIO.Projects.Entities;
using System.Windows;
using System.Data;
using System.Windows.Threading;
using DRABELIO.Properties;

using Directory = System.IO.Directory;

namespace DRABELIO
{
    internal class DrabelioEnvironment
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(DrabelioEnvironment));
        private static DrabelioEnvironment _instance;
        public BackgroundWorker BackgroundWorker { get; set; }


        #region constructors

        protected DrabelioEnvironment()
        {
            // If anything here throws, the error is only logged; RegistryKey then stays null,
            // which the registry accessors treat as "use the default", and the worker is not
            // created.
            try
            {
                string subKeyStr = "Software\\" + ApplicationAttributes.CompanyName + "\\" + ApplicationAttributes.ProductName + "\\Projects";
                // The key is opened writable, and created if it is missing.
                RegistryKey = Registry.CurrentUser.CreateSubKey(subKeyStr);

                BackgroundWorker = new BackgroundWorker();
                BackgroundWorker.WorkerSupportsCancellation = true;
            }
            catch (Exception ex)
            {
                Log.Error(ex.Message, ex);
            }
        }

		/// <summary>
		/// Restarts the background worker, passing the singleton as its argument. While a previous
		/// run is still busy it requests cancellation, waits 200 ms and pumps the current
		/// dispatcher with an empty Background-priority call, so that higher-priority queued work,
		/// such as the worker's completion callback that clears IsBusy, can run on this thread;
		/// without the pump the loop could keep waiting when called from the UI thread.
		/// </summary>
		public void DelayedRefreshMap()
		{
            while (BackgroundWorker.IsBusy)
            {
                BackgroundWorker.CancelAsync();
                Thread.Sleep(200);
                Dispatcher.CurrentDispatcher.Invoke(DispatcherPriority.Background, new ThreadStart(() => { }));
            }
            BackgroundWorker.RunWorkerAsync(_instance);
		}


        #endregion constructors

        #region methods
        /// <summary>
        /// Returns defaultValue when the key is unavailable, the value is absent, or the conversion fails.
        /// Conversion failures are logged.
        /// </summary>
        private int GetRegIntValue(String valueName, int defaultValue)
        {
            int result = defaultValue;
            try
            {
                if (RegistryKey != null)
                {
                    // GetValue returns defaultValue itself when the value name is absent;
                    // Convert.ToInt32 accepts a stored DWORD or a numeric string.
                    object value = RegistryKey.GetValue(valueName, defaultValue);
                    if(value != null)
                        result = Convert.ToInt32(value);
                }
            }
            catch (Exception e)
            {
                Log.Error(e.Message, e);
            }
            return result;
        }
        private void SetRegIntValue(String valueName, int value)
        {
            try
            {
                if (RegistryKey != null)
                    RegistryKey.SetValue(valueName, value);
            }
            catch (Exception e)
            {
                Log.Error(e.Message, e);
            }
        }        

		#endregion methods

		#region properties

        public static DrabelioEnvironment Instance {
            get
            {
                // Created on first access; the protected constructor keeps code outside this class
                // and its subclasses from creating more instances.
                return _instance ?? (_instance = new DrabelioEnvironment());
            }
        }

        public bool HelpForEditMapsExpanded
        {
            // Defaults to 1, so the help starts expanded until the user collapses it; stored as 1
            // or 0.
            get { return GetRegIntValue("Edit Map Help Expanded", 1) == 1; }
			set { SetRegIntValue("Edit Map Help Expanded", value ? 1 : 0); }
        }                

        public int ProjectsProjectId
        {
            get
            {
                // 0 when the key is unavailable or no ProjectId has been stored yet.
                return (RegistryKey != null) ? GetRegIntValue("ProjectId", 0) : 0;
            }
            set
            {
                try
                {
                    if (RegistryKey != null)
                        RegistryKey.SetValue("ProjectId", value);
                }
                catch (Exception e)
                {
                    Log.Error(e.Message, e);
                }
            }
		}        

        public int ProjectsReportId
        {
            get
            {
                return (RegistryKey != null) ? GetRegIntValue("ReportId", 0) : 0;
            }
            set
            {
                try
                {
                    if (RegistryKey != null)
                        RegistryKey.SetValue("ReportId", value);
                }
                catch (Exception e)
                {
                    Log.Error(e.Message, e);
                }
            }
        }

        public MainWindow MainWindow { get; set; }

        private RegistryKey RegistryKey { get; set; }

		#endregion properties
        public DrabelioProject GetProject(int projectId)
        {
            // Returns null when no loaded project has the id.
            return DrabelioEnvironment.Instance.MainWindow.ProjectItems.FirstOrDefault(p => p.ProjectEntity.ProjectId == projectId);
        }
        public DrabelioReport GetReport(DrabelioProject drabelioProject, int reportId)
        {
            // Every child is cast to DrabelioReport. Returns null when no report has the id.
            return drabelioProject.Children.FirstOrDefault(p => ((DrabelioReport)p).ReportEntity.ReportId == reportId) as DrabelioReport;
        }

    }
}
