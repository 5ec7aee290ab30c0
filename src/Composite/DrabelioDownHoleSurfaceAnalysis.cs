/*
 * Keeps a tree node in step with its downhole analysis entity and builds the node's cache key from
 * two entities. The constructor subscribes to the analysis entity's PropertyChanged, so a later
 * file name change renames the node.
 */
using System.ComponentModel;
using DRABELIO.enums;
using DRABELIO.Projects.Entities;

namespace DRABELIO.Composite
{
    /// <summary>
    /// Tree item for one downhole analysis (geochemistry) file of a hole location. Edit state,
    /// validation, commit and cancel go to the analysis entity; the hole's template entity gives
    /// the project and report of the key.
    /// </summary>
    public class DrabelioDownHoleSurfaceAnalysis : ProjectItemsComposite
    {
        public DrabelioDownHoleSurfaceAnalysis(TemplateEntity templateEntity, DownholeSurfaceEntity downholeSurfaceEntity)
        {
            DownholeSurfaceEntity = downholeSurfaceEntity;
            TemplateEntity = templateEntity;
            DisplayName = Name = DownholeSurfaceEntity.FileName;
            Icon = @"pack://application:,,,/DRABELIO;component/Resources/Graphics/TreeItems/DownholeAnalysis.PNG";
            DialogType = DrabelioDialogTypes.DownholeAnalysis;
            // Subscribed after Name is first set; both entities are dereferenced here and in Key
            // without null checks, so neither may be null.
            DownholeSurfaceEntity.PropertyChanged += DownholeSurfaceEntityPropertyChanged;
        }

        private void DownholeSurfaceEntityPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only a FileName change matters; both Name and DisplayName are reset so the tree
            // label and ToString agree.
            if (e.PropertyName == "FileName")
            {
                DisplayName = Name = DownholeSurfaceEntity.FileName;
            }
        }

        public override bool Commit()
        {
            return DownholeSurfaceEntity.Commit();
        }

        public override bool Cancel()
        {
            return DownholeSurfaceEntity.Cancel();
        }

        public override bool IsNew
        {
            get { return DownholeSurfaceEntity.IsNew; }
        }

        public override bool IsDirty
        {
            get { return DownholeSurfaceEntity.IsDirty; }
        }

        public override bool IsValid
        {
            get { return DownholeSurfaceEntity.IsValid; }
        }

        public DownholeSurfaceEntity DownholeSurfaceEntity { get; private set; }

        public TemplateEntity TemplateEntity { get; private set; }

        public override long Key
        {
            // Project and report ids come from the template entity, the template id from the
            // analysis entity, and the dialog type from this node.
            get { return MainWindow.CreateKey(TemplateEntity.ProjectId, TemplateEntity.ReportId, DownholeSurfaceEntity.TemplateId, DialogType); }
        }
    }
}
