/*
 * Wraps one geological log entity as a project tree item, shown with a fixed icon and opened with
 * the geological log dialog. Commit, Cancel, IsNew, IsDirty and IsValid all pass straight through
 * to the wrapped entity, so this node holds no edit state of its own. The node's name follows the
 * entity's DhgeFileName through a PropertyChanged handler. Its Key combines the template's project
 * and report ids with the log entity's own TemplateId and the dialog type.
 */
using DRABELIO.database;
using DRABELIO.enums;
using DRABELIO.Projects.Entities;
using System.ComponentModel;

namespace DRABELIO.Composite
{
    public class DrabelioGeologicalLog : ProjectItemsComposite
    {
        public DrabelioGeologicalLog(TemplateEntity templateEntity, GeologicalLogEntity geologicalLogEntity)
        {
            GeologicalLogEntity = geologicalLogEntity;
            TemplateEntity = templateEntity;
            // Name and DisplayName start equal and are kept equal by the handler below, so a
            // rename in the entity shows up in the tree without rebuilding the node.
            DisplayName = Name = GeologicalLogEntity.DhgeFileName;
            Icon = @"pack://application:,,,/DRABELIO;component/Resources/Graphics/TreeItems/GeoEvent.PNG";
            DialogType = DrabelioDialogTypes.GeologicalLog;
            // The handler is never detached.
            GeologicalLogEntity.PropertyChanged += GeologicalLogEntityPropertyChanged;
        }

        private void GeologicalLogEntityPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The property name is matched as a literal string, so renaming DhgeFileName on the
            // entity without changing this text would stop the display name from updating.
            if (e.PropertyName == "DhgeFileName")
            {
                DisplayName = Name = GeologicalLogEntity.DhgeFileName;
            }
        }

        public override bool Commit()
        {
            return GeologicalLogEntity.Commit();
        }


        public override bool IsNew
        {
            get { return GeologicalLogEntity.IsNew; }
        }

        public GeologicalLogEntity GeologicalLogEntity { get; private set; }

        public TemplateEntity TemplateEntity { get; private set; }

        public override bool IsDirty
        {
            get { return GeologicalLogEntity.IsDirty; }
        }

        public override bool IsValid
        {
            get { return GeologicalLogEntity.IsValid; }
        }

        public override bool Cancel()
        {
            return GeologicalLogEntity.Cancel();
        }

        public override long Key
        {
            get
            {
                // The project and report ids come from the template, but the third id is the log
                // entity's TemplateId rather than the template's.
                return MainWindow.CreateKey(TemplateEntity.ProjectId, TemplateEntity.ReportId, GeologicalLogEntity.TemplateId, DialogType);
            }
        }
    }
}
