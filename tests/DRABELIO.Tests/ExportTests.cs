/*
 * Both tests build one saved report with a project, its holder, a hole location, a downhole survey
 * and a surface analysis with a QA/QC file, each data body gzipped. They pass the report's nodes
 * to GenerateFiles.WriteDataFiles and check the folder it fills. Each written file holds header
 * lines built from the project, report and template rows, followed by its stored body line for
 * line. WriteDataFiles collects problems in a list instead of throwing, and when any file has
 * nothing imported it writes none of them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using DRABELIO.Composite;
using DRABELIO.database;
using DRABELIO.database.DRABELIODataSetTableAdapters;
using DRABELIO.Projects;
using DRABELIO.Projects.Entities;
using Xunit;

namespace DRABELIO.Tests
{
    public class ExportTests
    {
        /// <summary>
        /// Fixed ids for the project and its three templates; each template's file rows take the
        /// template id plus one or two, so the collar file is 900011 and the QA/QC file is 900032.
        /// </summary>
        private const int ProjectId = 900001, HoleId = 900010, SurveyId = 900020, SurfaceId = 900030;

        /// <summary>
        /// A body as the column selector stores it: tab-separated lines, gzipped.
        /// </summary>
        private static byte[] Stored(params string[] lines)
        {
            var ms = new MemoryStream();
            using (TextWriter textWriter = new StreamWriter(new GZipStream(ms, CompressionMode.Compress)))
            {
                foreach (var line in lines)
                    textWriter.WriteLine(line);
            }
            // ToArray comes after the using block because disposing the writer also closes the
            // GZip stream, which then writes its final bytes. MemoryStream.ToArray still returns
            // the data once the stream is closed.
            return ms.ToArray();
        }

        /// <summary>
        /// Writes a saved report with a hole location, one downhole survey and one surface analysis (with its
        /// QA/QC file) to the folder, its nodes loaded as the report node loads them; the survey's body is stored
        /// unless told otherwise.
        /// </summary>
        private static List<string> WriteSavedReport(string folder, bool surveyImported)
        {
            using (var projects = new ProjectsTableAdapter())
            {
                projects.AddNewRow(ProjectId, "Alpha", "WA", true);
                var project = projects.GetDataByProjectId(ProjectId)[0];
                project.Project_Code = "ALP";
                project.OperatorDesc = "Alpha Mining";
                project.TenementDesc = "E70/1234";
                project.DatumCode = "GDA94";
                // The project row is marked as no longer new and written back, so the report
                // belongs to a saved project.
                project.IsNew = false;
                projects.Update(project);
                using (var holders = new ProjectHoldersTableAdapter())
                {
                    var table = holders.GetDataByProjectId(ProjectId);
                    table.AddProjectHoldersRow(project, "Beta Holdings");
                    holders.Update(table);
                }
            }
            using (var reports = new ReportsTableAdapter())
            using (var templates = new TemplatesTableAdapter())
            using (var surveys = new DrillholeLocationDownholSurveyTableAdapter())
            using (var surface = new ReportSurfaceAnalysisTableAdapter())
            using (var files = new TemplateFilesTableAdapter())
            {
                reports.Insert(ProjectId, 1, "ANNUAL_2011", new DateTime(2010, 7, 1), new DateTime(2011, 6, 30), "", false);
                int reportId = Convert.ToInt32(reports.GetMaxReportId(ProjectId));
                templates.Insert(HoleId, 1, reportId, ProjectId, 0, "GPS", "", "Survey Co", "", "", "", "DGPS", "");
                surveys.Insert(SurveyId, HoleId, reportId, "ALP4_SURV2011.txt", "");
                surface.Insert(SurfaceId, reportId, "Please Select", "", "", "", "", false, "", "", "All Surface Geochemistry", "", false);
                // Each file row names its owning template and ends with its template type: 1 for
                // the collar, 2 for the survey, 5 for the surface data and 9 for its QA/QC file.
                files.Insert(HoleId + 1, HoleId, "ALP4_COLL20111.txt", 2,
                    Stored("H1000\tHOLEID\tEAST\tNORTH\t", "H1001\t\tm\tm\t", "H1004\t0\t0.1\t0.1", "D\tDH001\t512345.5\t7654321", "D\tDH002\t512400\t7654400"), 1, 1);
                // Without an import the survey row gets 0, no body and -1, which WriteDataFiles
                // reports as nothing imported.
                files.Insert(SurveyId + 1, SurveyId, "ALP4_SURV2011.txt", surveyImported ? 1 : 0,
                    surveyImported ? Stored("H1000\tHOLEID\tDEPTH\tAZIMUTH\t", "H1001\t\tm\tdeg\t", "H1004\t0\t0.1\t1", "D\tDH001\t30\t270") : null, (short)(surveyImported ? 1 : -1), 2);
                files.Insert(SurfaceId + 1, SurfaceId, "ALP4_SURF2011.txt", 1,
                    Stored("H1000\tSAMPLEID\tAU\t", "H1001\t\tppm\t", "H1002\t\tAu\t", "H1003\t\t0.01", "H1004\t0\t0.01", "H1005\t\t100", "H1006\t\tP", "H1007\t\tLab Co", "D\tS001\t0.5"), 1, 5);
                files.Insert(SurfaceId + 2, SurfaceId, "ALP4_SQAQC2011.txt", 1,
                    Stored("H1000\tSAMPLEID\tAU\t", "H1001\t\tppm\t", "H1004\t0\t0.01", "D\tSTD1\t1.02"), 1, 9);

                var report = new ReportEntity(reports.GetDataByReportId(reportId)[0]);
                // The survey is not passed here; it reaches the export only through the rows
                // inserted for HoleId and the report.
                var hole = new DrabelioHoleLocation(new TemplateEntity(templates.GetDataByReportId(reportId)[0], files.GetDataByTemplateIdAndTemplateTypeId(HoleId, 1)[0]), report);
                var surfaceAnalysis = new DrabelioSurfaceAnalysis(report, new SurfaceAnalysisEntity(surface.GetDataByReportId(reportId)[0],
                    files.GetDataByTemplateIdAndTemplateTypeId(SurfaceId, 5)[0], files.GetDataByTemplateIdAndTemplateTypeId(SurfaceId, 9)[0]));
                var problems = new List<string>();
                GenerateFiles.WriteDataFiles(folder, report, new[] { hole }, new[] { surfaceAnalysis }, problems);
                return problems;
            }
        }

        [Fact]
        public void ExportWritesEachDataFileWithItsHeaderAndStoredBody()
        {
            using (var db = new TestDatabase())
            {
                var folder = Path.Combine(db.Folder, "export");
                Directory.CreateDirectory(folder);

                var problems = WriteSavedReport(folder, true);

                Assert.Empty(problems);
                // Directory.GetFiles promises no order, so the names are sorted ordinally: COLL,
                // SQAQC, SURF, SURV, since C comes before S, Q before U and F before V.
                Assert.Equal(new[] { "ALP4_COLL20111.txt", "ALP4_SQAQC2011.txt", "ALP4_SURF2011.txt", "ALP4_SURV2011.txt" },
                    Directory.GetFiles(folder).Select(Path.GetFileName).OrderBy(p => p, StringComparer.Ordinal));
                var collar = File.ReadAllLines(Path.Combine(folder, "ALP4_COLL20111.txt"));
                Assert.Contains("H0100\tProject name\tAlpha", collar);
                Assert.Contains("H0103\tTenement holders\tBeta Holdings", collar);
                Assert.Contains("H0104\tTenement number\tE70/1234", collar);
                // The report's start date is written in year-month-day form.
                Assert.Contains("H0201\tStart date\t2010-07-01", collar);
                Assert.Contains("H0310\tSurvey instrument\tDGPS\t", collar);
                // The count is 2, matching the two D lines of the collar body; the H lines are not
                // counted.
                Assert.Contains("H0400\tNumber of records\t2", collar);
                // The stored body follows the header as stored.
                Assert.Equal(new[] { "H1000\tHOLEID\tEAST\tNORTH\t", "H1001\t\tm\tm\t", "H1004\t0\t0.1\t0.1", "D\tDH001\t512345.5\t7654321", "D\tDH002\t512400\t7654400" },
                    collar.SkipWhile(p => !p.StartsWith("H1000")));
                Assert.Equal("D\tDH001\t30\t270", File.ReadAllLines(Path.Combine(folder, "ALP4_SURV2011.txt")).Last());
                var surface = File.ReadAllLines(Path.Combine(folder, "ALP4_SURF2011.txt"));
                Assert.Contains("H0330\tEvent type\tAll Surface Geochemistry\t", surface);
                Assert.Contains("H1007\t\tLab Co", surface);
                Assert.Equal("D\tS001\t0.5", surface.Last());
            }
        }

        [Fact]
        public void ExportRefusesWhileADataFileHasNothingImported()
        {
            using (var db = new TestDatabase())
            {
                var folder = Path.Combine(db.Folder, "export");
                Directory.CreateDirectory(folder);

                var problems = WriteSavedReport(folder, false);

                // The problem is the survey's file name followed by nothing imported. The empty
                // folder shows that the three complete files were not written either.
                Assert.Equal(new[] { "ALP4_SURV2011.txt: nothing imported" }, problems);
                Assert.Empty(Directory.GetFiles(folder));
            }
        }
    }
}
