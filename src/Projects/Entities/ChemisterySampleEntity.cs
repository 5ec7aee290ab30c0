/*
 * Wraps one SamplesRow from a typed dataset as an editable, bindable sample. The constructor and
 * Cancel copy the row's columns into backing fields through Update. Each property setter raises
 * PropertyChanged and marks the entity dirty through NotifyPropertyChanged. Commit writes the
 * fields back to the row and saves it through a table adapter. A static table of reference sample
 * type codes is loaded on the first Update that finds it missing and is shared by every instance;
 * it feeds the filtered code list and the description property.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using log4net;
using DRABELIO.database;
using DRABELIO.database.DRABELIODataSetTableAdapters;
using DRABELIO.database.DRABELIORefDatasetTableAdapters;
using DRABELIO.enums;


namespace DRABELIO.Projects.Entities
{
    public class ChemisterySampleEntity : IDrabelioEntity, System.ComponentModel.INotifyPropertyChanged, IComparable
    {
        /// <summary>
        /// Update assigns through the property setters, which set IsDirty to true, so IsDirty must
        /// be reset after Update or a freshly loaded entity would look edited.
        /// </summary>
        public ChemisterySampleEntity(DRABELIODataSet.SamplesRow sampleRow)
        {
            _sampleRow = sampleRow;
            Update();

            IsDirty = false;
            IsSelected = false;
        }

        /// <summary>
        /// Null text columns become empty strings and a null IsNew column becomes true. The
        /// reference table is fetched only while the static field is null; if the fetch throws, the
        /// error is logged and the field stays null, so the next Update tries again.
        /// </summary>
        private void Update()
        {
            SampleTypeCode = _sampleRow.IsSampleTypeCodeNull() ? String.Empty : _sampleRow.SampleTypeCode;
            SampleTypeOther = _sampleRow.IsSampleTypeOtherNull() ? String.Empty : _sampleRow.SampleTypeOther;
            SampleDesc = _sampleRow.IsSampleDescNull() ? String.Empty : _sampleRow.SampleDesc;
            SampleType = _sampleRow.IsSampleTypeNull() ? String.Empty : _sampleRow.SampleType;
            IsNew = _sampleRow.IsIsNewNull() ? true : _sampleRow.IsNew;

            if (_refSampleTypeCodesDataTable == null)
            {
                using (var refSampleTypeCodeAdapter = new REF_SampleTypeCodesTableAdapter())
                {
                    try
                    {
                        _refSampleTypeCodesDataTable = refSampleTypeCodeAdapter.GetData();
                    }
                    catch (Exception ex)
                    {
                        Log.Error(ex.Message, ex);
                    }
                }
            }
        }

        /// <summary>
        /// Copies the fields into the row, clears IsNew on the row, saves it and accepts the
        /// changes. Returns true only when no step throws; on failure it returns false and leaves
        /// the entity's IsNew and IsDirty as they were.
        /// </summary>
        public bool Commit()
        {
            var ret = false;

            using (var sampleAdapter = new SamplesTableAdapter())
            {
                try
                {
                    _sampleRow.SampleDesc = SampleDesc;
                    _sampleRow.SampleTypeCode = SampleTypeCode;
                    _sampleRow.SampleTypeOther = SampleTypeOther;
                    _sampleRow.SampleType = SampleType;
                    _sampleRow.IsNew = false;
                    
                    sampleAdapter.Update(_sampleRow);
                    _sampleRow.AcceptChanges();
                    ret = true;
                    IsNew = false;
                    IsDirty = false;
                }
                catch (Exception e)
                {
                    // The row goes back to its last saved values, so Cancel() reloads those and
                    // not the edits that failed to save.
                    _sampleRow.RejectChanges();
                    Log.Error(e.Message, e);
                }
            }
            return ret;
        }

        /// <summary>
        /// Always returns true. Re-reading through the setters raises change notifications for
        /// values that differ, so bound views show the row's values again.
        /// </summary>
        public bool Cancel()
        {
            Update();
            IsDirty = false;
            return true;
        }


        public bool IsNew { get; set; }

        public bool IsSelected { get; set; }

        /// <summary>
        /// Builds a new list on each read, keeping only the codes whose TemplateTypeID equals this
        /// sample's template type.
        /// </summary>
        public List<DRABELIORefDataset.REF_SampleTypeCodesRow> RefSampleTypeCodesDataTable
        {
            get { return _refSampleTypeCodesDataTable.Where(p => p.TemplateTypeID == (int) TemplateTypeId).ToList(); }
        }

        public bool IsDirty { get; set; }

        /// <summary>
        /// Valid means SampleType is neither null nor empty; values assigned to the setter are
        /// ignored.
        /// </summary>
        public bool IsValid
        {
            get { return !String.IsNullOrEmpty(_sampleType); }
            set { }
        }

        /// <summary>
        /// Only the SampleTypeCode setter assigns this, and it raises no change event of its own;
        /// that setter announces it.
        /// </summary>
        public Visibility OtherCodeVisibility { get; set; }

        public int SampleId {
            get { return _sampleRow.SampleID; }
        }

        public int ProjectId
        {
            get { return _sampleRow.ProjectID; }
        }

        public int TemplateId
        {
            get { return _sampleRow.TemplateID; }
        }

        public DrabelioTemplateTypes TemplateTypeId
        {
            // The raw column value is cast to the enum without a range check.
            get { return (DrabelioTemplateTypes)_sampleRow.TemplateTypeID; }
        }

		public string SampleType
        {
            get { return _sampleType; }
            set
            {
                if (_sampleType != value)
                {
                    _sampleType = value;
                    NotifyPropertyChanged("SampleType");
                }
            }
        }

        public string SampleTypeCode
        {
            get { return _sampleTypeCode; }
            set
            {
                if (_sampleTypeCode != value)
                {
                    _sampleTypeCode = value;
                    NotifyPropertyChanged("SampleTypeCode");
                    // The check ignores case, so codes such as "OTH" or "xoth2" show the free-text
                    // field, while null, "" or "SOIL" hide it. The description is also announced
                    // because it is computed from the code.
                    if (!String.IsNullOrEmpty(value) && value.ToUpper().Contains("OTH"))
                    {
                        OtherCodeVisibility = Visibility.Visible;
                    }
                    else
                    {
                        OtherCodeVisibility = Visibility.Hidden;
                    }
                    NotifyPropertyChanged("OtherCodeVisibility");
                    NotifyPropertyChanged("SampleTypecodeDescription");

                }
            }
        }

        public string SampleTypecodeDescription
        {
            get
            {
                // Takes the first reference row with an exactly matching code.
                var row = (from p in _refSampleTypeCodesDataTable
                    where p.SampleTypeCode == SampleTypeCode
                    select p).FirstOrDefault();

                // For example, a matching row with code "SOIL" returns its SampleTypeDesc. A code
                // containing "OTH", or a code with no matching row, returns the free text in
                // SampleTypeOther instead.
                return (row != null && !row.SampleTypeCode.ToUpper().Contains("OTH")) ? row.SampleTypeDesc : SampleTypeOther;
            }
            
        }

        public string SampleTypeOther
        {
            get { return _sampleTypeOther; }
            set
            {
                if (_sampleTypeOther != value)
                {
                    _sampleTypeOther = value;
                    NotifyPropertyChanged("SampleTypeOther");
                    // The description can come from this text, so bound views must re-read it.
                    NotifyPropertyChanged("SampleTypecodeDescription");
                }
            }
        }

        public string SampleDesc
        {
            get { return _sampleDesc; }
            set
            {
                if (_sampleDesc != value)
                {
                    _sampleDesc = value;
                    NotifyPropertyChanged("SampleDesc");
                }
            }
        }

        #region INotifyPropertyChanged Members
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Simple helper to raise the event for a certain property
        /// </summary>
        /// <param name="sProp">The name of the property that has changed</param>
        protected void NotifyPropertyChanged(string sProp)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(sProp));
            }
            // Every notification, including those raised while Update reloads the row, marks the
            // entity dirty.
            IsDirty = true;
        }
        #endregion


        #region Implementation of IComparable
        /// <summary>
        /// Orders samples by SampleId alone. Any other argument, including null, since the type
        /// test fails for null, throws ArgumentException.
        /// </summary>
        public int CompareTo(object obj)
        {
            var compare = 0;

            if (obj is ChemisterySampleEntity)
            {
                var compareToThis = obj as ChemisterySampleEntity;
                compare = SampleId.CompareTo(compareToThis.SampleId);
            }
            else
            {
                throw new ArgumentException("Object is not a name DownholesurveyEntity");
            }
            return compare;
        }

        #endregion

        #region Data members
        private readonly DRABELIODataSet.SamplesRow _sampleRow;
        private string _sampleTypeCode;
        private string _sampleTypeOther;
        private string _sampleDesc;
        private string _sampleType;
        /// <summary>
        /// Static, so one copy is loaded and kept for all entities; codes added to the database
        /// afterwards are not picked up.
        /// </summary>
        private static DRABELIORefDataset.REF_SampleTypeCodesDataTable _refSampleTypeCodesDataTable = null;
        #endregion


        private static readonly ILog Log = LogManager.GetLogger(typeof(ChemisterySampleEntity));
    }
   
}
