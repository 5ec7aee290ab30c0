/*
 * Shows one surface analysis entity, paired with its report entity, as a project tree item whose
 * name follows the entity's FileName. Commit, Cancel, IsDirty, IsValid and IsNew all forward to
 * the analysis entity, so no edit state lives in this item. The constructor subscribes to the
 * entity's PropertyChanged, so later renames reach Name and DisplayName.
 */
using System.ComponentModel;
using DRABELIO.enums;
using DRABELIO.Projects.Entities;

namespace DRABELIO.Composite
{
    public class DrabelioSurfaceAnalysis : ProjectItemsComposite
    {
        #region Constructors and destructor

        public DrabelioSurfaceAnalysis(ReportEntity reprotEntity, SurfaceAnalysisEntity surfaceAnalysisEntity)
        {
            SurfaceAnalysisEntity = surfaceAnalysisEntity;
            ReportEntity = reprotEntity;
            DisplayName = Name = SurfaceAnalysisEntity.FileName;
            Icon = "pack://application:,,,/DRABELIO;component/Resources/Graphics/TreeItems/SurfaceAnalysis.PNG";
            DialogType = DrabelioDialogTypes.SurfaceAnalysis;
            // The handler is attached after the names are set, so it runs only for renames made
            // after construction.
            SurfaceAnalysisEntity.PropertyChanged += SurfaceAnalysisEntityPropertyChanged;
        }

        void SurfaceAnalysisEntityPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "FileName")
            {
                DisplayName = Name = SurfaceAnalysisEntity.FileName;
            }
        }

        #endregion Constructors and destructor
        #region Methods

        public override bool Commit()
        {
            return SurfaceAnalysisEntity.Commit();
        }

        #endregion Methods
        #region Properties

        public override long Key
        {
            // The key takes the SurfaceAnalysis constant rather than reading DialogType, so
            // reassigning DialogType does not change the key. ReportEntity must be non-null by the
            // time the key is read.
            get { return MainWindow.CreateKey(ReportEntity.ProjectId, ReportEntity.ReportId, SurfaceAnalysisEntity.TemplateId, DrabelioDialogTypes.SurfaceAnalysis); }
        }

        public SurfaceAnalysisEntity SurfaceAnalysisEntity { get; private set; }

        public ReportEntity ReportEntity { get; private set; }

        public override bool IsDirty
        {
            get { return SurfaceAnalysisEntity.IsDirty; }
        }

        public override bool IsValid
        {
            get { return SurfaceAnalysisEntity.IsValid; }
        }

        public override bool IsNew
        {
            get
            {
                return SurfaceAnalysisEntity.IsNew;
            }
            
        }

        public override bool Cancel()
        {
            return SurfaceAnalysisEntity.Cancel();
        }

        #endregion Properties
    }

}
