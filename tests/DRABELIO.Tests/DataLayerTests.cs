/*
 * Drives the generated table adapters against a test database the way the entities and main window
 * call them, then reads back what each call stored. xUnit builds a new instance of the class for
 * each Fact, so every test gets its own TestDatabase in the field and has it disposed when it
 * ends. Rows are inserted through the adapters, read back by id or by a parent id, and saved rows
 * are told from pending ones by the IsNew flag. Some tests then save through an entity's Commit
 * rather than an adapter, to check that the entity writes where the adapters read.
 */
using System;
using System.Linq;
using DRABELIO.database;
using DRABELIO.database.DRABELIODataSetTableAdapters;
using DRABELIO.Projects.Entities;
using Xunit;

namespace DRABELIO.Tests
{
    /// <summary>
    /// The main database through its adapters, called as the entities and the main window call them.
    /// </summary>
    public class DataLayerTests : IDisposable
    {
        /// <summary>
        /// Created with each test instance, before any adapter in the test is constructed.
        /// </summary>
        private readonly TestDatabase _database = new TestDatabase();

        /// <summary>
        /// xUnit calls this after each Fact, so the database lives exactly as long as one test.
        /// </summary>
        public void Dispose()
        {
            _database.Dispose();
        }

        [Fact]
        public void NewProjectIsReadBackSkippedWhileNewAndSaved()
        {
            using (var projects = new ProjectsTableAdapter())
            using (var holders = new ProjectHoldersTableAdapter())
            using (var maps = new ProjectMapsTableAdapter())
            {
                // The last argument marks the row as new, so it exists but counts as unsaved,
                // which is what the read-back below checks.
                projects.AddNewRow(7, "0b5e", "WA", true);
                // Reading by id returns the row whatever its IsNew state; indexing [0] assumes it
                // is present.
                var row = projects.GetDataByProjectId(7)[0];
                Assert.True(row.IsNew);
                Assert.Equal("0b5e", row.ProjectNameDesc);
                // Columns not passed to AddNewRow stay DBNull and must be tested with the
                // generated Is...Null method, since reading them throws.
                Assert.True(row.IsOperatorDescNull());
                // The whole-table read holds only the new row here, so no row in it may be saved.
                Assert.DoesNotContain(projects.GetData(), m => !m.IsNew);

                // ProjectEntity.Commit: the row, its holders, and its maps replaced through a table of their own.
                row.ProjectNameDesc = "Tanami";
                // Clearing IsNew is the step that makes the project count as saved; the Single
                // over !IsNew below finds it only because of this.
                row.IsNew = false;
                projects.Update(row);
                // Filling by project id gives a table whose existing rows are unchanged, so Update
                // inserts only the holder added next.
                var holderTable = holders.GetDataByProjectId(7);
                // Passing the parent row sets the holder's project id from it.
                holderTable.AddProjectHoldersRow(row, "Holder A");
                holders.Update(holderTable);
                // Replacing rather than merging: every stored sheet for the project is deleted
                // first, so none left from before survive the save.
                maps.DeleteByProjectId(7);
                // A fresh, unfilled table holds only added rows, so its Update can only insert.
                var mapTable = new DRABELIODataSet.ProjectMapsDataTable();
                mapTable.AddProjectMapsRow(row, "SH 51-07");
                maps.Update(mapTable);

                // Single over the saved rows also proves that no second saved project exists.
                Assert.Equal("Tanami", projects.GetData().Single(m => !m.IsNew).ProjectNameDesc);
                Assert.Equal("Holder A", holders.GetDataByProjectId(7).Single().HolderDesc);
                Assert.Equal("SH 51-07", maps.GetDataByProjectId(7).Single().MapCode);

                // A holder saved in this session can be deleted in it: it took the id the database gave it.
                holderTable[0].Delete();
                holders.Update(holderTable);
                Assert.Equal(0, holders.GetDataByProjectId(7).Count);
            }
        }

        [Fact]
        public void StateCodeStartsAsShippedAndIsStoredUnlessChangedMeanwhile()
        {
            using (var stateCodes = new StateCodeTableAdapter())
            {
                Assert.Equal("WA", stateCodes.GetData()[0].StateCode);
                // This first update takes effect, as the read-back below shows.
                stateCodes.Update("NSW", 1, "");
                // The third argument gives WA as the value the row should still hold, but it now
                // holds NSW, so this call changes nothing.
                stateCodes.Update("QLD", 1, "WA");
                Assert.Equal("NSW", stateCodes.GetData()[0].StateCode);
            }
        }

        [Fact]
        public void ReportIsInsertedFoundByGetMaxReportIdAndSkippedWhileNew()
        {
            using (var reports = new ReportsTableAdapter())
            using (var verification = new ReportFileVerificationTableAdapter())
            {
                // With no report for project 7 yet, the maximum is null rather than zero.
                Assert.Null(reports.GetMaxReportId(7));
                var date = new DateTime(1900, 1, 1);
                // Three inserts: a saved 2010 report for project 7, a new report for project 8,
                // then a new 1900 report for project 7, which gets the highest id for that
                // project.
                reports.Insert(7, 1, "ANNUAL_2010", date, date, "", false);
                reports.Insert(8, 1, "ANNUAL_1900", date, date, "", true);
                reports.Insert(7, 1, "ANNUAL_1900", date, date, "", true);

                // The maximum is taken per project, so project 8's report never competes; here it
                // picks the third insert.
                int reportId = Convert.ToInt32(reports.GetMaxReportId(7));
                verification.Insert(reportId, "TAN_Verification_List_1900.txt", false);
                var report = reports.GetDataByReportId(reportId)[0];
                Assert.Equal(7, report.ProjectId);
                Assert.Equal("ANNUAL_1900", report.ReportNameDesc);
                Assert.Equal(date, report.StartDate);
                Assert.True(report.IsNew);
                Assert.Equal("TAN_Verification_List_1900.txt", verification.GetDataByReportId(reportId).First().FileName);
                // The new report stays out of the saved-only view, leaving the 2010 report as the
                // one saved row.
                Assert.Equal("ANNUAL_2010", reports.GetDataByProjectId(7).Where(p => !p.IsNew).Single().ReportNameDesc);

                // Commit stores the report as saved, so the count of saved rows for project 7 goes
                // from one to two.
                Assert.True(new ReportEntity(report).Commit());
                Assert.Equal(2, reports.GetDataByProjectId(7).Count(p => !p.IsNew));
            }
        }

        [Fact]
        public void HoleLocationFileIsFoundByTemplateIdAndTypeAndSavedWithTheLocation()
        {
            using (var templates = new TemplatesTableAdapter())
            using (var files = new TemplateFilesTableAdapter())
            {
                // As WpfReportDetails adds a hole location; a surface-analysis file of the same template id stays apart.
                files.Insert(100, 50, "TEMP_FILE_NAME", 0, null, -1, 1);
                // Same template id 50 but type 5, so lookups by id and type 1 must not return it.
                files.Insert(101, 50, "TEMP_FILE_NAME_S", 0, null, -1, 5);
                templates.Insert(50, 1, 3, 7, 0, "Please Select", "", "", "", "", "", "Please Select", "");

                // The template table's key joins template id and type id, so a row is found by
                // both.
                var templateRow = templates.GetDataByReportId(3).FindByTemplateIDTemplateTypeID(50, 1);
                var locationFiles = files.GetDataByTemplateIdAndTemplateTypeId(50, 1);
                Assert.Equal(1, locationFiles.Count);
                // The entity pairs the template row with its one file row, so a later Commit
                // writes to both tables.
                var entity = new TemplateEntity(templateRow, locationFiles.FindByID(100));
                Assert.Equal("Please Select", entity.HoleCollarSurveyInstrument);
                // The file column stays null until something writes it.
                Assert.True(locationFiles[0].IsFileNull());

                entity.TemplateFileName = "TAN_L_2010.txt";
                entity.CommentDesc = "RC holes";
                // One commit stores the file name on file row 100 and the comment on the template
                // row.
                Assert.True(entity.Commit());

                Assert.Equal("TAN_L_2010.txt", files.GetDataByTemplateIdAndTemplateTypeId(50, 1).FindByID(100).FileName);
                // The type-5 file keeps its placeholder name, so the commit touched only the file
                // it was given.
                Assert.Equal("TEMP_FILE_NAME_S", files.GetDataByTemplateIdAndTemplateTypeId(50, 5).Single().FileName);
                Assert.Equal("RC holes", templates.GetDataByReportId(3).Single().CommentDesc);
            }
        }

        [Fact]
        public void DeletesRemoveOnlyTheRowsNamed()
        {
            using (var projects = new ProjectsTableAdapter())
            using (var reports = new ReportsTableAdapter())
            using (var templates = new TemplatesTableAdapter())
            using (var files = new TemplateFilesTableAdapter())
            using (var surfaceAnalyses = new ReportSurfaceAnalysisTableAdapter())
            using (var logs = new ReportGeologicalEventsTableAdapter())
            using (var surveys = new DrillholeLocationDownholSurveyTableAdapter())
            using (var analyses = new DrillHoleSurfaceAnalysisTableAdapter())
            using (var assays = new AssaysTableAdapter())
            using (var items = new VerifListItemsTableAdapter())
            using (var holders = new ProjectHoldersTableAdapter())
            using (var maps = new ProjectMapsTableAdapter())
            {
                // One row per table, all tied to project 7, report reportId and template 50, so
                // each delete below has exactly one target.
                projects.AddNewRow(7, "p", "WA", false);
                var project = projects.GetDataByProjectId(7)[0];
                var holderTable = holders.GetDataByProjectId(7);
                holderTable.AddProjectHoldersRow(project, "Holder A");
                holders.Update(holderTable);
                var mapTable = maps.GetDataByProjectId(7);
                mapTable.AddProjectMapsRow(project, "SH 51-07");
                maps.Update(mapTable);
                reports.Insert(7, 1, "r", DateTime.Today, DateTime.Today, "", false);
                int reportId = Convert.ToInt32(reports.GetMaxReportId(7));
                templates.Insert(50, 1, reportId, 7, 0, "", "", "", "", "", "", "", "");
                files.Insert(100, 50, "L.txt", 0, null, -1, 1);
                // The same name and template id as file 100 but type 5; the delete by name, id and
                // type below must leave it.
                files.Insert(101, 50, "L.txt", 0, null, -1, 5);
                surfaceAnalyses.Insert(60, reportId, "Please Select", "", "", "", "", false, "", "", "All Surface Geochemistry", "", false);
                files.Insert(102, 60, "S.txt", 0, null, -1, 5);
                logs.Insert(70, reportId, "Geology", "", "", "codes.txt", false, "", "");
                surveys.Insert(80, 50, reportId, "D.txt", "");
                analyses.Insert(90, 50, "", "", false);
                assays.Insert(91, 90, 4, "", "", "", "", "", "", reportId, true);
                items.Insert(1, reportId, 0, "a.pdf", "pdf", "", true);

                projects.DeleteById(7);
                reports.DeleteById(reportId);
                // Template rows are removed by both key parts, id 50 and type 1.
                templates.DeleteByid(50, 1);
                files.DeleteByTemplateIdFileNameAndTemplateTypeId("L.txt", 50, 1);
                surfaceAnalyses.DeleteById(60);
                // File 102 belongs to surface analysis 60, so it is deleted by its own id together
                // with that parent id.
                files.DeleteById(102, 60);
                logs.DeleteById(70);
                surveys.DeleteById(80);
                analyses.DeleteById(90);
                assays.DeleteById(91);
                items.DeleteById(1);

                // The project's holders and map sheets go with it: a later project that gets id 7 starts without them.
                Assert.Equal(0, holders.GetDataByProjectId(7).Count + maps.GetDataByProjectId(7).Count);
                // A single sum over every table shows that all the named rows are gone without one
                // assert per table.
                Assert.Equal(0, projects.GetData().Count + reports.GetDataByProjectId(7).Count + templates.GetDataByReportId(reportId).Count +
                                surfaceAnalyses.GetDataByReportId(reportId).Count + logs.GetDataByReportId(reportId).Count +
                                surveys.GetDataByDrillHoleId(50).Count + analyses.GetDataByDrillHoleId(50).Count + assays.GetData().Count +
                                items.GetDataByReportId(reportId).Count + files.GetDataByTemplateIdAndTemplateTypeId(60, 5).Count);
                // File 101 alone remains, which shows the type passed to the delete kept it apart
                // from file 100.
                Assert.Equal(101, files.GetDataByTemplateIdAndTemplateTypeId(50, 5).Single().ID);
            }
        }
    }
}
