using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using DRABELIO.database;
using DRABELIO.database.DRABELIODataSetTableAdapters;
using DRABELIO.enums;
using DRABELIO.Projects.Entities;
using log4net;

namespace DRABELIO.Composite
{
    /// <summary>
    /// Tree item for one report of a project. On construction it loads what the report holds: its
    /// hole location, its surface analyses and its verification list. Edit state, validation,
    /// commit and cancel go to the ReportEntity. It is built while MainWindow initialises, so it
    /// reads only the database and never the main window.
    /// </summary>
    public class DrabelioReport : ProjectItemsComposite
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(DrabelioReport));

        private readonly List<DrabelioHoleLocation> _holeLocations = new List<DrabelioHoleLocation>();
        private readonly List<DrabelioSurfaceAnalysis> _surfaceAnalyses = new List<DrabelioSurfaceAnalysis>();

        public DrabelioReport(ReportEntity reportEntity, ReportFileVerificationEntity reportFileVerificationEntity)
        {
            ReportEntity = reportEntity;
            ReportFileVerificationEntity = reportFileVerificationEntity;
            DisplayName = Name = ReportEntity.ReportNameDesc;
            Icon = @"pack://application:,,,/DRABELIO;component/Resources/Graphics/TreeItems/Report.PNG";
            DialogType = DrabelioDialogTypes.DrabelioReport;
            Children = new BindingList<ProjectItemsComposite>();
            LoadHoleLocations();
            LoadSurfaceAnalyses();
            DrabelioFileVerification = new DrabelioFileVerification(ReportEntity, ReportFileVerificationEntity);
            Children.Add(DrabelioFileVerification);
            ReportEntity.PropertyChanged += ReportEntityPropertyChanged;
        }

        /// <summary>
        /// The report is renamed whenever its type or dates change, and the tree label follows.
        /// </summary>
        private void ReportEntityPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "ReportNameDesc")
            {
                DisplayName = Name = ReportEntity.ReportNameDesc;
            }
        }

        /// <summary>
        /// Adds a hole location for each template of type 1 of the report, with the first of its
        /// type 1 files that has a file name.
        /// </summary>
        private void LoadHoleLocations()
        {
            TemplatesTableAdapter templatesTableAdapter = null;
            TemplateFilesTableAdapter templateFilesTableAdapter = null;
            try
            {
                templatesTableAdapter = new TemplatesTableAdapter();
                templateFilesTableAdapter = new TemplateFilesTableAdapter();
                foreach (DRABELIODataSet.TemplatesRow templatesRow in templatesTableAdapter.GetDataByReportId(ReportEntity.ReportId).Where(p => p.TemplateTypeID == (int)DrabelioTemplateTypes.Location))
                {
                    DRABELIODataSet.TemplateFilesRow templateFilesRow = templateFilesTableAdapter.GetDataByTemplateIdAndTemplateTypeId(templatesRow.TemplateID, (short)DrabelioTemplateTypes.Location).FirstOrDefault(p => !p.IsFileNameNull());
                    if (templateFilesRow != null)
                    {
                        AddHoleLocation(new DrabelioHoleLocation(new TemplateEntity(templatesRow, templateFilesRow), ReportEntity));
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex.Message, ex);
            }
            finally
            {
                if (templatesTableAdapter != null)
                {
                    templatesTableAdapter.Dispose();
                }
                if (templateFilesTableAdapter != null)
                {
                    templateFilesTableAdapter.Dispose();
                }
            }
        }

        /// <summary>
        /// Adds a surface analysis for each analysis row of the report that has a named data file
        /// (type 5) and a QA/QC file (type 9).
        /// </summary>
        private void LoadSurfaceAnalyses()
        {
            ReportSurfaceAnalysisTableAdapter reportSurfaceAnalysisTableAdapter = null;
            TemplateFilesTableAdapter templateFilesTableAdapter = null;
            try
            {
                reportSurfaceAnalysisTableAdapter = new ReportSurfaceAnalysisTableAdapter();
                templateFilesTableAdapter = new TemplateFilesTableAdapter();
                foreach (DRABELIODataSet.ReportSurfaceAnalysisRow reportSurfaceAnalysisRow in reportSurfaceAnalysisTableAdapter.GetDataByReportId(ReportEntity.ReportId))
                {
                    DRABELIODataSet.TemplateFilesRow fileRow = templateFilesTableAdapter.GetDataByTemplateIdAndTemplateTypeId(reportSurfaceAnalysisRow.TemplateId, (short)DrabelioTemplateTypes.SurfaceAnalysis).FirstOrDefault(p => !p.IsFileNameNull());
                    DRABELIODataSet.TemplateFilesRow qaRow = templateFilesTableAdapter.GetDataByTemplateIdAndTemplateTypeId(reportSurfaceAnalysisRow.TemplateId, (short)DrabelioTemplateTypes.SurfaceAnalysisQa).FirstOrDefault();
                    if (fileRow != null && qaRow != null)
                    {
                        AddSurfaceAnalysis(new DrabelioSurfaceAnalysis(ReportEntity, new SurfaceAnalysisEntity(reportSurfaceAnalysisRow, fileRow, qaRow)));
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex.Message, ex);
            }
            finally
            {
                if (reportSurfaceAnalysisTableAdapter != null)
                {
                    reportSurfaceAnalysisTableAdapter.Dispose();
                }
                if (templateFilesTableAdapter != null)
                {
                    templateFilesTableAdapter.Dispose();
                }
            }
        }

        /// <summary>
        /// Each Add method puts the item both in its typed list and in Children.
        /// </summary>
        public void AddHoleLocation(DrabelioHoleLocation drabelioHoleLocation)
        {
            _holeLocations.Add(drabelioHoleLocation);
            Children.Add(drabelioHoleLocation);
        }

        public void AddSurfaceAnalysis(DrabelioSurfaceAnalysis drabelioSurfaceAnalysis)
        {
            _surfaceAnalyses.Add(drabelioSurfaceAnalysis);
            Children.Add(drabelioSurfaceAnalysis);
        }

        public override bool Commit()
        {
            return ReportEntity.Commit();
        }

        public override bool Cancel()
        {
            return ReportEntity.Cancel();
        }

        public ReportEntity ReportEntity { get; private set; }

        public ReportFileVerificationEntity ReportFileVerificationEntity { get; private set; }

        /// <summary>
        /// The report's verification-list node, a leaf among its children.
        /// </summary>
        public DrabelioFileVerification DrabelioFileVerification { get; private set; }

        public List<DrabelioHoleLocation> HoleLocations
        {
            get { return _holeLocations; }
        }

        public List<DrabelioSurfaceAnalysis> SurfaceAnalyses
        {
            get { return _surfaceAnalyses; }
        }

        /// <summary>
        /// Reports are keyed by their report id.
        /// </summary>
        public override long Key => MainWindow.CreateKey(ReportEntity.ProjectId, ReportEntity.ReportId, 0, DrabelioDialogTypes.DrabelioReport);

        public override bool IsDirty => ReportEntity.IsDirty;

        public override bool IsValid => ReportEntity.IsValid;

        public override bool IsNew => ReportEntity.IsNew;
    }
}
