using System.ComponentModel;

namespace DRABELIO.Commons
{
    /// <summary>
    /// A name with its value; both raise their change, so a binding follows the pair while the
    /// instance stays the same.
    /// </summary>
    public class NameValuePair<T> : INotifyPropertyChanged
    {
        private string _name;
        private T _value;

        public NameValuePair(string name, T value)
        {
            _name = name;
            _value = value;
        }

        public string Name
        {
            get { return _name; }
            set
            {
                _name = value;
                NotifyPropertyChanged("Name");
            }
        }

        public T Value
        {
            get { return _value; }
            set
            {
                _value = value;
                NotifyPropertyChanged("Value");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void NotifyPropertyChanged(string sProp)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(sProp));
        }
    }
}
