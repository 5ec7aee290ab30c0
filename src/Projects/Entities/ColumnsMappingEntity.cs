/*
 * Holds one source column's mapping for a WPF grid: its name, sample values, chosen type and
 * units, accuracy, assay details, and the brushes and visibilities that drive its editors. Setting
 * ColumnType or ColumnUnits works out which extra fields show and whether the matching border
 * turns red for a missing value. Each of those changes raises its own PropertyChanged. Every
 * notification raised marks the entity dirty. The IEditableObject methods take, restore or drop a
 * snapshot of the values around an edit, and each one resets that flag. Entities sort by
 * ColumnName, and two static lists of codes are shared by all instances.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using DRABELIO.Utils;

namespace DRABELIO.Projects.Entities
{
    public class ColumnsMappingEntity : INotifyPropertyChanged, IComparable, IEditableObject
    {
        /// <summary>
        /// Counter shared by every instance created in the process. Each constructor call raises it
        /// by one, so the first entity gets Identity 1, the next gets 2, and so on.
        /// </summary>
        private static int _identity;


        /// <summary>
        /// BeginEdit builds its snapshot with this constructor too, so the snapshot also takes a
        /// number. With the counter at 4, an edit creates the snapshot as number 5, and the next
        /// new entity gets 6.
        /// </summary>
        public ColumnsMappingEntity()
        {
            _identity += 1;
            Identity = _identity;
        }

        public bool IsNew { get; set; }
        public int Identity { get; set; }
        public int SortOrder { get; set; }

        private string _columnName;
        private string _sampleValues;
        private string _columnType;
        private string _columnUnits;
        private double _accuracy;
        private string _accuracyValue;
        private string _otherTypeInfo;
        private string _otherUnitsInfo;
        /// <summary>
        /// Snapshot taken by BeginEdit. Null means no edit is in progress, and both EndEdit and
        /// CancelEdit set it back to null.
        /// </summary>
        private ColumnsMappingEntity _cache;
        /// <summary>
        /// The extra type and unit fields start hidden. AccuracyVisibility starts at the enum's
        /// default, Visible, so accuracy shows until a units value hides it.
        /// </summary>
        private Visibility _otherUnitsVisibility = Visibility.Hidden;
        private Visibility _otherTypeVisibility = Visibility.Hidden;
        private Visibility _accuracyVisibility;
        private Brush _columnTypeColor = Brushes.Black;
        private Brush _otherColumnTypeColor = Brushes.Black;
        private string _assayDesc;
        private string _lowerDetectLimitNum;
        private string _upperDetectLimitNum;
        private bool _preferredFlag;
        private string _assayCompany;
        /// <summary>
        /// Both borders start red because a new mapping has neither a type nor units. The
        /// ColumnType and ColumnUnits setters turn them black once a non-empty value is set.
        /// </summary>
        private Brush _columnTypeBorder=Brushes.Red;
        private Brush _columnUnitesBorder=Brushes.Red;

        /// <summary>
        /// Set by NotifyPropertyChanged only while something listens to PropertyChanged, and
        /// cleared by each IEditableObject method.
        /// </summary>
        public bool IsDirty { get; set; }

        /// <summary>
        /// Brushes are compared by reference, so assigning an equal but distinct brush object still
        /// raises a notification.
        /// </summary>
        public Brush ColumnTypeBorder
        {
            get { return _columnTypeBorder; }
            set
            {
                if (value != _columnTypeBorder)
                {
                    _columnTypeBorder = value;
                    NotifyPropertyChanged("ColumnTypeBorder");
                }
            }
        }
        public Brush ColumnUnitesBorder
        {
            get { return _columnUnitesBorder; }
            set
            {
                if (value != _columnUnitesBorder)
                {
                    _columnUnitesBorder = value;
                    NotifyPropertyChanged("ColumnUnitesBorder");
                }
            }
        }
        public Brush ColumnTypeColor
        {
            get { return _columnTypeColor; }
            set
            {
                if (value != _columnTypeColor)
                {
                    _columnTypeColor = value;
                    NotifyPropertyChanged("ColumnTypeColor");
                }
            }
        }
        public Brush OtherColumnTypeColor
        {
            get { return _otherColumnTypeColor; }
            set
            {
                if (value != _otherColumnTypeColor)
                {
                    _otherColumnTypeColor = value;
                    NotifyPropertyChanged("OtherColumnTypeColor");
                }
            }
        }
        public string ColumnName
        {
            get { return _columnName; }
            set
            {
                if (value != _columnName)
                {

                    _columnName = value;
                    NotifyPropertyChanged("ColumnName");

                }
            }
        }
        public string SampleValues
        {
            get { return _sampleValues; }
            set
            {
                if (value != _sampleValues)
                {

                    _sampleValues = value;
                    NotifyPropertyChanged("SampleValues");

                }
            }
        }
        public string ColumnType
        {
            get
            {
                return _columnType;
            }
            set
            {
                if (value != _columnType)
                {
                    _columnType = value;
                    NotifyPropertyChanged("ColumnType");

                    // Case-insensitive substring match, so any type containing "other" shows the
                    // extra field. A null value counts as empty.
                    if (!string.IsNullOrEmpty(value) && value.ToUpper().Contains("OTHER"))
                    {
                        OtherTypeInfoVisibilty = Visibility.Visible;
                        // Seeds the free-text type with the current column name and overwrites any
                        // earlier OtherTypeInfo. If ColumnName is set after ColumnType, this copy
                        // is not refreshed.
                        OtherTypeInfo = ColumnName;
                    }
                    else
                    {
                        // Collapsed rather than the Hidden start value, so once a non-other type
                        // is chosen the field stops taking up layout space.
                        OtherTypeInfoVisibilty = Visibility.Collapsed;
                    }
                    // The border checks the stored value. For example, setting "" gives red and
                    // setting "Gold" gives black.
                    ColumnTypeBorder = string.IsNullOrEmpty(_columnType) ? Brushes.Red : Brushes.Black;
                }
            }
        }
        public string ColumnUnits
        {
            get
            {
                return _columnUnits;
            }
            set
            {
                if (value != _columnUnits)
                {
                    _columnUnits = value;
                    NotifyPropertyChanged("ColumnUnits");
                    // Same substring rule as ColumnType, and a null value counts as empty here too.
                    // Accuracy is hidden for units containing "NA" or "OTHER" anywhere, so "na"
                    // and "Other ppm" both hide it.
                    OtherUnitsInfoVisibility = (!string.IsNullOrEmpty(value) && value.ToUpper().Contains("OTHER")) ? Visibility.Visible : Visibility.Collapsed;
                    AccuracyVisibility = (!string.IsNullOrEmpty(value) && (value.ToUpper().Contains("NA") || value.ToUpper().Contains("OTHER"))) ? Visibility.Hidden : Visibility.Visible;
                    // Uses the same empty-or-null rule as ColumnTypeBorder.
                    ColumnUnitesBorder = string.IsNullOrEmpty(_columnUnits) ? Brushes.Red : Brushes.Black;
                }
            }
        }
        /// <summary>
        /// Accuracy is a number, while AccuracyValue below is free text. Neither setter converts or
        /// updates the other.
        /// </summary>
        public double Accuracy
        {
            get
            {
                return _accuracy;
            }
            set
            {
                if (value != _accuracy)
                {
                    _accuracy = value;
                    NotifyPropertyChanged("Accuracy");
                }
            }
        }
        public Visibility AccuracyVisibility
        {
            get { return _accuracyVisibility; }
            set
            {
                if (value != _accuracyVisibility)
                {
                    _accuracyVisibility = value;
                    NotifyPropertyChanged("AccuracyVisibility");
                }
            }
        }
        public string AccuracyValue
        {
            get
            {
                return _accuracyValue;
            }
            set
            {
                if (value != _accuracyValue)
                {
                    _accuracyValue = value;
                    NotifyPropertyChanged("AccuracyValue");
                }
            }
        }

        public Visibility OtherTypeInfoVisibilty
        {
            get { return _otherTypeVisibility; }
            set
            {
                if (value != _otherTypeVisibility)
                {
                    _otherTypeVisibility = value;
                    NotifyPropertyChanged("OtherTypeInfoVisibilty");
                }
            }
        }

        public string OtherTypeInfo
        {
            get { return _otherTypeInfo; }
            set
            {
                if (value != _otherTypeInfo)
                {
                    _otherTypeInfo = value;
                    NotifyPropertyChanged("OtherTypeInfo");
                }
            }
        }

        public Visibility OtherUnitsInfoVisibility
        {
            get { return _otherUnitsVisibility; }
            set
            {
                if (value != _otherUnitsVisibility)
                {
                    _otherUnitsVisibility = value;
                    NotifyPropertyChanged("OtherUnitsInfoVisibility");
                }
            }
        }
        public string OtherUnitsInfo
        {
            get { return _otherUnitsInfo; }
            set
            {
                if (value != _otherUnitsInfo)
                {
                    _otherUnitsInfo = value;
                    NotifyPropertyChanged("OtherUnitsInfo");
                }
            }
        }
        public string AssayDesc
        {
            get { return _assayDesc; }
            set
            {
                if (_assayDesc != value)
                {
                    _assayDesc = value;
                    NotifyPropertyChanged("AssayDesc");
                }
            }
        }
        public string LowerDetectLimitNum
        {
            get { return _lowerDetectLimitNum; }
            set
            {
                if (_lowerDetectLimitNum != value)
                {
                    _lowerDetectLimitNum = value;
                    NotifyPropertyChanged("LowerDetectLimitNum");
                }
            }
        }
        public string UpperDetectLimitNum
        {
            get { return _upperDetectLimitNum; }
            set
            {
                if (_upperDetectLimitNum != value)
                {
                    _upperDetectLimitNum = value;
                    NotifyPropertyChanged("UpperDetectLimitNum");
                }
            }
        }
        public bool PreferredFlag
        {
            get { return _preferredFlag; }
            set
            {
                if (_preferredFlag != value)
                {
                    _preferredFlag = value;
                    NotifyPropertyChanged("PreferredFlag");
                }
            }
        }
        public string AssayCompany
        {
            get { return _assayCompany; }
            set
            {
                if (_assayCompany != value)
                {
                    _assayCompany = value;
                    NotifyPropertyChanged("AssayCompany");
                }
            }
        }

        /// <summary>
        /// Static, so one list is shared by all entities, and it stays null until some code assigns
        /// it.
        /// </summary>
        public static ObservableCollection<string> UnitCodes { get; set; }

        public static ObservableCollection<string> DataColumnsCodes { get; set; }

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises the event and marks the entity dirty only when a handler is attached. An entity
        /// with no subscribers changes its values without ever becoming dirty.
        /// </summary>
        protected void NotifyPropertyChanged(string sProp)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(sProp));
                IsDirty = true;
            }
        }
        #endregion
        #region IComparable Members

        /// <summary>
        /// Orders by ColumnName using string comparison. A null or non-entity argument fails the is
        /// test and throws ArgumentException. This entity's ColumnName must be non-null, while a
        /// null ColumnName on the other entity sorts before this one.
        /// </summary>
        public int CompareTo(Object obj)
        {
            int returnValue = 0;

            if (obj is ColumnsMappingEntity)
            {
                ColumnsMappingEntity colEnt = obj as ColumnsMappingEntity;

                returnValue = ColumnName.CompareTo(colEnt.ColumnName);

            }
            else
            {
                throw new ArgumentException("Object is not a Column Mapping entity");
            }
            return returnValue;
        }

        #endregion
        #region IEditableObject
        /// <summary>
        /// Snapshots the current values so CancelEdit can restore them. IsDirty is then cleared so
        /// it reflects only changes made during this edit. A BeginEdit during an edit that has not
        /// ended does nothing, so the first snapshot is kept.
        /// </summary>
        public void BeginEdit()
        {
            if (_cache != null) return;
            _cache = new ColumnsMappingEntity();
            DrabelioCommonUtils.CopyObject<ColumnsMappingEntity>(this, ref _cache);
            IsDirty = false;
        }

        /// <summary>
        /// Copies the snapshot back onto this instance and drops it, so the next BeginEdit takes a
        /// fresh one. IsDirty is cleared afterwards, even when no edit was in progress, so the
        /// entity ends clean whatever notifications the restore raised.
        /// </summary>
        public void CancelEdit()
        {
            if (_cache != null)
            {
                var target = this;
                DrabelioCommonUtils.CopyObject<ColumnsMappingEntity>(_cache, ref  target);
                _cache = null;
            }
            IsDirty = false;

        }

        /// <summary>
        /// Keeps the edited values and drops the snapshot. Clearing IsDirty means changes made
        /// during the edit no longer show as dirty.
        /// </summary>
        public void EndEdit()
        {
            _cache = null;
            IsDirty = false;
        }
        #endregion
    }
}
