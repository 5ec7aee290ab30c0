/*
 * Exports one report to a folder the user picks. Start asks for the folder. WriteFiles first
 * checks the report node and its verification list for unsaved changes. WriteDataFiles then walks
 * each hole location and surface analysis, checks that every node is saved and every data file has
 * something imported, and collects each template file once. Every check adds to one shared
 * problems list, and no file is written unless that list is still empty when writing would begin.
 * Each data file gets the same project and report header, then its own template records, its
 * record count and its decompressed body. The verification list is written last.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Windows;
using log4net;
using DRABELIO.Composite;
using DRABELIO.database;
using DRABELIO.database.DRABELIODataSetTableAdapters;
using DRABELIO.database.DRABELIORefDatasetTableAdapters;
using DRABELIO.enums;
using DRABELIO.Projects.Entities;
using DRABELIO.Utils;

namespace DRABELIO.Projects
{
    /// <summary>
    /// Writes the files of a report (File > Export Files): one tab-separated text file per data file, under the
    /// name the program gave it, with a header block of the metadata the entities hold, then the body the column
    /// selector stored; and the report's verification list. The header records are numbered in the program's own
    /// H0100 (project), H0200 (report), H0300 (template) and H0400 (records) series, each record a line: code,
    /// name, values.
    /// </summary>
    public class GenerateFiles
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(GenerateFiles));

        /// <summary>
        /// The report whose nodes, entity and verification list are exported; set once by the
        /// constructor.
        /// </summary>
        private readonly DrabelioReport _drabelioReport;

        public GenerateFiles(DrabelioReport drabelioReport)
        {
            _drabelioReport = drabelioReport;
        }

        /// <summary>
        /// Asks for the folder, writes the files there and tells the user what came of it.
        /// </summary>
        public void Start()
        {
            // Any exception from WriteFiles, including I/O errors part way through, is logged and
            // shown here. Files already written and closed before the failure remain in the
            // folder.
            try
            {
                using (var dialog = new System.Windows.Forms.FolderBrowserDialog { Description = "Select the folder the files of " + _drabelioReport.DisplayName + " are written to" })
                {
                    // Cancelling the dialog returns without writing anything or showing any
                    // message.
                    if (dialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                        return;
                    // A non-empty list means the checks stopped every write, so the warning can
                    // say that no file was written.
                    List<string> problems = WriteFiles(dialog.SelectedPath);
                    if (problems.Count != 0)
                    {
                        // Each problem goes on its own line under the heading.
                        DrabelioCommonUtils.MessageBoxWarningOk("No file was written:\n" + string.Join("\n", problems));
                    }
                    else
                    {
                        MessageBox.Show("The files of " + _drabelioReport.DisplayName + " were written to " + dialog.SelectedPath, "Export Files", MessageBoxButton.OK, MessageBoxImage.Information);
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex.Message, ex);
                DrabelioCommonUtils.MessageBoxErrorOk("Failed to export the files: " + ex.Message);
            }
        }

        /// <summary>
        /// Writes the report's files to the folder. Nothing is written while a node of the report has unsaved
        /// changes or a data file has nothing imported; those problems are returned instead.
        /// </summary>
        public List<string> WriteFiles(string folder)
        {
            // Problems from the checks here are passed on to WriteDataFiles. If the report is
            // dirty, for example, the list already holds one entry, and WriteDataFiles still adds
            // its own problems but returns before writing.
            var problems = new List<string>();
            // A report that has never been saved counts as unsaved in the same way as a dirty one.
            if (_drabelioReport.IsDirty || _drabelioReport.IsNew)
                problems.Add(_drabelioReport.DisplayName + ": has unsaved changes");
            // The verification list's IsDirty also covers each of its items, so an edited item
            // blocks the export too.
            if (_drabelioReport.ReportFileVerificationEntity.IsDirty)
                problems.Add(_drabelioReport.ReportFileVerificationEntity.FileName + ": has unsaved changes");
            WriteDataFiles(folder, _drabelioReport.ReportEntity, _drabelioReport.HoleLocations, _drabelioReport.SurfaceAnalyses, problems);
            // The verification list is written only when the data files were written as well, so
            // the two sets never come from different states.
            if (problems.Count == 0)
                WriteVerificationList(folder);
            return problems;
        }

        /// <summary>
        /// Writes the data files of the report's hole locations and surface analyses, unless one of their nodes
        /// has unsaved changes, a file has nothing imported, or a problem was found before; the problems are added.
        /// It takes the nodes rather than the report, whose verification-list node holds its view, so it runs where
        /// no view can load.
        /// </summary>
        internal static void WriteDataFiles(string folder, ReportEntity report, IEnumerable<DrabelioHoleLocation> holeLocations,
                                            IEnumerable<DrabelioSurfaceAnalysis> surfaceAnalyses, List<string> problems)
        {
            // Each data file with the template lines of its header; a geological log is listed under every hole
            // of the report, so it is taken once.
            var files = new List<Tuple<DRABELIODataSet.TemplateFilesRow, List<string>>>();
            // Holds the ID of each TemplateFilesRow already collected, so a file that several
            // nodes reach is written only once.
            var taken = new HashSet<int>();
            Action<DRABELIODataSet.TemplateFilesRow, List<string>> add = (row, lines) =>
            {
                // A null row is skipped, for example an analysis without a QA file. HashSet.Add
                // returns false for an ID already taken, so a repeat is dropped, and with it its
                // header lines; the first node to reach a file decides its template records.
                if (row == null || !taken.Add(row.ID)) return;
                // The row is still collected, but the problem it adds stops all writing below, so
                // row.File is never read while it is null.
                if (row.IsFileNull())
                    problems.Add(row.FileName + ": nothing imported");
                files.Add(Tuple.Create(row, lines));
            };
            foreach (var holeLocation in holeLocations)
            {
                // Runs before the node's files are collected, so any unsaved node anywhere under a
                // hole location is reported, not only the first one.
                CheckSaved(holeLocation, problems);
                add(holeLocation.TemplateEntity.TemplateFilesRow, HoleLocationLines(holeLocation.TemplateEntity));
                foreach (var survey in holeLocation.DownholeSurveys)
                    add(survey.DownholesurveyEntity.TemplateFilesRow, DownholeSurveyLines(survey.DownholesurveyEntity));
                foreach (var log in holeLocation.GeologicalLogs)
                    add(log.GeologicalLogEntity.TemplateFilesRow, GeologicalLogLines(log.GeologicalLogEntity));
                foreach (var analysis in holeLocation.DownholeSurfaceAnalysis)
                {
                    // The lines are built once and shared, so the main file and the QA file of an
                    // analysis get identical template records.
                    var lines = DownholeAnalysisLines(analysis.DownholeSurfaceEntity);
                    add(analysis.DownholeSurfaceEntity.TemplateFilesRow, lines);
                    add(analysis.DownholeSurfaceEntity.QaTemplateFilesRow, lines);
                }
            }
            foreach (var surfaceAnalysis in surfaceAnalyses)
            {
                CheckSaved(surfaceAnalysis, problems);
                var lines = SurfaceAnalysisLines(surfaceAnalysis.SurfaceAnalysisEntity);
                add(surfaceAnalysis.SurfaceAnalysisEntity.TemplateFilesRow, lines);
                add(surfaceAnalysis.SurfaceAnalysisEntity.QaTemplateFilesRow, lines);
            }
            // The list also holds the caller's problems, so a dirty report blocks every data file
            // even when all these nodes are clean.
            if (problems.Count != 0)
                return;

            // Built once for the whole export, since every file repeats the same H01xx and H02xx
            // records and building them queries the database.
            List<string> header = ProjectAndReportLines(report);
            foreach (var file in files)
            {
                DRABELIODataSet.TemplateFilesRow row = file.Item1;
                // The file name comes from the row, and StreamWriter overwrites any file of that
                // name already in the folder.
                using (var writer = new StreamWriter(Path.Combine(folder, row.FileName)))
                {
                    foreach (var line in header)
                        writer.WriteLine(line);
                    // The template type id is written as its enum name. An id that the enum does
                    // not define prints as its number instead.
                    writer.WriteLine(Line("H0300", "Data file", row.FileName, ((DrabelioTemplateTypes)row.TemplateTypeId).ToString()));
                    foreach (var line in file.Item2)
                        writer.WriteLine(line);
                    // Closes the header; the stored body follows right after it.
                    writer.WriteLine(Line("H0400", "Number of records", row.NumberOfRecords.ToString()));
                    // The body is stored gzip-compressed. It is decompressed in memory and copied
                    // verbatim, with no line added after it.
                    using (var body = new StreamReader(new GZipStream(new MemoryStream(row.File), CompressionMode.Decompress)))
                    {
                        writer.Write(body.ReadToEnd());
                    }
                }
            }
        }

        #region Private Methods

        /// <summary>
        /// The node and every node under it must be saved.
        /// </summary>
        private static void CheckSaved(ProjectItemsComposite node, List<string> problems)
        {
            // Each dirty or new node adds one problem, so a subtree with three unsaved nodes
            // yields three lines.
            if (node.IsDirty || node.IsNew)
                problems.Add(node.DisplayName + ": has unsaved changes");
            // A node with no children ends that branch of the recursion.
            if (node.Children == null) return;
            foreach (var child in node.Children)
                CheckSaved(child, problems);
        }

        /// <summary>
        /// One line per listed file: its name, format and activity (with the user's own activity text).
        /// </summary>
        private void WriteVerificationList(string folder)
        {
            ReportFileVerificationEntity verification = _drabelioReport.ReportFileVerificationEntity;
            // The file name is the one on the verification entity, which WriteFiles has already
            // checked is not dirty.
            using (var writer = new StreamWriter(Path.Combine(folder, verification.FileName)))
            {
                foreach (var item in verification.FileVerificationLists)
                    writer.WriteLine(string.Join("\t", item.FileName, item.DataFileTypeCode, item.Activity, item.OtherAcitivity));
            }
        }

        /// <summary>
        /// A header record: its code and name, then its values, tab-separated.
        /// </summary>
        private static string Line(string code, string name, params string[] values)
        {
            // Line("H0105", "State", "x") gives "H0105\tState\tx". With no values the line ends in
            // a tab, and string.Join writes a null value as an empty field, so the number of
            // columns stays the same.
            return code + "\t" + name + "\t" + string.Join("\t", values);
        }

        private static string YesNo(bool value)
        {
            // Flags go into the header as Y or N rather than True or False.
            return value ? "Y" : "N";
        }

        /// <summary>
        /// The project's and the report's records, as stored.
        /// </summary>
        private static List<string> ProjectAndReportLines(ReportEntity report)
        {
            ProjectEntity project;
            string[] holders;
            string reportType;
            using (var projectsTableAdapter = new ProjectsTableAdapter())
            {
                // The project row must exist. The [0] indexer throws when it does not, and Start's
                // catch reports it.
                project = new ProjectEntity(report.ProjectId, projectsTableAdapter.GetDataByProjectId(report.ProjectId)[0]);
            }
            using (var projectHoldersTableAdapter = new ProjectHoldersTableAdapter())
            {
                // One description per holder; passed as the params array, each holder becomes its
                // own tab-separated column in H0103.
                holders = projectHoldersTableAdapter.GetDataByProjectId(report.ProjectId).Select(p => p.HolderDesc).ToArray();
            }
            using (var reportTypesTableAdapter = new REF_ReportTypesTableAdapter())
            {
                // The whole reference table is loaded and searched in memory. An unknown report
                // type id writes an empty description but keeps the other-text column.
                var reportTypes = new DRABELIORefDataset.REF_ReportTypesDataTable();
                reportTypesTableAdapter.Fill(reportTypes);
                var reportTypeRow = reportTypes.FirstOrDefault(p => p.ReportTypeId == report.ReportTypeId);
                reportType = reportTypeRow == null ? string.Empty : reportTypeRow.ReportTypeDescription;
            }
            // H0104 holds the combined reporting number when one is set, and otherwise the
            // tenement. Both dates use the culture-neutral yyyy-MM-dd pattern.
            return new List<string>
                       {
                           Line("H0100", "Project name", project.ProjectNameDesc),
                           Line("H0101", "Project code", project.ProjectCode),
                           Line("H0102", "Operator", project.OperatorDesc),
                           Line("H0103", "Tenement holders", holders),
                           string.IsNullOrEmpty(project.CombindReportingNumber)
                               ? Line("H0104", "Tenement number", project.TenementDesc)
                               : Line("H0104", "Combined reporting number", project.CombindReportingNumber),
                           Line("H0105", "State", project.StateCode),
                           Line("H0106", "Datum", project.DatumCode),
                           Line("H0107", "Projection", project.ProjectionCode),
                           Line("H0108", "Coordinate system", project.CoordSysCode),
                           Line("H0109", "Zone", project.ZoneCode),
                           Line("H0110", "Vertical datum", project.VertDatum),
                           Line("H0111", "Local grid", project.LocalGridDesc),
                           Line("H0112", "Map sheets", project.ProjectMaps.Select(p => p.MapCode + " (" + p.MapScale + ")").ToArray()),
                           Line("H0200", "Report name", report.ReportNameDesc),
                           Line("H0201", "Start date", report.StartDate.ToString("yyyy-MM-dd")),
                           Line("H0202", "End date", report.EndDate.ToString("yyyy-MM-dd")),
                           Line("H0203", "Report type", reportType, report.ReportTypeOther)
                       };
        }

        /// <summary>
        /// Records for a hole collar template: the fixed H0310–H0315 fields, then one H0316 line
        /// per saved drilling method, then comments.
        /// </summary>
        private static List<string> HoleLocationLines(TemplateEntity template)
        {
            var lines = new List<string>
                            {
                                Line("H0310", "Survey instrument", template.HoleCollarSurveyInstrument, template.HoleCollarSurveyInstrumentOther),
                                Line("H0311", "Survey company", template.SurveyCompanyDesc),
                                Line("H0312", "Location method", template.LocationMethodCode, template.LocationMethodOther),
                                Line("H0313", "Vertical datum level", template.VertDatumLevel.ToString()),
                                Line("H0314", "Downhole survey", template.DownholeSurveyFlag),
                                Line("H0315", "Meta file", template.MetaFileName)
                            };
            using (var drillingMethodsTableAdapter = new DrillingMethodsTableAdapter())
            {
                // Drilling methods still flagged new are left out, so only committed rows reach
                // the file.
                lines.AddRange(drillingMethodsTableAdapter.GetDataByTemplateIdAndTemplateTypeId(template.TemplateId, (short)template.TemplateTypeId)
                                   .Where(p => p.IsNew == false)
                                   .Select(p => Line("H0316", "Drilling method", p.DrillingMethodCode, p.Description, p.DrillingCompany)));
            }
            // Comments close each template block as H0390, whichever template type it is.
            lines.Add(Line("H0390", "Comments", template.CommentDesc));
            return lines;
        }

        /// <summary>
        /// One H0320 line for each saved survey company of the downhole survey, then its comments.
        /// </summary>
        private static List<string> DownholeSurveyLines(DownholesurveyEntity survey)
        {
            var lines = new List<string>();
            using (var surveyCompanyTableAdapter = new DownholeSurverySurveyCompanyTableAdapter())
            {
                // The query is keyed by survey.TemplateId. A row whose IsNew is null counts as
                // saved here, and null company or instrument columns become empty fields.
                lines.AddRange(surveyCompanyTableAdapter.GetDataByDownholeSurveyId(survey.TemplateId)
                                   .Where(p => p.IsIsNewNull() || !p.IsNew)
                                   .Select(p => Line("H0320", "Survey company", p.IsDirectionalSurveyCompanyNull() ? string.Empty : p.DirectionalSurveyCompany,
                                                     p.IsDirectionalSurveyInstrumentNull() ? string.Empty : p.DirectionalSurveyInstrument)));
            }
            lines.Add(Line("H0390", "Comments", survey.Comments));
            return lines;
        }

        /// <summary>
        /// Built from the entity's fields alone, with no database query.
        /// </summary>
        private static List<string> GeologicalLogLines(GeologicalLogEntity log)
        {
            return new List<string>
                       {
                           Line("H0330", "Event type", log.EventType, log.EventTypeOther),
                           Line("H0331", "Survey company", log.GeoPhysicalSurveyCompany),
                           Line("H0332", "Instrument", log.DHGeologicalServeyInstrument),
                           Line("H0333", "Logging code file", log.LoggoingCodeFileName),
                           Line("H0334", "Water data included", YesNo(log.IsWaterDataIncluded)),
                           Line("H0390", "Comments", log.Comments)
                       };
        }

        /// <summary>
        /// Lab job records, then the analysis's sample, preparation and assay records, then
        /// comments.
        /// </summary>
        private static List<string> DownholeAnalysisLines(DownholeSurfaceEntity analysis)
        {
            var lines = new List<string>
                            {
                                Line("H0340", "Lab job number", analysis.JobNumber),
                                Line("H0341", "More than one job number", YesNo(analysis.MoreThanJobNumber))
                            };
            lines.AddRange(SampleLines(analysis.TemplateId, DrabelioTemplateTypes.DownholeAnalysis));
            lines.Add(Line("H0390", "Comments", analysis.Comments));
            return lines;
        }

        /// <summary>
        /// Reuses the codes H0311, H0312 and H0330–H0332 from the other template types, with names
        /// that fit surface analyses.
        /// </summary>
        private static List<string> SurfaceAnalysisLines(SurfaceAnalysisEntity analysis)
        {
            var lines = new List<string>
                            {
                                Line("H0311", "Survey company", analysis.SurveyCompany),
                                Line("H0312", "Location method", analysis.SampleLocationMethod, analysis.LocationMethodOther),
                                Line("H0330", "Event type", analysis.GeochemEventCode, analysis.GeochemEventCodeOther),
                                Line("H0331", "Geophysical survey company", analysis.SurfaceGeoPhysicalSurveyCompany),
                                Line("H0332", "Instrument", analysis.SurfaceGeoPhysicalSurveyInstrument),
                                Line("H0340", "Lab job number", analysis.LabJobNumber),
                                Line("H0341", "More than one job number", YesNo(analysis.MoreThanOneJobNumber)),
                                Line("H0342", "Only samples", YesNo(analysis.IsOnlySamples))
                            };
            lines.AddRange(SampleLines(analysis.TemplateId, DrabelioTemplateTypes.SurfaceAnalysis));
            lines.Add(Line("H0390", "Comments", analysis.Comments));
            return lines;
        }

        /// <summary>
        /// The saved samples, sample preparations and assays of an analysis, one record a line.
        /// </summary>
        private static IEnumerable<string> SampleLines(int templateId, DrabelioTemplateTypes templateType)
        {
            // Each of the three tables is loaded whole and filtered in memory by template id,
            // template type and saved state. Rows still flagged new, as the sample editor first
            // inserts them, are left out.
            var lines = new List<string>();
            using (var samplesTableAdapter = new SamplesTableAdapter())
            {
                // Null columns become empty strings, so each H0350 line always has four value
                // columns.
                lines.AddRange(from p in samplesTableAdapter.GetData()
                               where p.TemplateID == templateId && !p.IsNew && p.TemplateTypeID == (int)templateType
                               select Line("H0350", "Sample", p.IsSampleTypeCodeNull() ? string.Empty : p.SampleTypeCode, p.IsSampleTypeOtherNull() ? string.Empty : p.SampleTypeOther,
                                           p.IsSampleDescNull() ? string.Empty : p.SampleDesc, p.IsSampleTypeNull() ? string.Empty : p.SampleType));
            }
            using (var samplePrepsTableAdapter = new SamplePrepsTableAdapter())
            {
                // Preparations follow samples and come before assays, so the records keep a fixed
                // order.
                lines.AddRange(from p in samplePrepsTableAdapter.GetData()
                               where p.TemplateID == templateId && !p.IsNew && p.TemplateTypeID == (int)templateType
                               select Line("H0351", "Sample preparation", p.IsSamplePrepCodeNull() ? string.Empty : p.SamplePrepCode, p.IsSamplePrepDescNull() ? string.Empty : p.SamplePrepDesc,
                                           p.IsJobNumberCodeNull() ? string.Empty : p.JobNumberCode));
            }
            using (var assaysTableAdapter = new AssaysTableAdapter())
            {
                lines.AddRange(from p in assaysTableAdapter.GetData()
                               where p.TemplateID == templateId && !p.IsNew && p.TemplateTypeID == (int)templateType
                               select Line("H0352", "Assay", p.IsAssayTypeCodeNull() ? string.Empty : p.AssayTypeCode, p.IsAssayTypeOtherNull() ? string.Empty : p.AssayTypeOther,
                                           p.IsAssayCompanyDescNull() ? string.Empty : p.AssayCompanyDesc, p.IsAssayCodeNull() ? string.Empty : p.AssayCode));
            }
            // The result can be empty when an analysis has no saved samples, preparations or
            // assays. The header then goes straight from its job records to its comments.
            return lines;
        }

        #endregion
    }
}
