/*
 * Wraps one VerifListItems data row as an editable, bindable entity. The constructor and Cancel
 * copy the row's columns into properties through Update, which also looks up the activity
 * description in the REF_VerifListItems reference table. Commit writes the properties back to the
 * row and saves it through a VerifListItemsTableAdapter. Every notifying setter also marks the
 * entity dirty, so each load step must clear the flag afterwards. Choosing an activity switches
 * which of the two visibility properties is shown, and IsValid checks the two required choices.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using DRABELIO.database;
using DRABELIO.database.DRABELIODataSetTableAdapters;
using DRABELIO.database.DRABELIORefDatasetTableAdapters;

namespace DRABELIO.Projects.Entities
{
    /// <summary>
    /// IComparable orders entities by the row's ItemID; see CompareTo.
    /// </summary>
    public class FileVerificationListEntity : IDrabelioEntity, INotifyPropertyChanged, IComparable
    {
        private static readonly log4net.ILog Log = log4net.LogManager.GetLogger(typeof(FileVerificationListEntity));
        private bool _isDirty;
        private bool _isValid;
        private int _reportId;
        private bool _isSelected;
        private string _fileName;
        private string _dataFileTypeCode;
        private string _state = "WA";
        private int _itemId;
        private string _activity;
        private Visibility _activityVisibility;
        private string _otherActivity;
        /// <summary>
        /// Starts Hidden, but the Activity setter replaces it with Visible or Collapsed as soon as
        /// Update assigns an activity.
        /// </summary>
        private Visibility _otherActivityVisibility = Visibility.Hidden;
        private DRABELIODataSet.VerifListItemsRow _verifListItemsRow;

        /// <summary>
        /// FileTypes is set before Update because Update matches the row's format code against it.
        /// </summary>
        public FileVerificationListEntity(DRABELIODataSet.VerifListItemsRow verifListItemsRow, IEnumerable<string> fileTypes)
        {
            _verifListItemsRow = verifListItemsRow;
            FileTypes = fileTypes;
            Update();
            // A row already saved counts as valid without a check, while a new row is checked on
            // the first read of IsValid.
            _isValid = !IsNew;
            // Cleared because every setter Update called has marked the entity dirty.
            _isDirty = false;
        }

        private void Update()
        {
            REF_VerifListItemsTableAdapter activityTableAdapter = null;
            try
            {
                try
                {
                    activityTableAdapter = new REF_VerifListItemsTableAdapter();
                    // A null ItemID becomes 0, so the reference lookup below is skipped.
                    ItemId = _verifListItemsRow.IsItemIDNull() ? 0 : _verifListItemsRow.ItemID;
                    // An ItemId of 0 means no activity has been chosen, and an id with no activity
                    // shows the placeholder too. If the lookup throws, the error is logged and every
                    // field after it keeps its previous value.
                    var activityRow = ItemId == 0 ? null : activityTableAdapter.GetData().FindByItemID(ItemId);
                    Activity = activityRow == null ? "Please Select" : activityRow.Description;
                    FileName = _verifListItemsRow.IsFileNameDescNull() ? string.Empty : _verifListItemsRow.FileNameDesc;
                    if(!_verifListItemsRow.IsFileFormatCodeNull())
                    {
                        // The match ignores case, and the list's own spelling is kept: a row code
                        // "csv" with "CSV" in FileTypes gives "CSV".
                        string matchedFileType = FileTypes.FirstOrDefault(p => p.ToUpper() == (_verifListItemsRow.FileFormatCode.ToUpper()));
                        if (matchedFileType != null)
                        {
                            DataFileTypeCode = matchedFileType;    
                        }
                        else
                        {
                            // An unknown code falls back to the same placeholder as a missing one,
                            // which IsValid rejects.
                            DataFileTypeCode = "Please Select";
                        }
                    }
                    else
                    {
                        DataFileTypeCode = "Please Select";                        
                    }                    
                    // Loaded after Activity, because the Activity setter blanks this text whenever
                    // the description lacks "OTHER".
                    OtherAcitivity = _verifListItemsRow.ItemOther;
                    // A null IsNew column counts as a new, unsaved item.
                    IsNew = _verifListItemsRow.IsIsNewNull() ? true : _verifListItemsRow.IsNew;
                    // Written to the field directly, so the report id raises no change event.
                    _reportId = _verifListItemsRow.ReportId;
                }
                catch (Exception ex)
                {
                    Log.Error(ex.Message, ex);
                }
            }
            finally
            {
                if (activityTableAdapter != null)
                {
                    activityTableAdapter.Dispose();
                }
            }
        }

        /// <summary>
        /// Copies the properties into the row, saves it, and returns true; it returns false if any
        /// step throws.
        /// </summary>
        public bool Commit()
        {
            bool committed = false;
            VerifListItemsTableAdapter verifListitemsAdapter = null;
            try
            {
                try
                {
                    _verifListItemsRow.ItemOther = OtherAcitivity;
                    _verifListItemsRow.ItemID = ItemId;
                    _verifListItemsRow["FileNameDesc"] = FileName;
                    // The match is exact here, unlike in Update. The "Please Select" placeholder
                    // finds nothing, so the row keeps its previous format code.
                    string datafileType = FileTypes.FirstOrDefault(p => p == DataFileTypeCode);
                    if (datafileType != null)
                    {
                        _verifListItemsRow.FileFormatCode = datafileType;
                    }
                    verifListitemsAdapter = new VerifListItemsTableAdapter();
                    // Cleared before the save so that the stored row no longer reads as new.
                    _verifListItemsRow.IsNew = false;
                    verifListitemsAdapter.Update(_verifListItemsRow);
                    // Raising the IsValid change marks the entity dirty, which is why _isDirty is
                    // reset two lines below.
                    IsValid = true;
                    IsNew = false;
                    _isDirty = false;
                    committed = true;
                }
                catch (Exception ex)
                {
                    // The row goes back to its last saved values, so Cancel reloads those and
                    // not the edits that failed to save.
                    _verifListItemsRow.RejectChanges();
                    Log.Error(ex.Message,ex);
                }
            }
            finally
            {
                if (verifListitemsAdapter != null)
                {
                    verifListitemsAdapter.Dispose();
                }
            }
            return committed;
        }

        /// <summary>
        /// Reloads every property from the row and so discards edits since the last Commit. It
        /// always returns true.
        /// </summary>
        public bool Cancel()
        {
            Update();
            // Needed because Update's setters have marked the entity dirty again.
            _isDirty = false;
            return true;
        }

        public int FileVerificationId
        {
            get
            {
                return _verifListItemsRow.VerifListItemID;
                    
            }
        }

        public bool IsChekced { get; set; }
        
        /// <summary>
        /// Raises PropertyChanged itself instead of calling NotifyPropertyChanged, so selecting an
        /// item does not mark it dirty.
        /// </summary>
        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                if (value != _isSelected)
                {
                    _isSelected = value;
                    if (PropertyChanged != null)
                        PropertyChanged(this, new PropertyChangedEventArgs("IsSelected"));
                }
            }
        }
        /// <summary>
        /// A plain property with no change event. Update and Commit set it.
        /// </summary>
        public bool IsNew { get; set; }
        public IEnumerable<string> FileTypes { get; set; }

        public int ItemId
        {
            get { return _itemId; }
            set
            {
                if (value != _itemId)
                {
                    _itemId = value;
                    NotifyPropertyChanged("ItemId");
                }
            }
        }

        public Visibility OtherAcitivityVisibility
        {
            get { return _otherActivityVisibility; }
            set
            {
                if (value != _otherActivityVisibility)
                {
                    _otherActivityVisibility = value;
                    NotifyPropertyChanged("OtherAcitivityVisibility");
                }
            }
        }

        public string OtherAcitivity
        {
            get { return _otherActivity; }
            set
            {
                if (value != _otherActivity)
                {
                    _otherActivity = value;
                    NotifyPropertyChanged("OtherAcitivity");
                }
            }
        }

        public Visibility ActivityVisibility
        {
            get { return _activityVisibility; }
            set
            {
                if (value != _activityVisibility)
                {
                    _activityVisibility = value;
                    NotifyPropertyChanged("ActivityVisibility");
                }
            }
        }

        public string Activity
        {
            get { return _activity; }
            set
            {
                if (value != _activity)
                {
                    _activity = value;
                    NotifyPropertyChanged("Activity");
                    // Any description containing "other" in any case, such as "Other - describe",
                    // shows the free-text field and collapses the activity display.
                    if (_activity != null && _activity.ToUpper().Contains("OTHER"))
                    {
                        OtherAcitivityVisibility = Visibility.Visible;
                        ActivityVisibility = Visibility.Collapsed;
                    }
                    else
                    {
                        OtherAcitivityVisibility = Visibility.Collapsed;
                        ActivityVisibility = Visibility.Visible;
                        // Moving to a non-other activity discards the typed text.
                        OtherAcitivity = string.Empty;
                    }
                }
            }
        }

        public string DataFileTypeCode
        {
            get { return _dataFileTypeCode; }
            set
            {
                if (_dataFileTypeCode != value)
                {
                    _dataFileTypeCode = value;
                    NotifyPropertyChanged("DataFileTypeCode");
                }
            }
        }

        public int ReportId
        {
            get { return _reportId; }
            set
            {
                // Returns early when the value is unchanged, so no event fires and the entity
                // stays clean.
                if (_reportId == value)
                    return;
                _reportId = value;
                NotifyPropertyChanged("ReportId");
            }
        }

        public string FileName
        {
            get { return _fileName; }
            set
            {
                if (_fileName != value)
                {
                    _fileName = value;
                    NotifyPropertyChanged("FileName");
                }
            }
        }

        /// <summary>
        /// A plain flag with no change event, so the IsDirty = true in NotifyPropertyChanged cannot
        /// trigger another notification.
        /// </summary>
        public bool IsDirty
        {
            get { return _isDirty; }
            set
            {
                if (value != _isDirty)
                {
                    _isDirty = value;
                }
            }
        }

        public bool IsValid
        {
            get
            {
                // The result is cached once valid and clean; any notified edit sets dirty and
                // forces a re-check. Example: Activity "Please Select" gives false.
                if (!_isValid || _isDirty)
                {
                    // Both choices must be non-empty and must not be the "Please Select"
                    // placeholder that Update uses for a missing value.
                    _isValid = !string.IsNullOrEmpty(Activity) && Activity != "Please Select" &&
                               !string.IsNullOrEmpty(DataFileTypeCode) && DataFileTypeCode != "Please Select";
                }
                return _isValid;
            }
            set{

                // Setting a new value notifies, which marks the entity dirty, so the next read
                // recomputes and may override the value set here.
                if (value != _isValid)
                {
                    _isValid = value;
                    NotifyPropertyChanged("IsValid");
                }
            }

        }

        #region Implementation of INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Every notified change, including the loading done by Update, sets the dirty flag even
        /// when nothing is listening.
        /// </summary>
        protected void NotifyPropertyChanged(String sProp)
        {

            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(sProp));
            IsDirty = true;
        }
        #endregion

        /// <summary>
        /// Returns a negative, zero or positive value, as Int32.CompareTo does.
        /// </summary>
        public int CompareTo(object obj)
        {
            int result = 0;

            // Entities sort by the row's ItemID, a null one counting as 0 as in Update. A null
            // argument, or one of any other type, throws ArgumentException.
            if (obj is FileVerificationListEntity)
            {
                FileVerificationListEntity other = obj as FileVerificationListEntity;
                // Example: an entity with ItemID 5 against one with a null ItemID compares 5 with
                // 0 and returns 1.
                result = (_verifListItemsRow.IsItemIDNull() ? 0 : _verifListItemsRow.ItemID)
                    .CompareTo(other._verifListItemsRow.IsItemIDNull() ? 0 : other._verifListItemsRow.ItemID);
            }
            else
            {
                throw new ArgumentException("Object is not a name FileVerificationListEntity");
            }

            return result;
        }
    }

}
