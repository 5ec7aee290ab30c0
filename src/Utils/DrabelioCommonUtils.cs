using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using Microsoft.Win32;
using DRABELIO.Commons;
using DRABELIO.Composite;
using DRABELIO.database;
using DRABELIO.database.DRABELIODataSetTableAdapters;
using DRABELIO.enums;

namespace DRABELIO.Utils
{
    /// <summary>
    /// Helpers shared across the program: new ids, the state and its file types, unique names for
    /// new reports and files, paths, and the message boxes. The members that show nothing use no
    /// WPF type, so the entities and adapters that call them stay loadable on their own.
    /// </summary>
    public static class DrabelioCommonUtils
    {
        private static readonly object IdLock = new object();
        private static int _lastId;

        #region Ids

        /// <summary>
        /// The ids of the rows the program numbers itself (projects, templates, template files and
        /// the rows under them) are drawn from one sequence. A new id is above every id stored in
        /// those tables and above every id given out before, so ids taken one after the other
        /// before their rows are inserted still differ: n, n + 1, n + 2.
        /// </summary>
        public static int GetNewId()
        {
            using (var idsTableAdapter = new IdsTableAdapter())
            {
                int maxStored = idsTableAdapter.GetMaxId();
                lock (IdLock)
                {
                    _lastId = Math.Max(maxStored, _lastId) + 1;
                    return _lastId;
                }
            }
        }

        /// <summary>
        /// Reads the highest id stored across the tables whose ids GetNewId gives.
        /// </summary>
        private class IdsTableAdapter : DrabelioMainTableAdapter<DataTable>
        {
            protected override string TableName
            {
                get { return "Projects"; }
            }

            public int GetMaxId()
            {
                return Convert.ToInt32(Scalar("SELECT MAX(Id) FROM (" +
                    "SELECT MAX(ProjectID) AS Id FROM [Projects] " +
                    "UNION ALL SELECT MAX(TemplateID) FROM [Templates] " +
                    "UNION ALL SELECT MAX(ID) FROM [TemplateFiles] " +
                    "UNION ALL SELECT MAX(TemplateId) FROM [ReportSurfaceAnalysis] " +
                    "UNION ALL SELECT MAX(ID) FROM [DrillholeLocationDownholSurvey] " +
                    "UNION ALL SELECT MAX(ID) FROM [DrillHoleSurfaceAnalysis] " +
                    "UNION ALL SELECT MAX(ID) FROM [ReportGeologicalEvents] " +
                    "UNION ALL SELECT MAX(ID) FROM [DownholeSurverySurveyCompany] " +
                    "UNION ALL SELECT MAX(ID) FROM [DrillingMethods] " +
                    "UNION ALL SELECT MAX(AssayID) FROM [Assays] " +
                    "UNION ALL SELECT MAX(SampleID) FROM [Samples] " +
                    "UNION ALL SELECT MAX(SamplePrepID) FROM [SamplePreps])") ?? 0);
            }
        }

        #endregion

        #region State and file types

        /// <summary>
        /// The state code of the project, read from its row; empty when there is none.
        /// </summary>
        public static string GetState(int projectId)
        {
            using (var projectsTableAdapter = new ProjectsTableAdapter())
            {
                DRABELIODataSet.ProjectsRow projectsRow = projectsTableAdapter.GetDataByProjectId(projectId).FirstOrDefault();
                return projectsRow == null || projectsRow.IsStateCodeNull() ? string.Empty : projectsRow.StateCode;
            }
        }

        /// <summary>
        /// The data-file format codes a verification list offers, with the "Please Select"
        /// placeholder first: the described members of DrabelioFileTypes, which every state shares.
        /// </summary>
        public static IEnumerable<string> GetFileTypes(string stateCode)
        {
            return typeof(DrabelioFileTypes).GetFields(BindingFlags.Public | BindingFlags.Static)
                .OrderBy(field => (int)field.GetValue(null))
                .Select(field => field.GetCustomAttributes(typeof(DescriptionAttribute), false).OfType<DescriptionAttribute>().FirstOrDefault())
                .Where(description => description != null)
                .Select(description => description.Description)
                .ToList();
        }

        #endregion

        #region Names

        /// <summary>
        /// "PREFIX_year" from the report's end year, made unique among the other reports of its
        /// project by "_1", "_2", ... The report must already be in its project's tree.
        /// </summary>
        public static string CreateNewReportName(DrabelioReport drabelioReport, string prefix)
        {
            string reportName = prefix + "_" + drabelioReport.ReportEntity.EndDate.Year;
            DrabelioProject drabelioProject = DrabelioEnvironment.Instance.GetProject(drabelioReport.ReportEntity.ProjectId);
            if (drabelioProject == null || drabelioProject.Children == null)
            {
                return reportName;
            }
            List<string> siblingNames = drabelioProject.Children.OfType<DrabelioReport>().Where(p => p != drabelioReport).Select(p => p.ReportEntity.ReportNameDesc).ToList();
            var counter = 0;
            string newName = reportName;
            while (siblingNames.Contains(newName))
            {
                newName = reportName + "_" + (++counter);
            }
            return newName;
        }

        /// <summary>
        /// The data file name of a new surface analysis, in the pattern of its QA/QC file:
        /// ProjectCode_StateSL4_KINDyearInitial.txt, made unique among the report's surface
        /// analyses by "_1", "_2", ...
        /// </summary>
        public static string CreateNewSurfaceAnalysisfileName(DrabelioReport drabelioReport, string projectCode, string reportTypeInitial, string kind)
        {
            string fileName = projectCode + "_" + GetState(drabelioReport.ReportEntity.ProjectId) + DrabelioConstants.TemplateCodes[(int)DrabelioTemplateTypes.SurfaceAnalysis] + 4 +
                              "_" + kind + drabelioReport.ReportEntity.EndDate.Year + reportTypeInitial;
            var counter = 0;
            string newName = fileName;
            while (drabelioReport.SurfaceAnalyses.FirstOrDefault(p => Path.GetFileNameWithoutExtension(p.SurfaceAnalysisEntity.FileName) == newName) != null)
            {
                newName = fileName + "_" + (++counter);
            }
            return newName + ".txt";
        }

        #endregion

        #region Objects and paths

        /// <summary>
        /// Copies the public read/write property values of source onto target through their setters,
        /// so bindings see the change; a null value is not copied, since the setters take no null.
        /// </summary>
        public static void CopyObject<T>(T source, ref T target)
        {
            if (target == null)
            {
                target = Activator.CreateInstance<T>();
            }
            foreach (PropertyInfo property in typeof(T).GetProperties(BindingFlags.Public | BindingFlags.Instance).Where(p => p.CanRead && p.CanWrite && p.GetIndexParameters().Length == 0))
            {
                object value = property.GetValue(source, null);
                if (value != null)
                {
                    property.SetValue(target, value, null);
                }
            }
        }

        /// <summary>
        /// The extra folders offered by the program's file dialogs.
        /// </summary>
        public static IList<FileDialogCustomPlace> CustomPlaces
        {
            get { return new List<FileDialogCustomPlace> { FileDialogCustomPlaces.Desktop, FileDialogCustomPlaces.Documents }; }
        }

        /// <summary>
        /// The folder of the program.
        /// </summary>
        public static string ApplicationPath
        {
            get { return AppDomain.CurrentDomain.BaseDirectory; }
        }

        /// <summary>
        /// The path resolved against basePath (a rooted path stays as it is); null when there is no
        /// path, for example a missing setting.
        /// </summary>
        public static string GetFullPath(string basePath, string path)
        {
            return string.IsNullOrEmpty(path) ? null : Path.GetFullPath(Path.Combine(basePath, path));
        }

        #endregion

        #region Message boxes

        public static void MessageBoxErrorOk(string message)
        {
            MessageBox.Show(message, ApplicationAttributes.ProductName, MessageBoxButton.OK, MessageBoxImage.Error);
        }

        public static void MessageBoxWarningOk(string message)
        {
            MessageBox.Show(message, ApplicationAttributes.ProductName, MessageBoxButton.OK, MessageBoxImage.Warning);
        }

        public static MessageBoxResult MessageBoxQuestionYesNo(string message)
        {
            return MessageBox.Show(message, ApplicationAttributes.ProductName, MessageBoxButton.YesNo, MessageBoxImage.Question);
        }

        public static MessageBoxResult MessageBoxWarningOkCancel(string message)
        {
            return MessageBox.Show(message, ApplicationAttributes.ProductName, MessageBoxButton.OKCancel, MessageBoxImage.Warning);
        }

        /// <summary>
        /// Yes saves, No discards and Cancel stays with the item.
        /// </summary>
        public static MessageBoxResult SavePendingChanges(string displayName)
        {
            return MessageBox.Show("Save pending changes to " + displayName + "?", ApplicationAttributes.ProductName, MessageBoxButton.YesNoCancel, MessageBoxImage.Question);
        }

        #endregion
    }
}
