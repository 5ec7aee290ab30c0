/*
 * Checks the editor entities over rows that their pages insert as new and blank, covering when
 * each becomes valid and what Commit and Cancel do to the stored row. The adapters insert and
 * delete rows directly, while the entities wrap a single row read back by id and hold the edits
 * made to it. Saved rows are found the way the pages find them, by leaving out rows still flagged
 * IsNew.
 */
using System;
using System.Linq;
using DRABELIO.database.DRABELIODataSetTableAdapters;
using DRABELIO.enums;
using DRABELIO.Projects.Entities;
using Xunit;

namespace DRABELIO.Tests
{
    /// <summary>
    /// The sample-prep, sample, drilling-method and surveying-company editors: the rows they insert (new,
    /// blank), the entity they commit and the filter their pages read back with (saved rows only).
    /// </summary>
    public class EditorEntityTests : IDisposable
    {
        /// <summary>
        /// Built per test by xUnit and disposed through Dispose below.
        /// </summary>
        private readonly TestDatabase _database = new TestDatabase();

        public void Dispose()
        {
            _database.Dispose();
        }

        [Fact]
        public void SamplePrepIsValidWithADescriptionAndCommitsAndCancels()
        {
            using (var preps = new SamplePrepsTableAdapter())
            {
                // Two new prep rows under template 30, so the later reads must pick out which one
                // was saved.
                preps.Insert(31, 1, 2, 30, (short)DrabelioTemplateTypes.DownholeAnalysis, "", "", "", true);
                preps.Insert(32, 1, 2, 30, (short)DrabelioTemplateTypes.DownholeAnalysis, "", "", "", true);
                var prep = new SamplePrepsEntity(preps.GetData().FindBySamplePrepID(31));
                Assert.True(prep.IsNew);
                prep.SamplePrepCode = "PUL";
                prep.JobNumberCode = "PER12-001";
                // A code and a job number are not enough; validity waits on the description.
                Assert.False(prep.IsValid);
                prep.SamplePrepDesc = "Pulverise to 75 micron";
                Assert.True(prep.IsValid);

                Assert.True(prep.Commit());
                // The pages' filter: template 30 and saved only, which leaves out prep 32, still
                // new.
                var saved = preps.GetData().Where(p => p.TemplateID == 30 && !p.IsNew).ToList();
                Assert.Equal(31, saved.Single().SamplePrepID);
                Assert.Equal("Pulverise to 75 micron", saved[0].SamplePrepDesc);
                Assert.Equal("PER12-001", saved[0].JobNumberCode);

                prep.SamplePrepDesc = "";
                // Cancel brings back the last committed value, so validity returns along with the
                // description.
                prep.Cancel();
                Assert.Equal("Pulverise to 75 micron", prep.SamplePrepDesc);
                Assert.True(prep.IsValid);

                preps.DeleteById(32);
                // After the delete, only the committed prep is left in the table.
                Assert.Equal(31, preps.GetData().Single().SamplePrepID);

                // A save the database refuses (it can be read but not written) leaves the edit pending.
                prep.JobNumberCode = "PER12-002";
                // Adapters opened after this change connect read-only, so the Commit below fails
                // to write.
                Properties.Settings.Default["DRABELIOConnectionString"] += ";Read Only=True";
                Assert.False(prep.Commit());
                // A failed Commit returns false and keeps the entity dirty, so the edit can be
                // saved again later.
                Assert.True(prep.IsDirty);
            }
        }

        [Fact]
        public void SampleAndDrillingMethodRowsAreInsertedAsNewFoundAndDeletedByTheirIds()
        {
            // WpfSampleEditor and WpfEditDrillingData insert blank new rows, read them back by id, and
            // Remove deletes them at once. (Their entities hold a WPF Visibility, so they load only where WPF is.)
            using (var samples = new SamplesTableAdapter())
            using (var methods = new DrillingMethodsTableAdapter())
            {
                samples.Insert(21, 1, 2, 20, (short)DrabelioTemplateTypes.SurfaceAnalysis, "", "", "", "", true);
                samples.Insert(22, 1, 2, 20, (short)DrabelioTemplateTypes.SurfaceAnalysis, "", "", "", "", true);
                var sample = samples.GetData().FindBySampleID(21);
                // The second, fourth and fifth insert arguments come back as ProjectID, TemplateID
                // and type, and SurfaceAnalysis reads back as 5.
                Assert.Equal(new[] { 1, 20, 5 }, new[] { sample.ProjectID, sample.TemplateID, (int)sample.TemplateTypeID });
                Assert.True(sample.IsNew);
                samples.DeleteById(21);
                Assert.Equal(22, samples.GetData().Single().SampleID);

                methods.Insert(41, 40, (short)DrabelioTemplateTypes.Location, "", "", "", "", "", true);
                methods.Insert(42, 40, (short)DrabelioTemplateTypes.Location, "", "", "", "", "", true);
                // Read back by template id and type, as the editor does, then picked out by row
                // id.
                var method = methods.GetDataByTemplateIdAndTemplateTypeId(40, (short)DrabelioTemplateTypes.Location).FindByID(42);
                Assert.True(method.IsNew);
                Assert.Equal("", method.DrillingMethodDesc);
                // Deleting by the id read back leaves only row 41 under the same template and
                // type.
                methods.DeleteById(method.ID);
                Assert.Equal(41, methods.GetDataByTemplateIdAndTemplateTypeId(40, (short)DrabelioTemplateTypes.Location).Single().ID);
            }
        }

        [Fact]
        public void SurveyingCompanyRowBecomesValidAndIsStored()
        {
            using (var adapter = new DownholeSurverySurveyCompanyTableAdapter())
            {
                // WpfDownholeSurveyingCompany.ExecuteAddCompanyCommand: a blank row, inserted at once and read back.
                adapter.Insert(51, 8, "", "", true);
                // Blank and still new, the company is not yet valid.
                var company = new DownholeSurvyingCompanyEntity(adapter.GetData().FindByID(51));
                Assert.True(company.IsNew);
                Assert.False(company.IsValid);

                // The editor's two columns: both are required.
                company.DirectionalSurveyCompany = "Downhole Surveys Pty Ltd";
                Assert.False(company.IsValid);
                company.DirectionalSurveyInstrument = "Gyro";
                Assert.True(company.IsValid);

                Assert.True(company.Commit());
                // Read back by the second insert argument, 8, which shows the commit stored the
                // row and cleared IsNew.
                var stored = new DownholeSurvyingCompanyEntity(adapter.GetDataByDownholeSurveyId(8).FindByID(51));
                Assert.False(stored.IsNew);
                Assert.Equal("Downhole Surveys Pty Ltd", stored.DirectionalSurveyCompany);
                Assert.Equal("Gyro", stored.DirectionalSurveyInstrument);
                Assert.True(stored.IsValid);
            }
        }
    }
}
