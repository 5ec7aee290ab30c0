/*
 * Wraps one ReportGeologicalEvents row and its TemplateFiles row as an editable entity that raises
 * change notifications. The constructor and Cancel copy the row values into backing fields through
 * the property setters, turning database nulls into empty strings or false. After that, edits go
 * only to those fields, and each real change raises PropertyChanged and marks the entity dirty.
 * Commit writes the fields back into both rows, saving the event row before the template-file row
 * through short-lived table adapters. Instances sort by the event row's ID.
 */
using DRABELIO.database;
using DRABELIO.database.DRABELIODataSetTableAdapters;
using log4net;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace DRABELIO.Projects.Entities
{
    public class GeologicalLogEntity : IDrabelioEntity, INotifyPropertyChanged, IComparable
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(GeologicalLogEntity));

        /// <summary>
        /// A null row does not throw here: Update catches the failure, logs it, and leaves every
        /// field it had not yet reached at null or false.
        /// </summary>
        public GeologicalLogEntity(DRABELIODataSet.ReportGeologicalEventsRow geologicalEventsRow, DRABELIODataSet.TemplateFilesRow templateFilesRow)
        {
            _geologicalEventRow = geologicalEventsRow;
            this.TemplateFilesRow = templateFilesRow;
            this.Update();
            _isValid = false;
            // Update assigned through the setters, and each of them called NotifyPropertyChanged
            // and set _isDirty. The flag is cleared afterwards so a freshly loaded entity counts
            // as unchanged.
            _isDirty = false;
        }

        /// <summary>
        /// Null columns become string.Empty, or false for IsWaterDataIncluded, so after a full load
        /// no property holds null. It sets properties rather than fields, so subscribers get
        /// PropertyChanged for each value that differs and _isDirty ends up true; callers reset it.
        /// </summary>
        private void Update()
        {
            try
            {
                this.EventType = _geologicalEventRow.IsEventTypeNull() ? string.Empty : _geologicalEventRow.EventType;
                this.DhgeFileName = TemplateFilesRow.IsFileNameNull()? string.Empty: TemplateFilesRow.FileName;
                this.EventTypeOther = _geologicalEventRow.IsEventTypeOtherNull() ? string.Empty : _geologicalEventRow.EventTypeOther;
                this.DHGeologicalServeyInstrument = _geologicalEventRow.IsDHGeologicalServeyInstrumentNull() ? string.Empty : _geologicalEventRow.DHGeologicalServeyInstrument;
                this.LoggoingCodeFileName = _geologicalEventRow.IsLoggoingCodeFileNameNull() ? string.Empty : _geologicalEventRow.LoggoingCodeFileName;
                this.IsWaterDataIncluded = _geologicalEventRow.IsIsWaterDataIncludedNull() ? false : _geologicalEventRow.IsWaterDataIncluded;
                this.Comments = _geologicalEventRow.IsCommentsNull() ? string.Empty : _geologicalEventRow.Comments;
                // Assigned straight to the field, so it raises no PropertyChanged and does not
                // affect the dirty flag.
                _reportId = _geologicalEventRow.ReportId;
                this.GeoPhysicalSurveyCompany = _geologicalEventRow.IsGeoPhysicalSurveyCompanyNull() ? string.Empty : _geologicalEventRow.GeoPhysicalSurveyCompany;
            }
            catch (Exception ex)
            {
                // The failure is logged and swallowed, so fields after the failing line keep their
                // earlier values and a partly loaded entity is possible.
                Log.Error(ex.Message, ex);
            }
        }

        /// <summary>
        /// Returns true only when both adapter updates finish without throwing. Null columns were
        /// loaded as empty strings and false, so saving an untouched entity writes those values
        /// rather than database nulls.
        /// </summary>
        public bool Commit()
        {
            ReportGeologicalEventsTableAdapter tableAdapter = null;
            TemplateFilesTableAdapter templateFiltableAdapter = null;
            var retSuccess = false;
            try
            {
                // The rows are changed before any database call. If a save throws, the rows are
                // set back to their saved values while the entity keeps the edits and stays dirty.
                this.TemplateFilesRow.FileName = _dHgeFileName;
                _geologicalEventRow.EventType = _eventType;
                _geologicalEventRow.GeoPhysicalSurveyCompany = _geoPhysicalSurveyCompany;
                _geologicalEventRow.EventTypeOther = _eventTypeOther;
                _geologicalEventRow.DHGeologicalServeyInstrument = _dHGeologicalServeyInstrument;
                _geologicalEventRow.LoggoingCodeFileName = _loggoingCodeFileName;
                _geologicalEventRow.IsWaterDataIncluded = _isWaterDataIncluded;
                _geologicalEventRow.Comments = _comments;

                tableAdapter = new ReportGeologicalEventsTableAdapter();
                tableAdapter.Update(_geologicalEventRow);
                // AcceptChanges makes the new values the row's originals. If the template-file
                // save below then throws, the RejectChanges in the catch leaves this row at these
                // new values.
                _geologicalEventRow.AcceptChanges();


                templateFiltableAdapter = new TemplateFilesTableAdapter();
                templateFiltableAdapter.Update(this.TemplateFilesRow);
                this.TemplateFilesRow.AcceptChanges();
                _isDirty = false;
                _isValid = true;
                IsNew = false;
                retSuccess = true;
            }
            catch (Exception ex)
            {
                Log.Error(ex.Message, ex);
                // After the rows are restored, Cancel reloads from them, while a further Commit
                // writes the same field values again.
                _geologicalEventRow.RejectChanges();
                this.TemplateFilesRow.RejectChanges();
            }
            finally
            {
                if (tableAdapter != null)
                {
                    tableAdapter.Dispose();
                }
                if (templateFiltableAdapter != null)
                {
                    templateFiltableAdapter.Dispose();
                }
            }
            return (retSuccess);
        }

        /// <summary>
        /// Discards unsaved edits by reloading them from the rows and always returns true.
        /// </summary>
        public bool Cancel()
        {
            Update();
            _isDirty = false;
            return (true);
        }

        private bool _isDirty;

        private bool _isValid;

        #region Fileds visible to subsystem
        /// <summary>
        /// Returns the list object itself, not a copy, so anything a caller adds to it makes
        /// IsValid report false.
        /// </summary>
        public List<object> IsInvalidElements
        {
            get
            {
                return (_isInvalidElements);
            }

        }

        /// <summary>
        /// Cleared by a successful Commit; nothing in this class sets it true.
        /// </summary>
        public bool IsNew { get; set; }
        /// <summary>
        /// Has a public setter, so Update and Commit use whichever template-file row is assigned at
        /// the time of the call.
        /// </summary>
        public DRABELIODataSet.TemplateFilesRow TemplateFilesRow { get; set; }
        private readonly DRABELIODataSet.ReportGeologicalEventsRow _geologicalEventRow;

        /// <summary>
        /// Stores the value as given without raising an event. A false set here is undone by the
        /// next property change.
        /// </summary>
        public bool IsDirty
        {
            get
            {
                return (_isDirty);
            }
            set
            {
                if (value != _isDirty)
                {
                    _isDirty = value;
                }
            }
        }



        /// <summary>
        /// The getter counts IsInvalidElements, and the setter writes _isValid.
        /// </summary>
        public bool IsValid
        {
            get
            {
                return (IsInvalidElements.Count == 0);
            }
            set
            {
                _isValid = value;
            }
        }

        /// <summary>
        /// Returns the geological event row's ID, which is the same key that CompareTo sorts by.
        /// </summary>
        public int TemplateId
        {
            get
            {
                return (_geologicalEventRow.ID);
            }
        }

        public int ReportId
        {
            get
            {
                return (_reportId);
            }
        }

        private string _dHgeFileName;

        /// <summary>
        /// The string setters in this region compare with !=, which compares string contents, so
        /// assigning equal text raises no event and leaves the dirty flag alone.
        /// </summary>
        public string DhgeFileName
        {
            get
            {
                return (_dHgeFileName);
            }
            set
            {
                if (value != _dHgeFileName)
                {
                    _dHgeFileName = value;
                    NotifyPropertyChanged("DhgeFileName");
                }
            }
        }

        private string _geoPhysicalSurveyCompany;

        public string GeoPhysicalSurveyCompany
        {
            get
            {
                return (_geoPhysicalSurveyCompany);
            }
            set
            {
                if (value != _geoPhysicalSurveyCompany)
                {
                    _geoPhysicalSurveyCompany = value;
                    NotifyPropertyChanged("GeoPhysicalSurveyCompany");
                }
            }
        }

        private string _eventType;

        public string EventType
        {
            get
            {
                return (_eventType);
            }
            set
            {
                if (value != _eventType)
                {
                    _eventType = value;
                    NotifyPropertyChanged("EventType");
                }
            }
        }

        private string _eventTypeOther;

        public string EventTypeOther
        {
            get
            {
                return (_eventTypeOther);
            }
            set
            {
                if (value != _eventTypeOther)
                {
                    _eventTypeOther = value;
                    NotifyPropertyChanged("EventTypeOther");
                }
            }
        }


        private string _dHGeologicalServeyInstrument;

        public string DHGeologicalServeyInstrument
        {
            get
            {
                return (_dHGeologicalServeyInstrument);
            }
            set
            {
                if (value != _dHGeologicalServeyInstrument)
                {
                    _dHGeologicalServeyInstrument = value;
                    NotifyPropertyChanged("DHGeologicalServeyInstrument");
                }
            }
        }


        private string _loggoingCodeFileName;

        public string LoggoingCodeFileName
        {
            get
            {
                return (_loggoingCodeFileName);
            }
            set
            {
                if (value != _loggoingCodeFileName)
                {
                    _loggoingCodeFileName = value;
                    NotifyPropertyChanged("LoggoingCodeFileName");
                }
            }
        }


        private bool _isWaterDataIncluded;

        public bool IsWaterDataIncluded
        {
            get
            {
                return (_isWaterDataIncluded);
            }
            set
            {
                if (value != _isWaterDataIncluded)
                {
                    _isWaterDataIncluded = value;
                    NotifyPropertyChanged("IsWaterDataIncluded");
                }
            }
        }

        private string _comments;
        /// <summary>
        /// Readonly and created once, so the reference handed out by IsInvalidElements stays the
        /// same for the life of the entity; only its contents can change.
        /// </summary>
        private readonly List<object> _isInvalidElements = new List<object>();

        public string Comments
        {
            get
            {
                return (_comments);
            }
            set
            {
                if (value != _comments)
                {
                    _comments = value;
                    NotifyPropertyChanged("Comments");
                }
            }
        }
        private int _reportId;
        #endregion

        #region Events

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The delegate is copied before the null test, so a handler removed between the test and
        /// the call cannot cause a null invocation. Dirty is set even with no subscribers, which is
        /// why loads reset it afterwards.
        /// </summary>
        protected void NotifyPropertyChanged(String sProp)
        {
            var propertyChanged = PropertyChanged;
            if (propertyChanged != null)
            {
                propertyChanged(this, new PropertyChangedEventArgs(sProp));
            }

            _isDirty = true;
        }

        #endregion
        /// <summary>
        /// Orders by the event row ID; for example, IDs 3 and 7 give a negative result for the
        /// entity with ID 3. A null or any other type throws ArgumentException, because "null is
        /// GeologicalLogEntity" is false.
        /// </summary>
        public int CompareTo(object obj)
        {
            int retCode = 0;
            if (obj is GeologicalLogEntity)
            {
                GeologicalLogEntity other = (obj as GeologicalLogEntity);
                retCode = this._geologicalEventRow.ID.CompareTo(other._geologicalEventRow.ID) ;
            }
            else
            {
                throw new ArgumentException("Object is not a name GeologicalLogEntity");
            }
            return (retCode);
        }
    }
}
