/*
 * Builds a hole location node from a template and its report, then fills it with child nodes read
 * through typed dataset table adapters. Geological logs are found by the template's report id,
 * while downhole surveys and surface analyses are found by the template's id. Each child is added
 * twice: once to a typed ObservableCollection for its kind and once to the shared Children list. A
 * load that throws is logged and not rethrown, so the node still exists, holding whatever children
 * were added before the failure. Commit, Cancel and the state flags pass through to the template
 * entity.
 */
using System.Collections.ObjectModel;
using DRABELIO.database;
using DRABELIO.database.DRABELIODataSetTableAdapters;
using DRABELIO.enums;
using DRABELIO.Projects.Entities;
using log4net;
using System;
using System.Linq;
using System.ComponentModel;

namespace DRABELIO.Composite
{
    public class DrabelioHoleLocation : ProjectItemsComposite
    {
        public DrabelioHoleLocation(TemplateEntity templateEntity, ReportEntity reportEntity)
        {
            TemplateEntity = templateEntity;
            ReportEntity = reportEntity;
            DisplayName = Name = templateEntity.TemplateFileName;
            templateEntity.PropertyChanged += TemplateEntityPropertyChanged;

            Icon = @"pack://application:,,,/DRABELIO;component/Resources/Graphics/TreeItems/HoleLocation.PNG";
            DialogType = DrabelioDialogTypes.HoleLocation;
            // Children must exist before the three loads run, because every Add method appends to
            // it; the call order below also fixes the order of children: logs, then surveys, then
            // analyses.
            Children = new BindingList<ProjectItemsComposite>();
            LoadGeologicalLogs();
            LoadDownholeSurveys();
            LoadDownholeAnalysis();
        }

        private void TemplateEntityPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "TemplateFileName")
            {
                DisplayName = Name = TemplateEntity.TemplateFileName;
            }
        }

        public override bool Commit()
        {
            return TemplateEntity.Commit();
        }

        /// <summary>
        /// Each analysis row for this template gives two file lookups keyed by the row's ID, one
        /// for analysis files and one for QA files. Each analysis file with a non-null FileName
        /// becomes a child paired with the first QA row. If there are no QA rows, that file adds
        /// nothing. Example: two named analysis files and three QA rows give two children, both
        /// using the first QA row.
        /// </summary>
        private void LoadDownholeAnalysis()
        {
            DrillHoleSurfaceAnalysisTableAdapter drillHoleSurfaceAnalysisTableAdapter = null;
            TemplateFilesTableAdapter templateFilesTableAdapter = null;
            try
            {
                drillHoleSurfaceAnalysisTableAdapter = new DrillHoleSurfaceAnalysisTableAdapter();
                templateFilesTableAdapter = new TemplateFilesTableAdapter();
                DRABELIODataSet.DrillHoleSurfaceAnalysisDataTable drillHoleSurfaceAnalysisDataTable =
                    drillHoleSurfaceAnalysisTableAdapter.GetDataByDrillHoleId(TemplateEntity.TemplateId);
                // A null or empty result skips all work; the adapters are still disposed in
                // finally.
                if (drillHoleSurfaceAnalysisDataTable != null && drillHoleSurfaceAnalysisDataTable.Count > 0)
                {
                    foreach (DRABELIODataSet.DrillHoleSurfaceAnalysisRow drillHoleSurfaceAnalysisRow in drillHoleSurfaceAnalysisDataTable)
                    {
                        DRABELIODataSet.TemplateFilesDataTable surfaceFilesDataTable = templateFilesTableAdapter.GetDataByTemplateIdAndTemplateTypeId(drillHoleSurfaceAnalysisRow.ID, (short)DrabelioTemplateTypes.DownholeAnalysis);
                        DRABELIODataSet.TemplateFilesDataTable qaFilesDataTable = templateFilesTableAdapter.GetDataByTemplateIdAndTemplateTypeId(drillHoleSurfaceAnalysisRow.ID, (short)DrabelioTemplateTypes.DSurfaceAnalysisQa);
                        foreach (DRABELIODataSet.TemplateFilesRow surfaceFileRow in surfaceFilesDataTable.Where(p => !p.IsFileNameNull()))
                        {
                            foreach (DRABELIODataSet.TemplateFilesRow qaRow in qaFilesDataTable)
                            {
                                AddDownholeAnalysis(drillHoleSurfaceAnalysisRow, surfaceFileRow, qaRow);
                                // Leaving after the first QA row means later QA rows are never
                                // used.
                                break;
                            }
                           
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex.Message, ex);
            }
            finally
            {
                // The null checks cover a throw from an adapter constructor, when one or both
                // adapters were never created.
                if (drillHoleSurfaceAnalysisTableAdapter != null)
                {
                    drillHoleSurfaceAnalysisTableAdapter.Dispose();
                }
                if(templateFilesTableAdapter != null)
                {
                    templateFilesTableAdapter.Dispose();
                }
            }
        }

        /// <summary>
        /// For each survey row tied to this template, only the first survey file with a non-null
        /// FileName is used. A row without such a file adds no child.
        /// </summary>
        private void LoadDownholeSurveys()
        {
            DrillholeLocationDownholSurveyTableAdapter drillholeLocationDownholSurveyTableAdapter = null;
            TemplateFilesTableAdapter templateFilesTableAdapter = null;
            try
            {
                drillholeLocationDownholSurveyTableAdapter = new DrillholeLocationDownholSurveyTableAdapter();
                templateFilesTableAdapter = new TemplateFilesTableAdapter();
                DRABELIODataSet.DrillholeLocationDownholSurveyDataTable drillholeLocationDownholSurveyDataTable =
                    drillholeLocationDownholSurveyTableAdapter.GetDataByDrillHoleId(TemplateEntity.TemplateId);
                if (drillholeLocationDownholSurveyDataTable != null && drillholeLocationDownholSurveyDataTable.Count > 0)
                {
                    foreach (DRABELIODataSet.DrillholeLocationDownholSurveyRow downholSurveyRow in drillholeLocationDownholSurveyDataTable)
                    {
                        DRABELIODataSet.TemplateFilesDataTable templateFilesDataTable = templateFilesTableAdapter.GetDataByTemplateIdAndTemplateTypeId(downholSurveyRow.ID, (short)DrabelioTemplateTypes.DownholeSurvey);
                        foreach (DRABELIODataSet.TemplateFilesRow templateFilesRow in templateFilesDataTable.Where(p => !p.IsFileNameNull()))
                        {
                            AddDownholeSurvey(downholSurveyRow, templateFilesRow);
                            // The break limits each survey row to one child, even when several
                            // named files exist.
                            break;
                        }
                    }
                }
            }
            catch(Exception ex)
            {
                Log.Error(ex.Message, ex);
            }
            finally
            {
                if (drillholeLocationDownholSurveyTableAdapter != null)
                {
                    drillholeLocationDownholSurveyTableAdapter.Dispose();
                }
                if (templateFilesTableAdapter != null)
                {
                    templateFilesTableAdapter.Dispose();
                }
            }
        }

        /// <summary>
        /// Events are looked up by the template's ReportId, not its TemplateId, so the set of logs
        /// depends only on the report. Each event adds at most one child, taken from its first
        /// geological log file that has a FileName.
        /// </summary>
        private void LoadGeologicalLogs()
        {
            ReportGeologicalEventsTableAdapter reportGeologicalEventsTableAdapter = null;
            TemplateFilesTableAdapter templateFilesTableAdapter = null;
            try
            {
                reportGeologicalEventsTableAdapter = new ReportGeologicalEventsTableAdapter();
                templateFilesTableAdapter = new TemplateFilesTableAdapter();
                DRABELIODataSet.ReportGeologicalEventsDataTable reportGeologicalEventsDataTable = reportGeologicalEventsTableAdapter.GetDataByReportId(TemplateEntity.ReportId);
                if (reportGeologicalEventsDataTable != null && reportGeologicalEventsDataTable.Count > 0)
                {
                    foreach (var reportGeologicalEventsRow in reportGeologicalEventsDataTable)
                    {
                        DRABELIODataSet.TemplateFilesDataTable templateFilesDataTable = templateFilesTableAdapter.GetDataByTemplateIdAndTemplateTypeId(reportGeologicalEventsRow.ID, (short)DrabelioTemplateTypes.GeologicalLog);
                        foreach (DRABELIODataSet.TemplateFilesRow templateFilesRow in templateFilesDataTable.Where(p => !p.IsFileNameNull()))
                        {
                            // The current TemplateEntity is passed on so the child's Key can use
                            // this template's project and report ids.
                            AddGelogicalLog(TemplateEntity, reportGeologicalEventsRow, templateFilesRow);
                            break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex.Message, ex);
            }
            finally
            {
                if (reportGeologicalEventsTableAdapter != null)
                {
                    reportGeologicalEventsTableAdapter.Dispose();
                }
                if (templateFilesTableAdapter != null)
                {
                    templateFilesTableAdapter.Dispose();
                }
            }
        }

        /// <summary>
        /// One static logger is shared by all instances and used only by the three load methods.
        /// </summary>
        private static readonly ILog Log = LogManager.GetLogger(typeof(DrabelioHoleLocation));

        /// <summary>
        /// The PropertyChanged subscription and the child loading use the value given to the
        /// constructor; assigning a new entity later repeats neither.
        /// </summary>
        public TemplateEntity TemplateEntity { get; set; }

        public ReportEntity ReportEntity { get; set; }

        public override long Key
        {
            get
            {
                // The project and report ids come from ReportEntity, while the third id is the
                // template's own TemplateId.
                return MainWindow.CreateKey(ReportEntity.ProjectId, ReportEntity.ReportId, TemplateEntity.TemplateId, DialogType);
            }
        }

        /// <summary>
        /// These collections hold the same child objects as Children, split by kind so callers can
        /// bind to one kind at a time.
        /// </summary>
        private readonly ObservableCollection<DrabelioDownHoleSurfaceAnalysis> _downholeAnalysis = new ObservableCollection<DrabelioDownHoleSurfaceAnalysis>();
        private readonly ObservableCollection<DrabelioDownholeSurvey> _downholeSurveys = new ObservableCollection<DrabelioDownholeSurvey>();
        private readonly ObservableCollection<DrabelioGeologicalLog> _geologicalLogs = new ObservableCollection<DrabelioGeologicalLog>();

        public ObservableCollection<DrabelioGeologicalLog> GeologicalLogs
        {
            get { return _geologicalLogs; }
        }

        public ObservableCollection<DrabelioDownholeSurvey> DownholeSurveys
        {
            get { return _downholeSurveys; }
        }

        public ObservableCollection<DrabelioDownHoleSurfaceAnalysis> DownholeSurfaceAnalysis
        {
            get { return _downholeAnalysis; }
        }

        public override bool IsDirty
        {
            get { return TemplateEntity.IsDirty; }
        }

        public override bool Cancel()
        {
            return TemplateEntity.Cancel();
        }

        public override bool IsValid
        {
            get { return TemplateEntity.IsValid; }
        }

        public override bool IsNew
        {
            get { return TemplateEntity.IsNew; }
        }

        /// <summary>
        /// Public, so it can also be called after construction to add a log; the node goes into
        /// both GeologicalLogs and Children. The template is taken as a parameter rather than read
        /// from the property.
        /// </summary>
        public DrabelioGeologicalLog AddGelogicalLog(TemplateEntity templateEntity, DRABELIODataSet.ReportGeologicalEventsRow reportGeologicalEventsRow, DRABELIODataSet.TemplateFilesRow templateFilesRow)
        {
            var geologicalLogEntity = new GeologicalLogEntity(reportGeologicalEventsRow, templateFilesRow);
            var dhgeLogComposite = new DrabelioGeologicalLog(templateEntity, geologicalLogEntity);
            _geologicalLogs.Add(dhgeLogComposite);
            Children.Add(dhgeLogComposite);
            return dhgeLogComposite;
        }

        /// <summary>
        /// Builds the entity from the analysis row, its file row and the chosen QA row, and
        /// attaches this node's TemplateEntity. The child is added to both DownholeSurfaceAnalysis
        /// and Children.
        /// </summary>
        public DrabelioDownHoleSurfaceAnalysis AddDownholeAnalysis(DRABELIODataSet.DrillHoleSurfaceAnalysisRow drillHoleSurfaceAnalysisRow, DRABELIODataSet.TemplateFilesRow surfaceFileRow, DRABELIODataSet.TemplateFilesRow qaRow)
        {
            var downholeSurfaceAnalysis = new DrabelioDownHoleSurfaceAnalysis(TemplateEntity, new DownholeSurfaceEntity(drillHoleSurfaceAnalysisRow, surfaceFileRow, qaRow));
            _downholeAnalysis.Add(downholeSurfaceAnalysis);
            Children.Add(downholeSurfaceAnalysis);
            return downholeSurfaceAnalysis;
        }

        /// <summary>
        /// The survey child receives ReportEntity, not TemplateEntity, unlike the other two kinds
        /// of child. It is added to both DownholeSurveys and Children.
        /// </summary>
        public DrabelioDownholeSurvey AddDownholeSurvey(DRABELIODataSet.DrillholeLocationDownholSurveyRow downholSurveyRow, DRABELIODataSet.TemplateFilesRow templateFilesRow)
        {
            var downholeSurveyEntity = new DownholesurveyEntity(downholSurveyRow, templateFilesRow);
            var downholeSurveyComposite = new DrabelioDownholeSurvey(ReportEntity, downholeSurveyEntity);
            _downholeSurveys.Add(downholeSurveyComposite);
            Children.Add(downholeSurveyComposite);
            return downholeSurveyComposite;
        }
    }
}
