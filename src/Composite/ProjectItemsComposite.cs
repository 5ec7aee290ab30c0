using System.ComponentModel;
using DRABELIO.enums;

namespace DRABELIO.Composite
{
    /// <summary>
    /// Base of every node of the project tree. Each node answers for its own key, state, commit and
    /// cancel; Children is null for a leaf.
    /// </summary>
    public abstract class ProjectItemsComposite : DrabelioComposite
    {
        private bool _isExpanded;

        public string Name { get; set; }

        /// <summary>
        /// Pack URI of the node's tree icon.
        /// </summary>
        public string Icon { get; set; }

        public DrabelioDialogTypes DialogType { get; set; }

        public BindingList<ProjectItemsComposite> Children { get; set; }

        /// <summary>
        /// The tree binds this two-way, so a change from code opens or closes the branch.
        /// </summary>
        public bool IsExpanded
        {
            get { return _isExpanded; }
            set
            {
                if (_isExpanded != value)
                {
                    _isExpanded = value;
                    RaisePropertyChanged("IsExpanded");
                }
            }
        }

        /// <summary>
        /// Identifies the node's dialog in MainWindow's cache (MainWindow.CreateKey).
        /// </summary>
        public abstract long Key { get; }

        public abstract bool IsDirty { get; }

        public abstract bool IsValid { get; }

        public abstract bool IsNew { get; }

        public abstract bool Commit();

        public abstract bool Cancel();

        /// <summary>
        /// Lists that show nodes without a template (the selection dialogs) show the display name.
        /// </summary>
        public override string ToString()
        {
            return DisplayName;
        }
    }
}
