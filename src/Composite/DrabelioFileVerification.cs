/*
 * Presents one report file verification as a leaf node of the project tree and passes the node's
 * Commit, Cancel, IsDirty and IsValid straight to the wrapped ReportFileVerificationEntity. The
 * node's Name and DisplayName follow the entity's FileName, both when the node is built and after
 * later renames through the entity's PropertyChanged event.
 */
using System.ComponentModel;
using DRABELIO.enums;
using DRABELIO.Projects;
using DRABELIO.Projects.Entities;

namespace DRABELIO.Composite
{
    /// <summary>
    /// This class is ProjectItemsComposite presentation of file verification
    /// </summary>
    public class DrabelioFileVerification : ProjectItemsComposite
    {
        public DrabelioFileVerification(ReportEntity report, ReportFileVerificationEntity reportFileVerificationEntity)
        {
            ReportEntity = report;
            ReportFileVerificationEntity = reportFileVerificationEntity;
            // Both names start from the entity's file name; the PropertyChanged handler keeps them
            // in step afterwards.
            Name = DisplayName = ReportFileVerificationEntity.FileName;
            Children = null;
            DialogType = DrabelioDialogTypes.FileVerificationList;
            Icon = "pack://application:,,,/DRABELIO;component/Resources/Graphics/TreeItems/FileVerification.PNG";
            // Subscribing here is what makes later renames of the entity rename this node.
            reportFileVerificationEntity.PropertyChanged += reportFileVerificationEntity_PropertyChanged;
        }

        void reportFileVerificationEntity_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Changes to any other property leave the node's name as it is.
            if (e.PropertyName == "FileName")
            {
                Name = DisplayName = ReportFileVerificationEntity.FileName;
            }
        }

        public override bool Commit()
        {
            return ReportFileVerificationEntity.Commit();
        }

        /// <summary>
        /// This property is report  table class instance.
        /// </summary>
        public ReportEntity ReportEntity { get; set; }

        public override bool IsDirty => ReportFileVerificationEntity.IsDirty;

        public override bool IsValid => ReportFileVerificationEntity.IsValid;

        public WpfFileVerificationListing WpfFileVerificationListing { get; set; }

        /// <summary>
        /// ReportId fills both the second and third arguments, so the key depends only on the
        /// report's project and report ids and the dialog type, not on which file verification this
        /// node holds.
        /// </summary>
        public override long Key => MainWindow.CreateKey(ReportEntity.ProjectId, ReportEntity.ReportId, ReportEntity.ReportId, DialogType);

        /// <summary>
        /// This node always reports itself as not new, whatever the entity's own state.
        /// </summary>
        public override bool IsNew => false;

        public override bool Cancel()
        {
            return ReportFileVerificationEntity.Cancel();
        }

        /// <summary>
        /// This property is file verification data table to load information.
        /// </summary>
        public ReportFileVerificationEntity ReportFileVerificationEntity { get; set; }
    }
}
