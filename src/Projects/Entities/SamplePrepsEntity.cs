/*
 * Editable view of one sample-prep database row: Update copies the row's columns into bindable
 * properties, the setters raise PropertyChanged and mark the entity dirty, Commit writes the
 * properties back and saves the row through a table adapter, and Cancel reloads the properties
 * from the row. Instances sort by SamplePrepId through CompareTo.
 */
using System;
using System.ComponentModel;
using log4net;
using DRABELIO.database;
using DRABELIO.database.DRABELIODataSetTableAdapters;
using DRABELIO.enums;

namespace DRABELIO.Projects.Entities
{
	public class SamplePrepsEntity : IDrabelioEntity, INotifyPropertyChanged , IComparable
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(SamplePrepsEntity));

        private readonly DRABELIODataSet.SamplePrepsRow _samplePrepsRow;

        private string _samplePrepCode;
		private string _samplePrepDesc;
		private string _jobNumberCode; 

		/// <summary>
		/// Update goes through the property setters, which set IsDirty, so the flag is cleared
		/// afterwards; a freshly loaded entity is not dirty.
		/// </summary>
		public SamplePrepsEntity(DRABELIODataSet.SamplePrepsRow samplePrepRow)
		{
			_samplePrepsRow = samplePrepRow;
			Update();
            IsDirty = false;
		}
		private void Update()
		{
			// Null columns become empty strings, so these properties are not null after loading.
			SamplePrepCode = _samplePrepsRow.IsSamplePrepCodeNull() ? String.Empty : _samplePrepsRow.SamplePrepCode;
			SamplePrepDesc = _samplePrepsRow.IsSamplePrepDescNull() ? String.Empty : _samplePrepsRow.SamplePrepDesc;
			JobNumberCode = _samplePrepsRow.IsJobNumberCodeNull() ? String.Empty : _samplePrepsRow.JobNumberCode;
		    // A null IsNew column counts as new.
		    IsNew = _samplePrepsRow.IsIsNewNull() || _samplePrepsRow.IsNew; 
		}

		/// <summary>
		/// Returns true when the row was saved. The row's IsNew column is written as false before
		/// the save, and AcceptChanges afterwards makes the saved values the row's original values,
		/// the ones a later RejectChanges returns to.
		/// </summary>
		public bool Commit()
		{
            bool returnResult = false;
		    using (SamplePrepsTableAdapter samplePrepsTableAdapter = new SamplePrepsTableAdapter())
		    {
		        try
		        {
		            _samplePrepsRow.SamplePrepCode = SamplePrepCode;
		            _samplePrepsRow.SamplePrepDesc = SamplePrepDesc;
		            _samplePrepsRow.JobNumberCode = JobNumberCode;
		            _samplePrepsRow.IsNew = false;
		            samplePrepsTableAdapter.Update(_samplePrepsRow);
		            _samplePrepsRow.AcceptChanges();
		            returnResult = true;
                    IsNew = false; 
		            IsDirty = false;

		        }
		        catch (Exception e)
		        {
		            Log.Error(e.Message, e);
		            // The row goes back to its saved values, IsNew included, so Cancel undoes the edits.
		            _samplePrepsRow.RejectChanges();
		        }
		    }
			return returnResult;
		}
		/// <summary>
		/// Discards unsaved edits by reloading the properties from the row, which holds the values
		/// last loaded or committed; always returns true.
		/// </summary>
		public bool Cancel()
		{
			Update();
            IsDirty = false;
		    return true;
		}

		public bool IsNew { get; set; }
        public bool IsDirty { get; set; }
        
        public bool IsValid
        {
            // Only a non-empty description makes the entity valid; the setter ignores its value.
            get { return (!String.IsNullOrEmpty(_samplePrepDesc)) ; }
            set { }
        }

        public bool IsSelected { get; set; }

        #region Properties

		public int SamplePrepId
		{
			get { return _samplePrepsRow.SamplePrepID; }
		}
		public int ProjectId
		{
			get { return _samplePrepsRow.ProjectID; }
		}
		public int TemplateId
		{
			get { return _samplePrepsRow.TemplateID; }
		}
		public DrabelioTemplateTypes TemplateTypeId
		{
			// The row's integer is cast directly to the enum with no range check.
			get { return (DrabelioTemplateTypes)_samplePrepsRow.TemplateTypeID; }
		}
		public string SamplePrepCode
		{
			get { return _samplePrepCode; }
            set
            {
                if (_samplePrepCode != value)
                {
                    _samplePrepCode = value;
                    NotifyPropertyChanged("SamplePrepCode");
                }
            }
		}
		public string SamplePrepDesc
		{
			get { return _samplePrepDesc; }
            set
            {
                if (_samplePrepDesc != value)
                {
                    _samplePrepDesc = value;
                    NotifyPropertyChanged("SamplePrepDesc");
                }
            }
		}
		public string JobNumberCode
		{
			get { return _jobNumberCode; }
            set
            {
                if (_jobNumberCode != value)
                {
                    _jobNumberCode = value;
                    NotifyPropertyChanged("JobNumberCode");
                }
            }
		}

        #endregion Properties

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        protected void NotifyPropertyChanged(String sProp)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(sProp));
            }
            // Any actual change marks the entity dirty, whether or not anyone listens.
            IsDirty = true;
        }

        #endregion
        #region IComparable Members

        public int CompareTo(object obj)
		{
			int returnValue =0;
			// Orders by SamplePrepId, so ids 3 and 7 give a negative result; an argument of any
			// other type, null included, throws ArgumentException.
			if(obj is SamplePrepsEntity)
			{
				SamplePrepsEntity other = obj as SamplePrepsEntity;
				returnValue = SamplePrepId.CompareTo(other.SamplePrepId);
 			} 
			else  
				throw new ArgumentException("Object is not a name DownholesurveyEntity");
            
            return returnValue;
		}

		#endregion
    }
}
