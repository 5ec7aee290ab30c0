/*
 * Presents a project as a tree node whose name follows the ProjectEntity assigned to it. Setting
 * ProjectEntity moves the name-change subscription from the old entity to the new one, copies its
 * ProjectNameDesc and raises a change notification. Commit, Cancel and IsNew pass through to the
 * entity.
 */
using System.ComponentModel;
using DRABELIO.enums;
using DRABELIO.Projects.Entities;

namespace DRABELIO.Composite
{
    public class DrabelioProject : ProjectItemsComposite
    {
        private ProjectEntity _projectEntity;

        public DrabelioProject()
        {
            Icon = "pack://application:,,,/DRABELIO;component/Resources/Graphics/TreeItems/ProjectDetails.PNG";
        }


        public override bool Commit()
        {
            return ProjectEntity.Commit();
        }

        /// <summary>
        /// Zeros fill the report slots, so the key depends only on ProjectId and the fixed dialog
        /// type.
        /// </summary>
        public override long Key => MainWindow.CreateKey(ProjectEntity.ProjectId, 0, 0, DrabelioDialogTypes.DrabelioProject);

        /// <summary>
        /// A node with no entity counts as neither valid nor dirty.
        /// </summary>
        public override bool IsValid => ProjectEntity == null ? false : ProjectEntity.IsValid;

        public override bool IsDirty => ProjectEntity == null ? false : ProjectEntity.IsDirty;

        public override bool Cancel()
        {
            return ProjectEntity.Cancel();
        }


        public ProjectEntity ProjectEntity
        {
            get => _projectEntity;
            set
            {
                // Assigning the same instance returns early, so the handler is not subscribed
                // twice and no change is raised.
                if (ReferenceEquals(_projectEntity, value)) return;
                // The replaced entity no longer updates this node's name.
                if (_projectEntity != null) _projectEntity.PropertyChanged -= ProjectEntityPropertyChanged;
                _projectEntity = value;
                Name = DisplayName = ProjectEntity.ProjectNameDesc;
                RaisePropertyChanged("ProjectEntity");
                // Subscribing after the name copy lets later ProjectNameDesc changes flow through
                // ProjectEntityPropertyChanged.
                _projectEntity.PropertyChanged += ProjectEntityPropertyChanged;
            }
        }

        private void ProjectEntityPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "ProjectNameDesc")
            {
                Name = ProjectEntity.ProjectNameDesc;
                DisplayName = Name;
            }

        }

        public override bool IsNew => ProjectEntity.IsNew;
    }
}
