using System;
using System.ComponentModel;
using System.Linq.Expressions;

namespace FolderPickerLib
{
    /// <summary>
    /// Base of the folder tree items: raises PropertyChanged with the name of the property the
    /// expression reads, e.g. NotifyPropertyChanged(() => Name).
    /// </summary>
    public class NotifiableObject : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public void NotifyPropertyChanged<TProperty>(Expression<Func<TProperty>> property)
        {
            var body = property.Body as UnaryExpression;
            var member = (body != null ? body.Operand : property.Body) as MemberExpression;
            if (member != null && PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(member.Member.Name));
            }
        }
    }
}
