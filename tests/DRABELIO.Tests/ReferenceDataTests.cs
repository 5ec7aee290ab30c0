/*
 * The tests read reference tables through the table adapters and entities and assert the exact
 * rows, orders and codes the program relies on. These include which row sits at a given position,
 * which sheets point at a parent, and which numbers a state's pattern accepts. A ProjectEntity is
 * driven through its setters and indexer to show that changing StateCode swaps the patterns its
 * validation uses. Each test gets its own TestDatabase, created with the instance xUnit builds for
 * it and disposed after it.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using DRABELIO.Commons;
using DRABELIO.database.DRABELIODataSetTableAdapters;
using DRABELIO.database.DRABELIORefDatasetTableAdapters;
using DRABELIO.Projects.Entities;
using DRABELIO.Utils;
using Xunit;

namespace DRABELIO.Tests
{
    /// <summary>
    /// The reference rows the jobs rest on, read through the adapters as the program reads them.
    /// </summary>
    public class ReferenceDataTests : IDisposable
    {
        private readonly TestDatabase _database = new TestDatabase();

        public void Dispose()
        {
            _database.Dispose();
        }

        [Fact]
        public void TenementNumberIsCheckedAgainstItsStatesPattern()
        {
            int id = DrabelioCommonUtils.GetNewId();
            using (var adapter = new ProjectsTableAdapter())
            {
                // The project is created under SA with a new GUID string as its name, then
                // switched to WA, so the first checks run against WA's patterns.
                adapter.AddNewRow(id, Guid.NewGuid().ToString(), "SA", true);
                var project = new ProjectEntity(id, adapter.GetDataByProjectId(id)[0]);

                // The state picks its row: WA numbers such as "E 70/1234" pass, others fail.
                project.StateCode = "WA";
                project.IsTenementNumber = true;
                project.TenementDesc = "E 70/1234";
                // The indexer gives a property's error message, an empty string when the value
                // passes, and IsValid follows it.
                Assert.Equal(string.Empty, project["TenementDesc"]);
                Assert.True(project.IsValid);
                // EL 1234 fails WA's pattern, so the message is no longer empty and the whole
                // project turns invalid.
                project.TenementDesc = "EL 1234";
                Assert.NotEqual(string.Empty, project["TenementDesc"]);
                Assert.False(project.IsValid);

                // WA allows combined reporting, checked against its own pattern.
                project.IsCombinedReport = true;
                project.CombindReportingNumber = "C123/2012";
                Assert.Equal(string.Empty, project["CombindReportingNumber"]);
                project.CombindReportingNumber = "123";
                Assert.NotEqual(string.Empty, project["CombindReportingNumber"]);

                // Another state brings its own pattern; SA has no combined reporting, so no number is checked.
                project.StateCode = "SA";
                // The number 123 that failed under WA is still set; only the state has changed,
                // and that alone clears the error.
                Assert.Equal(string.Empty, project["CombindReportingNumber"]);
                project.IsTenementNumber = true;
                // EL 5678, a form WA rejects, passes SA's pattern.
                project.TenementDesc = "EL 5678";
                Assert.Equal(string.Empty, project["TenementDesc"]);

                // An invalid pattern would throw from the setter: every state's patterns compile.
                foreach (var state in DrabelioComboboxArrays.StateTenementTable)
                    project.StateCode = state.StateCode;
            }
        }

        [Fact]
        public void MapsAreFoundByStateWithTheirSubSheetsAndZones()
        {
            using (var adapter = new REF_MapsTableAdapter())
            using (var zonesAdapter = new REF_ZonesTableAdapter())
            using (var statesAdapter = new REF_StatesTableAdapter())
            {
                var maps = adapter.GetDataByStateCode("WA");
                Assert.NotEmpty(maps);
                Assert.All(maps, m => Assert.Equal("WA", m.State));
                var perth = maps.First(m => m.MapCode == "SH 50-14");
                Assert.Equal("250", perth.MapScale);
                // IsParentMapCodeNull is checked first, because reading a null column through a
                // typed row's property throws.
                Assert.Contains(maps, m => !m.IsParentMapCodeNull() && m.ParentMapCode == perth.MapCode && m.MapScale == "100");

                var filled = new database.DRABELIORefDataset.REF_MapsDataTable();
                // FillByStateCode fills a table the caller supplies, with the same state filter
                // that GetDataByStateCode applies.
                adapter.FillByStateCode(filled, "NT");
                Assert.NotEmpty(filled);
                Assert.All(filled, m => Assert.Equal("NT", m.State));

                // Every state has sheets; a 1:250 000 code gives the project's zone (WpfProjectDetails).
                var zones = new database.DRABELIORefDataset.REF_ZonesDataTable();
                zonesAdapter.Fill(zones);
                foreach (var state in statesAdapter.GetData())
                {
                    var sheets = adapter.GetDataByStateCode(state.StateCode).Where(m => m.MapScale == "250").ToList();
                    Assert.NotEmpty(sheets);
                    foreach (var sheet in sheets)
                    {
                        // The pattern takes two capital letters and optional spaces, then captures
                        // the next two digits. SH 50-14 gives 50, which must be a ZoneCode in the
                        // zones table.
                        var match = Regex.Match(sheet.MapCode, @"^[A-Z]{2}\s*([0-9]{2}).*$");
                        Assert.Contains(zones, z => z.ZoneCode == match.Groups[1].Value);
                    }
                }
            }
        }

        [Fact]
        public void DrillingCodeDescriptionIsLookedUpByCode()
        {
            using (var adapter = new QueriesTableAdapter())
            {
                Assert.Equal("Reverse circulation", adapter.GetDrillingCodeDescription("RC"));
                // An unknown code gives null rather than an error.
                Assert.Null(adapter.GetDrillingCodeDescription("XX"));
            }
        }

        [Fact]
        public void DataColumnCodesRequiredForATemplateTypeFollowTheProjectsDatum()
        {
            // As the column selector's FillStaticData: required are the levels above 0 without a datum, plus the
            // columns of the project's datum; the level is the column's place.
            using (var adapter = new REF_DataColumnCodesTableAdapter())
            {
                var gda94 = DrabelioComboboxArrays.Datums.First(d => d.DatumCode == "GDA94");
                var codes = adapter.GetDataByTemplateId((short)enums.DrabelioTemplateTypes.Location);
                // With GDA94, the required list is the datum-free columns above level 0 plus
                // EASTING_GDA94 and NORTHING_GDA94. Ordering by level puts them in column order,
                // so those two come third and fourth.
                var required = codes.Where(p => p.RequirementLevel > 0 && p.IsDatumIdNull()).ToList();
                required.AddRange(codes.Where(p => !p.IsDatumIdNull() && p.DatumId == gda94.Id));

                Assert.Equal(new[] { "HOLEID", "HOLETYPE", "EASTING_GDA94", "NORTHING_GDA94", "RL", "DEPTH", "DIP", "AZIMUTH" },
                    required.OrderBy(p => p.RequirementLevel).Select(p => p.DataColumnCode));
                // SAMPLEID is not a location column, while the free Other column is offered at
                // level 0, which the filter above never makes required.
                Assert.DoesNotContain(codes, p => p.DataColumnCode == "SAMPLEID");
                Assert.Contains(codes, p => p.DataColumnCode == "Other? - define:" && p.RequirementLevel == 0);
                Assert.Equal("m", codes.First(p => p.DataColumnCode == "RL").DefaultUnit);
                Assert.True(codes.First(p => p.DataColumnCode == "RL").UnitesRequired);
            }
        }

        [Fact]
        public void NewSurfaceAnalysisShowsAnUnknownLocationMethodAsOther()
        {
            // WpfReportDetails.AddSurfaceAnalysis inserts the placeholders; the entity reads the type 5 location methods.
            using (var analyses = new database.DRABELIODataSetTableAdapters.ReportSurfaceAnalysisTableAdapter())
            using (var files = new database.DRABELIODataSetTableAdapters.TemplateFilesTableAdapter())
            {
                analyses.Insert(11, 3, "Please Select", "", "", "", "", false, "", "", "All Surface Geochemistry", "", false);
                files.Insert(12, 11, "P1_WA_SURF2012A.txt", 0, null, -1, 5);
                var entity = new SurfaceAnalysisEntity(analyses.GetDataByReportId(3).FindByTemplateId(11),
                    files.GetDataByTemplateIdAndTemplateTypeId(11, 5).FindByID(12), null);

                // The inserted row carries no listed location method, so the entity shows Other? -
                // define: and enables the free text field.
                Assert.Equal("Other? - define:", entity.SampleLocationMethod);
                Assert.True(entity.OtherLocationMethodEnabled);
                // All Surface Geochemistry is a listed event type, so the free event type field
                // stays off.
                Assert.False(entity.OtherEventTypeEnabled);
                Assert.Contains(SurfaceAnalysisEntity.RefLocationMethodCodes, m => m.LocationMethodCode == "Handheld GPS");
                Assert.Contains(SurfaceAnalysisEntity.RefGeochemistryEvents, e => (string)e["GeochemEventCode"] == entity.GeochemEventCode);
            }
        }

        [Fact]
        public void ListsReadByPositionOrIdHoldTheRowsThePagesExpect()
        {
            using (var reportTypes = new REF_ReportTypesTableAdapter())
            using (var coordSys = new REF_CoordSysTableAdapter())
            using (var verifList = new REF_VerifListItemsTableAdapter())
            {
                var types = new database.DRABELIORefDataset.REF_ReportTypesDataTable();
                reportTypes.Fill(types);
                // Pages pick report types by position, so the first row must be id 1 and the fifth
                // must be Other.
                Assert.Equal(1, types[0].ReportTypeId);
                Assert.Equal("Other", types[4].ReportTypeDescription);

                var systems = new database.DRABELIORefDataset.REF_CoordSysDataTable();
                coordSys.Fill(systems);
                // The coordinate system row is found by the id that
                // enums.DrabelioCoordSys.Geographic casts to, not by its position.
                Assert.Equal("Latitude/Longitude", systems.First(s => s.Id == (int)enums.DrabelioCoordSys.Geographic).CoordsysCode);

                var items = verifList.GetData();
                // FindByItemID looks up by key: item 0 must be the Please Select entry, and item 3
                // must have a Category2 value.
                Assert.Equal("Please Select", items.FindByItemID(0).Description);
                Assert.False(items.FindByItemID(3).IsCategory2Null());
            }
        }
    }
}
