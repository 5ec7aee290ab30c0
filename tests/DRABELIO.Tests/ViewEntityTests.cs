using System;
using DRABELIO.database.DRABELIODataSetTableAdapters;
using DRABELIO.Projects.Entities;
using Xunit;

namespace DRABELIO.Tests
{
    /// <summary>
    /// The entities the editor windows commit, driven as the windows drive them. (AssaysEntity holds a
    /// WPF Visibility, so it loads only where WPF is.)
    /// </summary>
    public class ViewEntityTests : IDisposable
    {
        private readonly TestDatabase _database = new TestDatabase();

        public void Dispose()
        {
            _database.Dispose();
        }

        [Fact]
        public void SurveyingCompanyRowBecomesValidAndIsStored()
        {
            using (var adapter = new DownholeSurverySurveyCompanyTableAdapter())
            {
                // WpfDownholeSurveyingCompany.ExecuteAddCompanyCommand: a blank row, inserted at once and read back.
                adapter.Insert(51, 8, "", "", true);
                var company = new DownholeSurvyingCompanyEntity(adapter.GetData().FindByID(51));
                Assert.True(company.IsNew);
                Assert.False(company.IsValid);

                // The editor's two columns: both are required.
                company.DirectionalSurveyCompany = "Downhole Surveys Pty Ltd";
                Assert.False(company.IsValid);
                company.DirectionalSurveyInstrument = "Gyro";
                Assert.True(company.IsValid);

                Assert.True(company.Commit());
                var stored = new DownholeSurvyingCompanyEntity(adapter.GetDataByDownholeSurveyId(8).FindByID(51));
                Assert.False(stored.IsNew);
                Assert.Equal("Downhole Surveys Pty Ltd", stored.DirectionalSurveyCompany);
                Assert.Equal("Gyro", stored.DirectionalSurveyInstrument);
                Assert.True(stored.IsValid);
            }
        }
    }
}
