/*
 * A folder-tree node for a drive, carrying its DriveType alongside the name and parent.
 */
using System.IO;

namespace FolderPickerLib
{
    public class DriveTreeItem : TreeItem
    {
        public DriveType DriveType { get; set; }

        public DriveTreeItem(string name, DriveType driveType, TreeItem parent)
            : base(name, parent)
        {
            DriveType = driveType;
        }
    }
}
