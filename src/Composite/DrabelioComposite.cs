/*
 * Base for items shown in a bindable view: it holds a display name and a selection flag and raises
 * PropertyChanged only when either one really changes, so bound views update without redundant
 * notifications. Derived types call RaisePropertyChanged for their own properties.
 */
using System;
using System.Linq;
using System.ComponentModel;
using System.Windows;
using System.IO;
namespace DRABELIO.Composite
{
    public abstract class DrabelioComposite : INotifyPropertyChanged
    {
        #region PropertyChanged Events

        // - - - propertyChanged Event
        public event PropertyChangedEventHandler PropertyChanged;
        
        /// <summary>
        /// Does nothing when no handler is attached.
        /// </summary>
        protected void RaisePropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion  //PropertyChanged Events

        #region Properties
        // - - - DisplayName string
        private string _displayName;
        public string DisplayName
        {
            get
            { return this._displayName; }
            set
            {
                // A value containing ".TXT" in any letter case is treated as a file path: the
                // directory and last extension are dropped, so "C:\data\Site.txt" becomes "Site",
                // and the change test compares the stripped name.
                if (value.ToUpper().Contains(".TXT"))
                {
                    string nameWithoutExtension = Path.GetFileNameWithoutExtension(value);
                    if (this._displayName != nameWithoutExtension)
                    {
                        this._displayName = nameWithoutExtension;
                        this.RaisePropertyChanged("DisplayName");
                    }
                }
                else
                {
                    if (this._displayName != value)
                    {
                        this._displayName = value;
                        this.RaisePropertyChanged("DisplayName");
                    }
                }
            }
            
        }
        
        private bool _isSelected;
        /// <summary>
        /// Bound selection state; setting the same value again raises no event.
        /// </summary>
        public bool IsSelected
        { 
            get
            { return this._isSelected; }
            set
            {
                if(this._isSelected != value)
                {
                    this._isSelected = value;
                    this.RaisePropertyChanged("IsSelected");
                }
            }
            
        }
#endregion  //Properties
    }
}
