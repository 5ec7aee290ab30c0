/*
 * Runs each test against fresh copies of the databases through TestDatabase, which is created with
 * the test class and deleted in Dispose. The first test inserts a report with a hole location and
 * one file of each kind, builds the tree entities from the rows read back, and checks the node
 * names and children. The second test checks that DrabelioCommonUtils.GetNewId stays above every
 * id stored in several tables.
 */
using System;
using System.Linq;
using DRABELIO.Composite;
using DRABELIO.database.DRABELIODataSetTableAdapters;
using DRABELIO.enums;
using DRABELIO.Projects.Entities;
using DRABELIO.Utils;
using Xunit;

namespace DRABELIO.Tests
{
    /// <summary>
    /// The project tree as it loads from the database, and the ids its new rows take.
    /// </summary>
    public class TreeTests : IDisposable
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so each test gets its own database copies, and
        /// the settings point at them before any adapter opens a connection.
        /// </summary>
        private readonly TestDatabase _database = new TestDatabase();

        public void Dispose()
        {
            _database.Dispose();
        }

        [Fact]
        public void SavedHoleLocationLoadsItsLogsSurveysAndAnalyses()
        {
            using (var reports = new ReportsTableAdapter())
            using (var templates = new TemplatesTableAdapter())
            using (var files = new TemplateFilesTableAdapter())
            using (var surveys = new DrillholeLocationDownholSurveyTableAdapter())
            using (var events = new ReportGeologicalEventsTableAdapter())
            using (var analyses = new DrillHoleSurfaceAnalysisTableAdapter())
            {
                // A saved report with a hole location and one file of each kind under it, as the report and
                // hole-location pages insert them.
                reports.Insert(7, 1, "ANNUAL_2010", new DateTime(2010, 1, 1), new DateTime(2010, 12, 31), "", false);
                // The report's id is read back from the database rather than assumed.
                int reportId = reports.GetMaxReportId(7).Value;
                // Template 10 of type 1 is the hole location; file 11 hangs under it by its second
                // argument.
                templates.Insert(10, 1, reportId, 7, 0, "Please Select", "", "", "", "", "", "Please Select", "");
                files.Insert(11, 10, "TAN_WADL4_COLL2010A.txt", 0, null, -1, 1);
                surveys.Insert(12, 10, reportId, "TAN_WADS4_SURV2010A.txt", "");
                // Files hang under the row given as their second argument: 13 under survey 12, 15
                // under event 14, and 17 and 18 under analysis 16.
                files.Insert(13, 12, "TAN_WADS4_SURV2010A.txt", 0, null, -1, 2);
                events.Insert(14, reportId, "Geology", "", "", "", true, "", "");
                files.Insert(15, 14, "TAN_WADH4_GEO2010A.txt", 0, null, -1, 3);
                analyses.Insert(16, 10, "", "J100", false);
                files.Insert(17, 16, "TAN_WADG4_ASS2010A.txt", 0, null, -1, 4);
                files.Insert(18, 16, "TAN_WAQG4_DQAQC2010A.txt", 0, null, -1, 10);

                var reportEntity = new ReportEntity(reports.GetDataByReportId(reportId)[0]);
                // The hole node is built from the template row found by id and type, together with
                // its own file row 11.
                var hole = new DrabelioHoleLocation(new TemplateEntity(templates.GetDataByReportId(reportId).FindByTemplateIDTemplateTypeID(10, 1),
                    files.GetDataByTemplateIdAndTemplateTypeId(10, 1).FindByID(11)), reportEntity);

                Assert.Equal("TAN_WADL4_COLL2010A", hole.DisplayName);
                // Child order is asserted exactly: geology, then survey, then assay.
                Assert.Equal(new[] { "TAN_WADH4_GEO2010A", "TAN_WADS4_SURV2010A", "TAN_WADG4_ASS2010A" }, hole.Children.Select(p => p.DisplayName));
                DrabelioDownHoleSurfaceAnalysis analysis = hole.DownholeSurfaceAnalysis.Single();
                Assert.Equal(DrabelioDialogTypes.DownholeAnalysis, analysis.DialogType);
                // The second file under analysis 16 becomes the analysis's QA file name, not a
                // child node.
                Assert.Equal("TAN_WAQG4_DQAQC2010A.txt", analysis.DownholeSurfaceEntity.QaFileName);
                Assert.Null(analysis.Children);

                // The node follows its file's name.
                analysis.DownholeSurfaceEntity.FileName = "TAN_WADG4_ASS2010A_1.txt";
                // The display name is the file name without its extension, worked out from the
                // entity's name when it is read.
                Assert.Equal("TAN_WADG4_ASS2010A_1", analysis.DisplayName);
            }
        }

        [Fact]
        public void GetNewIdNeverReturnsAStoredId()
        {
            using (var projects = new ProjectsTableAdapter())
            using (var files = new TemplateFilesTableAdapter())
            using (var analyses = new DrillHoleSurfaceAnalysisTableAdapter())
            using (var surveys = new DrillholeLocationDownholSurveyTableAdapter())
            {
                // Ids 40, 55 and 70 are spread over three tables, so GetNewId has to look past
                // each one.
                projects.AddNewRow(40, "0b5e", "WA", true);
                files.Insert(55, 40, "TEMP_FILE_NAME", 0, null, -1, 1);
                analyses.Insert(70, 1, "", "", false);

                // Ids taken one after the other before their rows are inserted (a file and its QA/QC file) differ.
                int first = DrabelioCommonUtils.GetNewId();
                int second = DrabelioCommonUtils.GetNewId();
                // 70 is the largest id stored so far, so the first new id must exceed it.
                Assert.True(first > 70);
                // Nothing is inserted between the two calls, yet the second id is one higher, so a
                // file and its QA/QC file never get the same id.
                Assert.Equal(first + 1, second);

                // The survey takes an id above both ids handed out, and the next GetNewId must
                // then exceed it as well.
                surveys.Insert(second + 5, 10, 3, "", "");
                Assert.True(DrabelioCommonUtils.GetNewId() > second + 5);
            }
        }
    }
}
