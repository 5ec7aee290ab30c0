/*
 * Wraps one Assays data row as an editable, bindable entity for a WPF view. The constructor copies
 * the row's nullable columns into string fields through Update, each property setter raises
 * PropertyChanged and marks the entity dirty, Commit writes the fields back to the row and saves
 * it through a table adapter, and Cancel reloads the fields from the row. A static table of assay
 * type codes is loaded on the first Update and shared by all instances; AssayTypecodeDescription
 * reads from it. Construction must run Update before clearing IsDirty, because Update's own
 * assignments go through the setters.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows;
using log4net;
using DRABELIO.database;
using DRABELIO.database.DRABELIODataSetTableAdapters;
using DRABELIO.enums;

namespace DRABELIO.Projects.Entities
{
    public class AssaysEntity : IDrabelioEntity, INotifyPropertyChanged, IComparable
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(AssaysEntity));
        /// <summary>
        /// The row holds the stored values; the string fields are edit copies that reach the row
        /// only in Commit.
        /// </summary>
        private readonly DRABELIODataSet.AssaysRow _assaysRow;

        private string _assayTypeCode;
        private string _assayTypeOther;
        private string _assayCompanyDesc;
        private string _assayCompanySpecificDesc;
        private string _assayCompanyCode;
        private string _assayCode;

        /// <summary>
        /// Static and shared by every instance; it is filled only while null, so it is loaded once
        /// and not refreshed by this class.
        /// </summary>
        static DRABELIORefDataset.REF_AssayTypeCodesDataTable _refAssayTypeCodesDataTable = null;

        public AssaysEntity(DRABELIODataSet.AssaysRow assaysRow)
        {
            _assaysRow = assaysRow;
            Update();
            // Update's assignments go through the setters, which set IsDirty, so a freshly loaded
            // entity must be reset to clean here.
            IsDirty = false;
        }

        private void Update()
        {

            // Null columns become empty strings, which is what IsValid's IsNullOrEmpty checks
            // expect. AssayTypeCode is set before AssayCode because a type other than OTH or LS
            // blanks AssayCode; loading AssayCode second keeps the stored code. Since
            // _assayTypeCode starts null, this first assignment always runs the setter and so
            // always sets OtherCodeVisibility.
            AssayTypeCode = _assaysRow.IsAssayTypeCodeNull() ? string.Empty : _assaysRow.AssayTypeCode;
            AssayTypeOther = _assaysRow.IsAssayTypeOtherNull() ? string.Empty : _assaysRow.AssayTypeOther;
            AssayCompanyDesc = _assaysRow.IsAssayCompanyDescNull() ? string.Empty : _assaysRow.AssayCompanyDesc;
            AssayCompanySpecificDesc = _assaysRow.IsAssayCompanySpecificDescNull()
                                           ? string.Empty
                                           : _assaysRow.AssayCompanySpecificDesc;
            AssayCompanyCode = _assaysRow.IsAssayCompanyCodeNull() ? string.Empty : _assaysRow.AssayCompanyCode;
            AssayCode = _assaysRow.IsAssayCodeNull() ? string.Empty : _assaysRow.AssayCode;

            // A null IsNew column counts as new.
            IsNew = _assaysRow.IsIsNewNull() || _assaysRow.IsNew;

            // Update the stuff that shouldn't change
            if (_refAssayTypeCodesDataTable == null)
            {
                using (var assayTypeCodesTableAdapter = new database.DRABELIORefDatasetTableAdapters.REF_AssayTypeCodesTableAdapter())
                {
                    _refAssayTypeCodesDataTable = assayTypeCodesTableAdapter.GetData();
                }
            }
        }

        /// <summary>
        /// Returns true when the row was saved. On an exception it logs the error, returns false
        /// and leaves IsNew, IsDirty and the edited field values unchanged.
        /// </summary>
        public bool Commit()
        {
            AssaysTableAdapter tableAdapter = null;
            var ret = false;
            try
            {
                tableAdapter = new AssaysTableAdapter();
                _assaysRow.AssayTypeCode = AssayTypeCode;
                _assaysRow.AssayTypeOther = AssayTypeOther;
                _assaysRow.AssayCompanyDesc = AssayCompanyDesc;
                _assaysRow.AssayCompanySpecificDesc = AssayCompanySpecificDesc;
                _assaysRow.AssayCompanyCode = AssayCompanyCode;
                _assaysRow.AssayCode = AssayCode;
                // IsNew is false
                _assaysRow.IsNew = false;

                // AcceptChanges after the save makes the just-saved values the row's originals, so
                // a later RejectChanges rolls back only to this point.
                tableAdapter.Update(_assaysRow);
                _assaysRow.AcceptChanges();
                ret = true;

                IsNew = false;
                IsDirty = false;
            }
            catch (Exception ex)
            {
                // The row goes back to its last saved values, so Cancel reloads those and not
                // the edits that failed to save.
                _assaysRow.RejectChanges();
                Log.Error(ex.Message, ex);
            }
            finally
            {
                if (tableAdapter != null) tableAdapter.Dispose();
            }

            return ret;
        }

        /// <summary>
        /// Reloads from the row, discarding unsaved edits. IsDirty is cleared afterwards because
        /// the reload goes through the setters. Always returns true.
        /// </summary>
        public bool Cancel()
        {
            Update();
            IsDirty = false;
            return true;
        }

        public bool IsNew { get; set; }

        public DRABELIORefDataset.REF_AssayTypeCodesDataTable AssayTypeCodes
        {
            get { return _refAssayTypeCodesDataTable; }
        }


        #region UI Presentation Layer data
        /// <summary>
        /// Set by every call to NotifyPropertyChanged and cleared by the constructor, Commit and
        /// Cancel.
        /// </summary>
        public bool IsDirty { get; set; }

        /// <summary>
        /// When the other-code field is shown, AssayCode is required; then the type code and both
        /// company descriptions must be non-empty. AssayTypeOther and AssayCompanyCode are not
        /// checked. Example: type "LS" with an empty AssayCode gives false. The setter ignores its
        /// value.
        /// </summary>
        public bool IsValid
        {
            get {
                var valid = true;
                if (OtherCodeVisibility == Visibility.Visible) valid = !string.IsNullOrEmpty(AssayCode);
                if (valid) valid = !string.IsNullOrEmpty(AssayTypeCode) && !string.IsNullOrEmpty(AssayCompanySpecificDesc) && !string.IsNullOrEmpty(AssayCompanyDesc);
                return valid;
            }
            set
            {
            }
        }

        public bool IsSelected { get; set; }
        /// <summary>
        /// An auto-property that raises no notification; the AssayTypeCode setter assigns it and
        /// then notifies for it.
        /// </summary>
        public Visibility OtherCodeVisibility { get; set; }
        #endregion

        #region Data Layer data

        public int AssayId
        {
            get { return _assaysRow.AssayID; }
        }

        public int TemplateId
        {
            get { return _assaysRow.TemplateID; }
        }

        public DrabelioTemplateTypes TemplateTypeId
        {
            // The stored number is cast without checking that it is a defined DrabelioTemplateTypes
            // value.
            get { return (DrabelioTemplateTypes)_assaysRow.TemplateTypeID; }
        }

        public string AssayTypeCode 
        {
            get { return _assayTypeCode;} 
            set
            {
                if (_assayTypeCode != value)
                {
                    _assayTypeCode = value;
                    NotifyPropertyChanged("AssayTypeCode");
                    // Case-sensitive match: "OTH" or "LS" shows the other-code input, and any
                    // other value, including "oth" or an empty string, hides it and blanks
                    // AssayCode.
                    switch (value)
                    {
                        case "OTH":
                        case "LS":
                            OtherCodeVisibility = Visibility.Visible;
                            break;
                        default:
                            AssayCode = string.Empty;
                            OtherCodeVisibility = Visibility.Hidden;
                            break;
                    }
                    NotifyPropertyChanged("OtherCodeVisibility");
                }
            }
        }

        public string AssayTypecodeDescription
        {
            get
            {
                // Takes the first reference row with an equal code. Its description is used unless
                // the code, upper-cased, contains "OTHER"; with no match or such a code,
                // AssayTypeOther is returned instead. Example: code "OTH" does not contain
                // "OTHER", so a matching reference row's description is returned.
                var refAssayTypeCodesRow = _refAssayTypeCodesDataTable.FirstOrDefault((p) => p.AssayTypeCode == AssayTypeCode);
                if (refAssayTypeCodesRow != null && !refAssayTypeCodesRow.AssayTypeCode.ToUpper().Contains("OTHER"))
                {
                    return refAssayTypeCodesRow.AssayTypeDesc;
                }
                else
                {
                    return AssayTypeOther;
                }
            }
        }
        public string AssayTypeOther
        {
            get { return _assayTypeOther;}
            set
            {
                if (_assayTypeOther != value)
                {
                    _assayTypeOther = value;
                    NotifyPropertyChanged("AssayTypeOther");
                }
            }
        }
        public string AssayCompanyDesc
        {
            get { return _assayCompanyDesc; }
            set
            {
                if (_assayCompanyDesc != value)
                {
                    _assayCompanyDesc = value;
                    NotifyPropertyChanged("AssayCompanyDesc");
                }
            }
        }
        public string AssayCompanySpecificDesc
        {
            get { return _assayCompanySpecificDesc; }
            set
            {
                if (_assayCompanySpecificDesc != value)
                {
                    _assayCompanySpecificDesc = value;
                    NotifyPropertyChanged("AssayCompanySpecificDesc");
                }
            }
        }
        public string AssayCompanyCode
        {
            get { return _assayCompanyCode;}
            set
            {
                if (_assayCompanyCode != value)
                {
                    _assayCompanyCode = value;
                    NotifyPropertyChanged("AssayCompanyCode");
                }
            }
        }
        public string AssayCode
        {
            get { return _assayCode; }
            set
            {
                if (_assayCode != value)
                {
                    _assayCode = value;
                    NotifyPropertyChanged("AssayCode");
                }
            }
        }

        #endregion
        
        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// IsDirty is set whether or not anyone is subscribed, so every value change made through a
        /// setter, including those during Update, marks the entity dirty.
        /// </summary>
        protected void NotifyPropertyChanged(string sProp)
        {
            var propertyChanged = PropertyChanged;
            if (propertyChanged != null)
            {
                propertyChanged(this, new PropertyChangedEventArgs(sProp));
            }
            IsDirty = true;
        }

        #endregion

        #region Implementation of IComparable

        /// <summary>
        /// Orders entities by AssayId. Any argument that is not an AssaysEntity, null included,
        /// throws ArgumentException.
        /// </summary>
        public int CompareTo(object obj)
        {
            var ret = 0;
            if (obj is AssaysEntity)
            {
                var other = obj as AssaysEntity;
                ret = AssayId.CompareTo(other.AssayId);
            }
            else
            {
                throw new ArgumentException("Object is not a name AssaysEntity");
            }
            return ret;
        }
        #endregion
    }
}
