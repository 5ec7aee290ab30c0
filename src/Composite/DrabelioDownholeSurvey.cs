/*
 * Shows one downhole survey entity, paired with its report entity, as a project tree item whose
 * name follows the entity's FileName. Commit, Cancel, IsDirty, IsValid and IsNew all forward to
 * the survey entity, so this item holds no edit state of its own. A PropertyChanged subscription
 * made in the constructor carries later renames into Name and DisplayName. Key combines the
 * report's project and report ids with the survey's template id and the dialog type.
 */
using System.ComponentModel;
using DRABELIO.enums;
using DRABELIO.Projects.Entities;

namespace DRABELIO.Composite
{
    public class DrabelioDownholeSurvey : ProjectItemsComposite
    {
        #region Constructors and destructor

        public DrabelioDownholeSurvey(ReportEntity reprotEntity, DownholesurveyEntity downholesurveyEntity)
        {
            // The survey entity must be non-null and assigned first, because the next lines read
            // its FileName and subscribe to its events.
            DownholesurveyEntity = downholesurveyEntity;
            ReportEntity = reprotEntity;
            DisplayName = Name = DownholesurveyEntity.FileName;
            Icon = "pack://application:,,,/DRABELIO;component/Resources/Graphics/TreeItems/DownholeSurvey.PNG";
            DialogType = DrabelioDialogTypes.DownholeSurvey;
            DownholesurveyEntity.PropertyChanged += DownholesurveyEntityPropertyChanged;
        }
        
        void DownholesurveyEntityPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "FileName")
            {
                DisplayName = Name = DownholesurveyEntity.FileName;
            }
        }

        #endregion Constructors and destructor
        #region Methods

        public override bool Commit()
        {
            return DownholesurveyEntity.Commit();
        }

        public override bool Cancel()
        {
            return DownholesurveyEntity.Cancel();
        }
        
        #endregion Methods
        #region Properties
        
        public override bool IsDirty
        {
            get { return DownholesurveyEntity.IsDirty; }
        }

        public override bool IsValid
        {
            get { return DownholesurveyEntity.IsValid; }
        }

        public override bool IsNew
        {
            get {
                return DownholesurveyEntity.IsNew;
            }
           
        }

        public DownholesurveyEntity DownholesurveyEntity { get; private set; }

        public ReportEntity ReportEntity { get; private set; }

        public override long Key
        {
            // ReportEntity is not read in the constructor, so a null report fails only here, when
            // the key is first requested.
            get { return MainWindow.CreateKey(ReportEntity.ProjectId, ReportEntity.ReportId, DownholesurveyEntity.TemplateId, DialogType); }
        }

        #endregion Properties
    }

}
