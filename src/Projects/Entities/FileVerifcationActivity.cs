/*
 * Bindable record for one verification activity, identified by an item id and carrying activity
 * text, a category and a selection flag; each settable property raises PropertyChanged only when
 * its value actually changes.
 */
using System.ComponentModel;

namespace DRABELIO.Projects.Entities
{
    public class FileVerifcationActivity : INotifyPropertyChanged
    {
        /// <summary>
        /// Text fields start empty rather than null, so bindings and string comparisons see ""
        /// until assigned.
        /// </summary>
        private string _activity = string.Empty;
        private string _category = string.Empty;
        private bool _isSelected;

        #region Constructors

        /// <summary>
        /// Only this constructor assigns the id; ItemId has a private setter.
        /// </summary>
        public FileVerifcationActivity(int itemId)
        {
            ItemId = itemId;
        }

        #endregion

        #region Properties

        public string Activity
        {
            get { return _activity; }
            set
            {
                // Equal values are ignored, so reassigning the same text raises no event.
                if (value != _activity)
                {
                    _activity = value;
                    RaisePropertyChanged("Activity");
                }
            }
        }

        public string Category
        {
            get { return _category; }
            set
            {
                if (value != _category)
                {
                    _category = value;
                    RaisePropertyChanged("Category");
                }
            }
        }

        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                if (value != _isSelected)
                {
                    _isSelected = value;
                    RaisePropertyChanged("IsSelected");
                }
            }
        }

        public int ItemId { get; private set; }
        #endregion

        #region INotifyPropertyChanged Implementation

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Skips raising when nobody is subscribed.
        /// </summary>
        protected void RaisePropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion
    }
}
