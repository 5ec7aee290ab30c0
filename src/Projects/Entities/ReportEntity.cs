/*
 * Wraps one typed Reports data row as an editable object for data binding. The constructor and
 * Cancel copy the row's columns into properties, using defaults where a column is null. Commit
 * copies the properties back to the row and saves it through a ReportsTableAdapter. Each property
 * setter raises PropertyChanged only when the value differs, and every raised change marks the
 * entity dirty. Reports sort by ReportId.
 */
using System;
using System.ComponentModel;
using log4net;
using DRABELIO.Commons;
using DRABELIO.database;
using DRABELIO.database.DRABELIODataSetTableAdapters;



namespace DRABELIO.Projects.Entities
{
	public class ReportEntity : IDrabelioEntity, INotifyPropertyChanged, IComparable
	{
		private static readonly ILog Log = LogManager.GetLogger(typeof (ReportEntity));

		#region Constructors

		public ReportEntity( DRABELIODataSet.ReportsRow reportsRow )
		{
			ReportsRow = reportsRow;
			// FillData goes through the property setters, and each setter marks the entity dirty,
			// so the dirty flag is cleared only after the copy.
			FillData();
			_isValid = true;
			_isDirty = false;
		}

		#endregion

		private void FillData()
		{
			ReportNameDesc = ReportsRow.IsReportNameDescNull() ? string.Empty : ReportsRow.ReportNameDesc;

			// A null date column becomes the current time rather than DrabelioConstants.OldDate,
			// so a null date alone does not make IsValid false.
			StartDate = ReportsRow.IsStartDateNull() ? DateTime.Now : ReportsRow.StartDate;

			EndDate = ReportsRow.IsEndDateNull() ? DateTime.Now : ReportsRow.EndDate;

			ReportTypeId = ReportsRow.IsReportTypeIdNull() ? 1 : ReportsRow.ReportTypeId;

			ReportTypeOther = ReportsRow.IsReportTypeOtherNull() ? string.Empty : ReportsRow.ReportTypeOther;

			// A null IsNew column reads as false.
			IsNew = !ReportsRow.IsIsNewNull() && ReportsRow.IsNew;

			// ProjectId and ReportId are read without a null check.
			ProjectId = ReportsRow.ProjectId;

			ReportId = ReportsRow.ReportId;
		}

		public bool Cancel()
		{
			// Reloading from the row discards unsaved property edits; the dirty flag that the
			// reload sets is cleared on the next line.
			FillData();
			_isDirty = false;
			return true;
		}

		public bool Commit()
		{
			ReportsTableAdapter dataAdapter = null;
			bool bResult = false;
			try
			{
				dataAdapter = new ReportsTableAdapter();

				//Update locally
				ReportsRow.ReportNameDesc = ReportNameDesc;
				ReportsRow.StartDate = StartDate;
				ReportsRow.EndDate = EndDate;
				ReportsRow.ReportTypeId = ReportTypeId;
				ReportsRow.ReportTypeOther = ReportTypeOther;
				// The row is written with IsNew false before the save, but the IsNew property is
				// set to false only if the save succeeds.
				ReportsRow.IsNew = false;
				ReportsRow.ProjectId = ProjectId;
				ReportsRow.ReportId = ReportId;
				//Update Database
				dataAdapter.Update(ReportsRow);

				_isValid = true;
				_isDirty = false;
				bResult = true;
				IsNew = false;
			}
			catch (Exception ex)
			{
				Log.Error(ex.Message, ex);
				// The row goes back to its saved values, so Cancel undoes the edits.
				ReportsRow.RejectChanges();
			}
			finally
			{
				// The adapter is disposed whether the save succeeds or fails; it is still null
				// only if its constructor threw.
				if (dataAdapter != null)
				{
					dataAdapter.Dispose();
				}
			}
			// False means the save failed and the error was logged.
			return bResult;
		}

		public bool IsNew { get; set; }


		public bool IsDirty
		{
			get { return _isDirty; }
			set
			{
				if(value != _isDirty)
				{
					_isDirty = value;					
				}
			}
		}

		public bool IsValid
		{
			// Valid means neither date equals DrabelioConstants.OldDate.
			get { return StartDate != DrabelioConstants.OldDate && EndDate != DrabelioConstants.OldDate; }
			set
			{
				if(value != _isValid)
				{
					_isValid = value;					
				}
			}
		}

		public DRABELIODataSet.ReportsRow ReportsRow { get; private set; }
		
		public string ReportTypeOther
		{
			get
			{
				return _reportTypeOther;
			}
			set
			{
				// Assigning the current value does nothing, so it neither raises PropertyChanged
				// nor marks the entity dirty; the other setters behave the same way.
				if( value != _reportTypeOther )
				{
					_reportTypeOther = value;
					NotifyPropertyChanged("ReportTypeOther");
				}				
			}
		}

		public int ProjectId
		{
			get
			{
				return _projectId;
			}
			set
			{
				if( value != _projectId )
				{
					_projectId = value;
					NotifyPropertyChanged("ProjectId");
				}				
			}
		}

		public int ReportId
		{
			get
			{
				return _reportId;
			}
			set
			{
				if( value != _reportId )
				{
					_reportId = value;
					NotifyPropertyChanged("ReportId");
				}				
			}
		}

		public string ReportNameDesc
		{
			get
			{
				return _reprotTitle;
			}
			set
			{
				if( value != _reprotTitle )
				{
					_reprotTitle = value;
					NotifyPropertyChanged("ReportNameDesc");
				}				
			}
		}

		public DateTime StartDate
		{
			get { return _startDate; }
			set
			{
				if( value != _startDate )
				{
					_startDate = value;
					NotifyPropertyChanged("StartDate");
				}				
			}
		}

		public DateTime EndDate
		{
			get { return _endDate; }
			set
			{
				if( value != _endDate )
				{
					_endDate = value;
					NotifyPropertyChanged("EndDate");
				}				
			}
		}

		public int ReportTypeId
		{
			get
			{
				return _reportType;
			}
			set
			{
				if( value != _reportType )
				{
					_reportType = value;
					NotifyPropertyChanged("ReportTypeId");
				}				
			}
		}

		private int _projectId;		
		private int _reportId;
		private string _reprotTitle;
		private int _reportType;
		private DateTime _startDate;
		private DateTime _endDate;
		private string _reportTypeOther;
		private bool _isDirty;
		private bool _isValid;

		public event PropertyChangedEventHandler PropertyChanged;

		protected void NotifyPropertyChanged(string sProp)		
		{			
			// PropertyChanged is null when nothing has subscribed, and this check skips raising
			// the event in that case.
			if (PropertyChanged != null)
				PropertyChanged(this, new PropertyChangedEventArgs(sProp));			
			// The dirty flag is set even when no handler is attached, so any change counts as an
			// unsaved edit.
			_isDirty = true;		
		} // NotifyPropertyChanged

		/// <summary>
		/// Only a ReportEntity is accepted, and the two are ordered by ReportId. Any other
		/// argument, including null, throws ArgumentException.
		/// </summary>
		public int CompareTo(object obj)
		{
			int iResult = 0;
			if(obj is ReportEntity)
			{
				ReportEntity oEntity = obj as ReportEntity;
				// For example, ReportId 3 compared with 7 gives a negative result, so the first
				// report sorts ahead.
				iResult = this.ReportId.CompareTo(oEntity.ReportId);
			}
			else
			{
				throw new ArgumentException("Object is not a name Report Entity");
			}
            return iResult;
        }
	}
}
