/*
 * Wraps one surface analysis report row and its two template file rows as an editable object that
 * raises change notifications. The constructor and Cancel both call Update, which copies the row's
 * nullable columns into properties (null becomes an empty string or false) and loads two shared
 * reference tables once. Commit writes the properties back into the rows and saves them through
 * table adapters. Every property change goes through NotifyPropertyChanged, which raises
 * PropertyChanged and marks the object dirty, so the constructor and Cancel clear that flag after
 * reloading. Several setters keep dependent enable flags in step, such as disabling the lab job
 * number when more than one job number or only samples is chosen.
 */
using log4net;
using DRABELIO.database;
using System;
using System.Linq;
using DRABELIO.database.DRABELIODataSetTableAdapters;
using DRABELIO.database.DRABELIORefDatasetTableAdapters;
using System.ComponentModel;
using System.Data;
using DRABELIO.enums;
namespace DRABELIO.Projects.Entities
{
    /// <summary>
    /// Instances sort by TemplateId through CompareTo.
    /// </summary>
    public class SurfaceAnalysisEntity : IDrabelioEntity, INotifyPropertyChanged,IComparable
    {
        /// <summary>
        /// Update and Commit log any exception here and carry on instead of rethrowing it.
        /// </summary>
        private static readonly ILog Log = LogManager.GetLogger(typeof(SurfaceAnalysisEntity));

        private bool _isDirty;
        private bool _isValid;
        private string _sampleLocationMethod;
        private string _surfaceGeoPhysicalSurveyCompany;
        private string _surfaceGeoPhysicalSurveyInstrument;
        private string _locationMethodOther;
        private string _comments;
        private string _labJobNumber;
        private bool _moreThanOneJobNumber;
        private string _fileName;
        private string _surveyCompany;
 

        /// <summary>
        /// Holds the values as loaded or as last committed, because edits stay in the backing
        /// fields until Commit copies them back; Cancel relies on this to discard unsaved edits.
        /// </summary>
        private readonly DRABELIODataSet.ReportSurfaceAnalysisRow _reportSurfaceAnalysisRow;
        private string _geochemEventCode;

        private string _geochemEventCodeOther;
        private bool _isOnlySamples;
        /// <summary>
        /// Both flags start true, matching MoreThanOneJobNumber and IsOnlySamples both starting
        /// false.
        /// </summary>
        private  bool _multipleJobNumberIsEnabled = true;
        private bool _labJobNumberEnabled = true;

        /// <summary>
        /// Data class holding the summary of a report
        /// </summary>
        /// <param name="reportSurfaceAnalysisRow">Report information</param>
        /// <param name="templateFilesRow">Report File Information</param>
        /// <param name="qaTemplateFilesRow">QAQC Report File Information</param>
        public SurfaceAnalysisEntity(DRABELIODataSet.ReportSurfaceAnalysisRow reportSurfaceAnalysisRow, DRABELIODataSet.TemplateFilesRow templateFilesRow, DRABELIODataSet.TemplateFilesRow qaTemplateFilesRow)
        {
            // The template rows are assigned before Update runs because Update reads
            // TemplateFilesRow.FileName.
            TemplateFilesRow = templateFilesRow;
            QaTemplateFilesRow = qaTemplateFilesRow;
            _reportSurfaceAnalysisRow = reportSurfaceAnalysisRow;

            //Load Object Information
            Update();

            _isValid = false; //this will trigger validation when the object is first displayed
            // Update fills the fields through the setters, and each of them marks the object
            // dirty, so the flag is cleared afterwards to show a freshly loaded object as
            // unchanged.
            _isDirty = false;
        }



        /// <summary>
        /// Loads the properties from the report row for the constructor and for Cancel. Setters act
        /// only on a changed value, so a reload after edits raises PropertyChanged just for fields
        /// that differ from the row.
        /// </summary>
        private void Update()
        {
            try
            {
                SampleLocationMethod = _reportSurfaceAnalysisRow.IsSampleLocationMethodNull() ? string.Empty : _reportSurfaceAnalysisRow.SampleLocationMethod;
                SurfaceGeoPhysicalSurveyCompany = _reportSurfaceAnalysisRow.IsSurfaceGeoPhysicalSurveyCompanyNull() ? string.Empty : _reportSurfaceAnalysisRow.SurfaceGeoPhysicalSurveyCompany;
                SurfaceGeoPhysicalSurveyInstrument= _reportSurfaceAnalysisRow.IsSurfaceGeoPhysicalSurveyInstrumentNull() ? string.Empty : _reportSurfaceAnalysisRow.SurfaceGeoPhysicalSurveyInstrument;
                LabJobNumber = _reportSurfaceAnalysisRow.IsLabJobNumberNull() ? string.Empty : _reportSurfaceAnalysisRow.LabJobNumber;
                MoreThanOneJobNumber = !_reportSurfaceAnalysisRow.IsMoreThanOneJobNumberNull() && _reportSurfaceAnalysisRow.MoreThanOneJobNumber;
                SurveyCompany = _reportSurfaceAnalysisRow.IsSurveyCompanyNull() ? string.Empty : _reportSurfaceAnalysisRow.SurveyCompany;
                LocationMethodOther = _reportSurfaceAnalysisRow.IsSampleLocationOtherNull() ? string.Empty : _reportSurfaceAnalysisRow.SampleLocationOther;
                // LabJobNumber is loaded before IsOnlySamples, so a row with IsOnlySamples true
                // ends with an empty LabJobNumber, because that setter clears it.
                IsOnlySamples = !_reportSurfaceAnalysisRow.IsIsOnlySamplesNull() && _reportSurfaceAnalysisRow.IsOnlySamples;
                // The event code is set before its Other text because the GeochemEventCode setter
                // clears GeochemEventCodeOther when the code lacks "OTHER"; the reverse order
                // would wipe the loaded text.
                GeochemEventCode = _reportSurfaceAnalysisRow.IsGeochemEventCodeNull() ? String.Empty : _reportSurfaceAnalysisRow.GeochemEventCode;
                GeochemEventCodeOther = _reportSurfaceAnalysisRow.IsGeochemEventCodeOtherNull() ? String.Empty : _reportSurfaceAnalysisRow.GeochemEventCodeOther;
                Comments = _reportSurfaceAnalysisRow.IsCommentsNull() ? string.Empty : _reportSurfaceAnalysisRow.Comments;
                // If reading this throws, the outer catch logs it, and the reference-table loading
                // and enable flags below are skipped.
                FileName = TemplateFilesRow.FileName;

                // Raised unconditionally, so listeners refresh these two fields even when their
                // values did not change.
                NotifyPropertyChanged("LabJobNumber");
                NotifyPropertyChanged("FileName");
                // The reference tables are static, so the first Update of any instance loads them
                // and later instances reuse them. A table whose load fails stays null, and the
                // next Update tries again.
                if (RefLocationMethodCodes == null)
                {
                    using (var reftableAdapter = new REF_LocationMethodCodesTableAdapter())
                    {
                        // Only the codes for the surface analysis template type are loaded.
                        RefLocationMethodCodes = reftableAdapter.GetDataByTemplateTypeId((short)DrabelioTemplateTypes.SurfaceAnalysis);
                    }
                }

                if (RefGeochemistryEvents == null)
                {
                    REF_GeochemistryEventsTableAdapter reftableAdapter = null;
                    // A failure here is logged without stopping Update. By contrast, an exception
                    // from the location codes load reaches the outer catch and skips everything
                    // after it.
                    try
                    {
                        reftableAdapter = new REF_GeochemistryEventsTableAdapter();

                        RefGeochemistryEvents =
                            reftableAdapter.GetData();
                    }
                    catch (Exception exception)
                    {
                        Log.Error(exception.Message, exception);
                    }
                    finally
                    {
                        if (reftableAdapter != null) reftableAdapter.Dispose();
                    }
                }
                // A stored method that is not among the codes, including an empty one, is replaced
                // with the catch-all entry. For example, a method missing from the table shows
                // "Other? - define:", whose uppercase form contains "OTHER", so the free-text
                // field is enabled. Nothing is replaced while the table is null.
                if (RefLocationMethodCodes != null && RefLocationMethodCodes.FirstOrDefault(p => p.LocationMethodCode == SampleLocationMethod) == null)
                {
                    SampleLocationMethod = "Other? - define:";
                }

                // These are set directly because they are plain properties with no notification.
                // The setters normally set them, but they skip that when the value did not change.
                OtherLocationMethodEnabled = SampleLocationMethod.ToUpper().Contains("OTHER") ? true : false;
                OtherEventTypeEnabled = GeochemEventCode.ToUpper().Contains("OTHER") ? true : false; 
               


            }
            catch (Exception exception)
            {
                Log.Error(exception.Message, exception);
            }
        }

        #region Public Methods

        /// <summary>
        /// Saves this object to the database.
        /// </summary>
        public bool Commit()
        {
            // Saves both template rows and accepts their changes, then copies every property into
            // the report row and saves it. On any exception it logs, returns false and leaves
            // IsDirty set; a failure after the template rows are written leaves them saved while
            // the report row is not.
            ReportSurfaceAnalysisTableAdapter tableAdapter = null;
            TemplateFilesTableAdapter templateFilesTableAdapter = null;
            var committed = false;

            try
            {

                // Only the main file name is copied here, because QAQCFileName already writes its
                // value straight into QaTemplateFilesRow.
                TemplateFilesRow.FileName = FileName;
                tableAdapter = new ReportSurfaceAnalysisTableAdapter();
              
                templateFilesTableAdapter = new TemplateFilesTableAdapter();
                templateFilesTableAdapter.Update(TemplateFilesRow);
                templateFilesTableAdapter.Update(QaTemplateFilesRow);
                QaTemplateFilesRow.AcceptChanges();
                TemplateFilesRow.AcceptChanges(); //I have to accept the change after update, because I want to preserve TemplateVersionIDChanged (to insert TemplateVersion)
              

                // Columns that were null when loaded came in as empty strings or false, so they
                // are written back as those values rather than as null.
                _reportSurfaceAnalysisRow.SampleLocationOther = LocationMethodOther;
                _reportSurfaceAnalysisRow.SurveyCompany = SurveyCompany;
                _reportSurfaceAnalysisRow.SurfaceGeoPhysicalSurveyCompany = SurfaceGeoPhysicalSurveyCompany;
                _reportSurfaceAnalysisRow.SurfaceGeoPhysicalSurveyInstrument = SurfaceGeoPhysicalSurveyInstrument;
                _reportSurfaceAnalysisRow.SampleLocationMethod = SampleLocationMethod;
                _reportSurfaceAnalysisRow.LabJobNumber = LabJobNumber;
                _reportSurfaceAnalysisRow.MoreThanOneJobNumber = MoreThanOneJobNumber;
                _reportSurfaceAnalysisRow.Comments = Comments;
                _reportSurfaceAnalysisRow.GeochemEventCode = GeochemEventCode;
                _reportSurfaceAnalysisRow.GeochemEventCodeOther = GeochemEventCodeOther;
                _reportSurfaceAnalysisRow.IsOnlySamples = IsOnlySamples;
                tableAdapter.Update(_reportSurfaceAnalysisRow);
                // Reached only when every update above succeeded, so a successful save counts as
                // both unchanged and valid.
                _isDirty = false;
                _isValid = true;

                committed = true;
                IsNew = false;

            }
            catch (Exception exception)
            {
                Log.Error(exception.Message, exception);
            }
            finally
            {
                if (templateFilesTableAdapter != null) templateFilesTableAdapter.Dispose();
                if (tableAdapter != null) tableAdapter.Dispose();
            }

            return committed;
        }

        /// <summary>
        /// Reloads from the report row, discarding edits made since loading or the last Commit.
        /// Update's setters mark the object dirty, hence the reset after it; IsValid is left as it
        /// was, and the result is always true.
        /// </summary>
        public bool Cancel()
        {
            //Just Reset the original state of the object
            Update();
            _isDirty = false;
            return true;
        }
 

  #endregion

        #region Properties
        /// <summary>
        /// True when this record is a new entry (has never been saved);
        /// </summary>
        public bool IsNew { get; set; }

        /// <summary>
        /// Enable flag for the multiple-job-number option, turned off while IsOnlySamples is true.
        /// </summary>
        public bool MultipleJobNumberIsEnabled { 
            get
            {
                return _multipleJobNumberIsEnabled;
            }
            set
            {
                if (value != _multipleJobNumberIsEnabled)
                {
                    _multipleJobNumberIsEnabled = value;
                    NotifyPropertyChanged("MultipleJobNumberIsEnabled");
                }

            }
        }
        /// <summary>
        /// More than one job number property
        /// </summary>
        public bool MoreThanOneJobNumber
        {
            get
            {
                return _moreThanOneJobNumber;
            }
            set
            {
                if (value != _moreThanOneJobNumber)
                {
                    _moreThanOneJobNumber = value;
                    // The lab job number is enabled only when neither option is set; for example,
                    // false and false give true, while true and false give false. The entered job
                    // number itself is kept.
                    IsLabJobNumberEnabled = !value && !IsOnlySamples;
                    NotifyPropertyChanged("MoreThanOneJobNumber");
                }

            }
        }

        /// <summary>
        /// Derived by the MoreThanOneJobNumber and IsOnlySamples setters rather than set on its
        /// own.
        /// </summary>
        public bool IsLabJobNumberEnabled
        {
            get
            {
                return _labJobNumberEnabled;
            }
            set
            {
                if (value != _labJobNumberEnabled)
                {
                    _labJobNumberEnabled = value;
                    NotifyPropertyChanged("IsLabJobNumberEnabled");
                }
            }
        }

        public bool IsOnlySamples
        {
            get
            {
                return _isOnlySamples;
            }
            set
            {
                if (value != _isOnlySamples)
                {
                    _isOnlySamples = value;
                    // Only-samples turns off the multiple-job-number option and the lab job number
                    // and clears any entered job number. MoreThanOneJobNumber keeps its value, so
                    // turning IsOnlySamples off re-enables the lab job number only if that flag is
                    // false.
                    MultipleJobNumberIsEnabled = !value;

                    IsLabJobNumberEnabled = (!value && !MoreThanOneJobNumber);
                    
                    NotifyPropertyChanged("IsOnlySamples");

                    if (value)
                        LabJobNumber = string.Empty;

                } //else do nothing          
            }
        }

        public string GeochemEventCode
        {
            get
            {
                return _geochemEventCode;
            }
            set
            {
                // The value must not be null, because ToUpper would throw; Update substitutes an
                // empty string for a null column.
                if (value != _geochemEventCode)
                {
                    _geochemEventCode = value;
                    NotifyPropertyChanged("GeochemEventCode");
                    // Case-insensitive substring test: "Other" or "other event" enable the
                    // free-text field, while any other code disables it and clears
                    // GeochemEventCodeOther.
                    OtherEventTypeEnabled = _geochemEventCode.ToUpper().Contains("OTHER") ? true : false;
                    NotifyPropertyChanged("OtherEventTypeEnabled");

                    if (!OtherEventTypeEnabled)
                        GeochemEventCodeOther = string.Empty;
                    
                } //else do nothing          
            }
        }


        public string GeochemEventCodeOther
        {
            get
            {
                return _geochemEventCodeOther;
            }
            set
            {
                if (value != _geochemEventCodeOther)
                {
                    _geochemEventCodeOther = value;
                    NotifyPropertyChanged("GeochemEventCodeOther");
                } //else do nothing          
            }
        }

        /// <summary>
        /// Static and shared by every instance; set only by Update and used there to check
        /// SampleLocationMethod.
        /// </summary>
        public static DRABELIORefDataset.REF_LocationMethodCodesDataTable RefLocationMethodCodes
        {
            get;
            private set;
        }
        /// <summary>
        /// Static and shared by every instance; loaded once by Update, where a failed load is
        /// logged and leaves it null.
        /// </summary>
        public static DRABELIORefDataset.REF_GeochemistryEventsDataTable RefGeochemistryEvents
        {
            get;
            private set;
        }


        /// <summary>
        /// Set once by the constructor; Commit writes FileName into it and saves it.
        /// </summary>
        public DRABELIODataSet.TemplateFilesRow TemplateFilesRow
        {
            get;
            private set;
        }
        /// <summary>
        /// Its FileName is edited through QAQCFileName and saved by Commit.
        /// </summary>
        public DRABELIODataSet.TemplateFilesRow QaTemplateFilesRow
        {
            get;
            private set;
        }
        /// <summary>
        /// True when the something has changed in the data.  The "Save" button should be active.
        /// </summary>
        public bool IsDirty
        {
            get
            {
                return _isDirty;
            }
            // Changes the flag without raising PropertyChanged.
            set
            {
                if (value != _isDirty)
                {
                    _isDirty = value;
                }
            }
        }

        /// <summary>
        /// False after construction and true after a successful Commit; other changes come only
        /// through this setter.
        /// </summary>
        public bool IsValid
        {
            get { return _isValid; }
            set
            {
                _isValid = value;
            }
        }

      
        /// <summary>
        /// Primary Key to uniquely identify a single report template.  When this is 0, there is no row in the database
        /// </summary>
        public int TemplateId
        {
            get
            {
                return _reportSurfaceAnalysisRow.TemplateId;
            }
        }


        /// <summary>
        /// Read live from the report row, like TemplateId, so it has no backing field.
        /// </summary>
        public int ReportId
        {
            get
            {
                return _reportSurfaceAnalysisRow.ReportId;
            }
        }

        public string SurveyCompany
        {
            get { return _surveyCompany; }
            set
            {
                if (value != _surveyCompany)
                {
                    _surveyCompany = value;
                    NotifyPropertyChanged("SurveyCompany");
                }
            }
        }

        public string LocationMethodOther
        {
            get
            {
                return _locationMethodOther;
            }
            set
            {
                if (value != _locationMethodOther)
                {
                    _locationMethodOther = value;
                    NotifyPropertyChanged("LocationMethodOther");
                }
            }
        }

        /// <summary>
        /// Neither enable flag raises PropertyChanged on its own; the GeochemEventCode and
        /// SampleLocationMethod setters notify after setting them.
        /// </summary>
        public bool OtherEventTypeEnabled { get; set; }

        public bool OtherLocationMethodEnabled { get; set; }

        public string SampleLocationMethod
        {
            get
            {
                return _sampleLocationMethod;
            }
            set
            {
                if (value != _sampleLocationMethod)
                {
                    _sampleLocationMethod = value;
                    NotifyPropertyChanged("SampleLocationMethod");
                    // Same case-insensitive "OTHER" test as for the event code, with the same
                    // non-null precondition, but LocationMethodOther is not cleared when the
                    // method changes.
                    OtherLocationMethodEnabled = value.ToUpper().Contains("OTHER") ? true : false;
                    NotifyPropertyChanged("OtherLocationMethodEnabled");

                } //else do nothing          
            }
        }

        /// <summary>
        /// Cleared by IsOnlySamples when that flag turns on.
        /// </summary>
        public string LabJobNumber
        {
            get
            {
                return _labJobNumber;
            }
            set
            {
                if (value != _labJobNumber)
                {
                    _labJobNumber = value;
                    NotifyPropertyChanged("LabJobNumber");
                } //else do nothing          
            }
        }

        public string SurfaceGeoPhysicalSurveyCompany
        {
            get
            {
                return _surfaceGeoPhysicalSurveyCompany;
            }
            set
            {
                if (value != _surfaceGeoPhysicalSurveyCompany)
                {
                    _surfaceGeoPhysicalSurveyCompany = value;
                    NotifyPropertyChanged("SurfaceGeoPhysicalSurveyCompany");
                } //else do nothing          
            }
        }

        public string SurfaceGeoPhysicalSurveyInstrument
        {
            get
            {
                return _surfaceGeoPhysicalSurveyInstrument;
            }
            set
            {
                if (value != _surfaceGeoPhysicalSurveyInstrument)
                {
                    _surfaceGeoPhysicalSurveyInstrument = value;
                    NotifyPropertyChanged("SurfaceGeoPhysicalSurveyInstrument");
                } //else do nothing          
            }
        }

        public string Comments
        {
            get
            {
                return _comments;
            }
            set
            {
                if (value != _comments)
                {
                    _comments = value;
                    NotifyPropertyChanged("Comments");
                } //else do nothing          
            }
        }

        public string FileName
        {
            get
            {
                return _fileName;
            }
            set
            {
                if (value != _fileName)
                {
                    _fileName = value;
                    NotifyPropertyChanged("FileName");
                } //else do nothing          
            }
        }

        /// <summary>
        /// Reads and writes QaTemplateFilesRow directly. Commit saves that row; Cancel does not
        /// restore it.
        /// </summary>
        public string QAQCFileName
        {
            get
            {
                return QaTemplateFilesRow.FileName;
            }
            set
            {
                if (value != QaTemplateFilesRow.FileName)
                {
                    QaTemplateFilesRow.FileName = value;
                    NotifyPropertyChanged("QAQCFileName");
                } //else do nothing          
            }
        }

        #endregion


        #region INotifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Every call marks the object dirty whether or not anything listens, including calls from
        /// Update and from the dependent-flag setters; that is why the constructor and Cancel reset
        /// the flag.
        /// </summary>
        protected void NotifyPropertyChanged(String sProp)
        {
            if (PropertyChanged != null)
            { PropertyChanged(this, new PropertyChangedEventArgs(sProp)); }
            _isDirty = true;
        }
        #endregion
        #region IComparable
        /// <summary>
        /// Orders entities by TemplateId ascending; for example, comparing 3 with 7 gives -1, and
        /// equal ids give 0.
        /// </summary>
        public int CompareTo(object obj)
        {
            int iCompare = 0;
            if (obj is SurfaceAnalysisEntity)
            {
                SurfaceAnalysisEntity other = obj as SurfaceAnalysisEntity;
                iCompare = this.TemplateId.CompareTo(other.TemplateId);

            }
            else
            {
                // Any other argument, null included because null matches no type, throws
                // ArgumentException.
                throw new ArgumentException("Object is not a name DownholesurveyEntity");
            }
            return iCompare;
        }
        #endregion

    }
}
