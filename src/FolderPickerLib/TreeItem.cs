/*
 * A node of a folder tree that builds a file-system path by walking its parent links. Name, Parent
 * and Childs raise change notifications when set, while IsFullyLoaded does not.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq.Expressions;
using System.IO;

namespace FolderPickerLib
{
    public class TreeItem : NotifiableObject
    {
        private string name;
        private TreeItem parent;
        private ObservableCollection<TreeItem> childs;

        public bool IsFullyLoaded { get; set; }

        public string Name
        {
            get { return name; }
            set
            {
                name = value;
                NotifyPropertyChanged(() => Name);
            }
        }

        public TreeItem Parent
        {
            get { return parent; }
            set
            {
                parent = value;
                NotifyPropertyChanged(() => Parent);
            }
        }

        public ObservableCollection<TreeItem> Childs
        {
            get { return childs; }
            set
            {
                childs = value;
                NotifyPropertyChanged(() => Childs);
            }
        }

        public TreeItem(string name, TreeItem parent)
        {
            Name = name;
            IsFullyLoaded = false;
            Parent = parent;
            Childs = new ObservableCollection<TreeItem>();
        }

        public string GetFullPath()
        {
            Stack<string> nameStack = new Stack<string>();
            TreeItem item = this;

            // The loop stops at the node with no parent, so the root's own name never enters the
            // path. For a tree of root, then drive C:\, then folder Windows, calling this on
            // Windows pushes Windows and then C:\, and the pops below give Path.Combine of C:\ and
            // Windows, which is C:\Windows.
            while (item.Parent != null)
            {
                nameStack.Push(item.Name);
                item = item.Parent;
            }

            // When called on the root itself the stack is empty, and Pop throws
            // InvalidOperationException.
            string fullPath = nameStack.Pop();

            while (nameStack.Count > 0)
            {
                fullPath = Path.Combine(fullPath, nameStack.Pop());
            }

            return fullPath;
        }
    }
}
