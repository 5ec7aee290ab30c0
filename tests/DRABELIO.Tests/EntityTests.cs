/*
 * Each test builds an entity from rows it has just inserted or read through a table adapter and
 * changes it through its properties. It then checks IsDirty, IsNew and IsValid, and what Commit or
 * Cancel leaves in the entity and in the database. Commit and Cancel both return a bool, which the
 * tests assert before looking at the state. xUnit builds a new instance of the class for each test
 * and calls Dispose after it, so every test runs against its own TestDatabase.
 */
using System;
using System.Linq;
using DRABELIO.Commons;
using DRABELIO.database.DRABELIODataSetTableAdapters;
using DRABELIO.database.DRABELIORefDatasetTableAdapters;
using DRABELIO.Projects.Entities;
using Xunit;

namespace DRABELIO.Tests
{
    /// <summary>
    /// The report entity, the project's and a map's cancel, and the commits of the log, surface-analysis,
    /// hole-location and downhole-analysis entities.
    /// </summary>
    public class EntityTests : IDisposable
    {
        private readonly TestDatabase _database = new TestDatabase();

        public void Dispose()
        {
            _database.Dispose();
        }

        [Fact]
        public void ReportIsEditedCommittedReloadedAndCancelled()
        {
            using (var reports = new ReportsTableAdapter())
            {
                // As MainWindow.CreateNewReport inserts it: no dates yet, so not valid.
                reports.Insert(7, 1, "ANNUAL_1900", DrabelioConstants.OldDate, DrabelioConstants.OldDate, "", true);
                // GetMaxReportId returns a nullable id, and the project's largest report id is
                // taken as the report just inserted; Value would throw if project 7 had no report
                // at all.
                int reportId = reports.GetMaxReportId(7).Value;
                var report = new ReportEntity(reports.GetDataByReportId(reportId)[0]);
                Assert.False(report.IsValid);

                report.StartDate = new DateTime(2010, 1, 1);
                report.EndDate = new DateTime(2010, 12, 31);
                report.ReportNameDesc = "ANNUAL_2010";
                Assert.True(report.IsDirty);
                Assert.True(report.IsValid);
                // Commit returns true and leaves the entity neither dirty nor new, the same state
                // a saved report has when it is loaded.
                Assert.True(report.Commit());
                Assert.False(report.IsDirty);
                Assert.False(report.IsNew);

                // A second entity built from a fresh read shows that Commit wrote the row to the
                // database, not only to the first entity.
                var reloaded = new ReportEntity(reports.GetDataByReportId(reportId)[0]);
                Assert.Equal("ANNUAL_2010", reloaded.ReportNameDesc);
                Assert.Equal(new DateTime(2010, 12, 31), reloaded.EndDate);
                Assert.False(reloaded.IsNew);

                reloaded.ReportNameDesc = "GEOLOGICAL_2010";
                // Cancel goes back to the last committed value, ANNUAL_2010, not to ANNUAL_1900
                // from the insert, and clears the dirty flag.
                Assert.True(reloaded.Cancel());
                Assert.Equal("ANNUAL_2010", reloaded.ReportNameDesc);
                Assert.False(reloaded.IsDirty);
            }
        }

        [Fact]
        public void ReportsSortByTheirIds()
        {
            using (var reports = new ReportsTableAdapter())
            {
                reports.Insert(7, 1, "ANNUAL_2010", new DateTime(2010, 1, 1), new DateTime(2010, 12, 31), "", false);
                reports.Insert(7, 1, "ANNUAL_2011", new DateTime(2011, 1, 1), new DateTime(2011, 12, 31), "", false);
                // Reverse hands Sort the list in the wrong order, so the assertion only passes if
                // Sort reorders it. ANNUAL_2010 was inserted first and is expected to have the
                // smaller id. List.Sort without a comparer throws unless ReportEntity is
                // comparable.
                var list = reports.GetDataByProjectId(7).Select(row => new ReportEntity(row)).Reverse().ToList();

                list.Sort();
                Assert.Equal(new[] { "ANNUAL_2010", "ANNUAL_2011" }, list.Select(report => report.ReportNameDesc));
            }
        }

        [Fact]
        public void ProjectCancelUndoesTheHolderEdits()
        {
            using (var projects = new ProjectsTableAdapter())
            using (var holders = new ProjectHoldersTableAdapter())
            {
                projects.AddNewRow(7, "Tanami", "WA", false);
                var row = projects.GetDataByProjectId(7)[0];
                var saved = holders.GetDataByProjectId(7);
                saved.AddProjectHoldersRow(row, "Holder A");
                // Holder A is saved before the entity exists, so it is the state Cancel must
                // return to.
                holders.Update(saved);
                var project = new ProjectEntity(7, row);
                // As WpfProjectDetails loads the holders and WpfProjectHolders edits that table in place.
                project.ProjectHoldersList.Value = holders.GetDataByProjectId(7);
                project.ProjectHoldersList.Value.AddProjectHoldersRow(row, "Holder B");
                // Row 0 is the saved Holder A, and Delete only marks it deleted in the table, so
                // Cancel has both an added row and a deleted row to undo.
                project.ProjectHoldersList.Value[0].Delete();

                Assert.True(project.Cancel());
                Assert.Equal("Holder A", project.ProjectHoldersList.Value.Single().HolderDesc);
                // Name lists the holder descriptions, each followed by a newline, so one holder
                // gives Holder A and a single newline.
                Assert.Equal("Holder A\n", project.ProjectHoldersList.Name);
            }
        }

        [Fact]
        public void MapCancelUndoesTheEditsAndLeavesItClean()
        {
            using (var maps = new REF_MapsTableAdapter())
            {
                var map = new MapEntity(maps.GetDataByStateCode("WA")[0]);
                // As a bound view listens to it.
                map.PropertyChanged += (sender, e) => { };
                map.UseMapCode = false;
                Assert.True(map.IsDirty);

                Assert.True(map.Cancel());
                Assert.True(map.UseMapCode);
                Assert.False(map.IsDirty);
            }
        }

        [Fact]
        public void GeologicalLogIsNoLongerNewOnceCommitted()
        {
            using (var events = new ReportGeologicalEventsTableAdapter())
            using (var files = new TemplateFilesTableAdapter())
            {
                events.Insert(14, 3, "Geology", "", "", "", true, "", "");
                files.Insert(15, 14, "TAN_WADH4_GEO2010A.txt", 0, null, -1, 3);
                // WpfHoleLocation creates a log as new; leaving a new log offers to discard it, which deletes it.
                var log = new GeologicalLogEntity(events.GetDataByReportId(3).FindByID(14), files.GetDataByTemplateIdAndTemplateTypeId(14, 3).FindByID(15)) { IsNew = true };
                log.Comments = "RC chips";
                Assert.True(log.Commit());
                // Commit clears IsNew, so the log is no longer treated as a new one that can be
                // discarded.
                Assert.False(log.IsNew);
            }
        }

        [Fact]
        public void SurfaceAnalysisCommitSavesTheQaQcFileName()
        {
            using (var surfaces = new ReportSurfaceAnalysisTableAdapter())
            using (var files = new TemplateFilesTableAdapter())
            {
                surfaces.Insert(20, 3, "Please Select", "", "", "", "", false, "", "", "All Surface Geochemistry", "", false);
                files.Insert(21, 20, "TAN_WASL4_SURF2010A.txt", 0, null, -1, 5);
                files.Insert(22, 20, "TAN_WAQS4_SQAQC2010A.txt", 0, null, -1, 9);
                // The surface data file is template 20's type 5 row and the QA/QC file its type 9
                // row, each found by the id inserted above.
                var analysis = new SurfaceAnalysisEntity(surfaces.GetDataByReportId(3).FindByTemplateId(20),
                    files.GetDataByTemplateIdAndTemplateTypeId(20, 5).FindByID(21), files.GetDataByTemplateIdAndTemplateTypeId(20, 9).FindByID(22));

                analysis.QAQCFileName = "TAN_WAQS4_SQAQC2010A_1.txt";
                Assert.True(analysis.Commit());
                // Single shows that the one type 9 row was renamed in place and that no second
                // QA/QC row was added.
                Assert.Equal("TAN_WAQS4_SQAQC2010A_1.txt", files.GetDataByTemplateIdAndTemplateTypeId(20, 9).Single().FileName);
            }
        }

        [Fact]
        public void HoleLocationAndAnalysisStayDirtyWhenTheirSaveFails()
        {
            using (var templates = new TemplatesTableAdapter())
            using (var files = new TemplateFilesTableAdapter())
            using (var analyses = new DrillHoleSurfaceAnalysisTableAdapter())
            {
                templates.Insert(10, 1, 3, 7, 0, "Please Select", "", "", "", "", "", "Please Select", "");
                files.Insert(11, 10, "TAN_WADL4_COLL2010A.txt", 0, null, -1, 1);
                analyses.Insert(16, 10, "", "J100", false);
                files.Insert(17, 16, "TAN_WADG4_ASS2010A.txt", 0, null, -1, 4);
                files.Insert(18, 16, "TAN_WAQG4_DQAQC2010A.txt", 0, null, -1, 10);
                // The hole row is found by template id and template type id together, 10 and 1,
                // and its collar file is the type 1 row with id 11.
                var hole = new TemplateEntity(templates.GetDataByReportId(3).FindByTemplateIDTemplateTypeID(10, 1), files.GetDataByTemplateIdAndTemplateTypeId(10, 1).FindByID(11));
                var analysis = new DownholeSurfaceEntity(analyses.GetDataByDrillHoleId(10).FindByID(16),
                    files.GetDataByTemplateIdAndTemplateTypeId(16, 4).FindByID(17), files.GetDataByTemplateIdAndTemplateTypeId(16, 10).FindByID(18));
                hole.CommentDesc = "RC collars";
                analysis.JobNumber = "J101";

                // The database can be read but not written, as a read-only file is.
                Properties.Settings.Default["DRABELIOConnectionString"] += ";Read Only=True";
                // With writes refused, Commit returns false and both entities keep IsDirty set, so
                // the unsaved comment and job number stay in them to be saved again.
                Assert.False(hole.Commit());
                Assert.True(hole.IsDirty);
                Assert.False(analysis.Commit());
                Assert.True(analysis.IsDirty);
            }
        }
    }
}
