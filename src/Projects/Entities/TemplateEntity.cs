/*
 * Wraps one Templates row and its TemplateFiles row as an editable entity that raises
 * PropertyChanged and tracks unsaved edits. UpdateEntity copies the rows into backing fields
 * through the setters, turning null columns into 0 or empty strings, and then clears the dirty
 * flag; Cancel simply calls it again. Commit writes the fields back and saves the Templates row
 * before the TemplateFiles row, accepting each row after its save. If anything throws, it rejects
 * both rows. Instances sort by TemplateId.
 */
using System;
using System.ComponentModel;

using DRABELIO.database;
using DRABELIO.database.DRABELIODataSetTableAdapters;
using DRABELIO.enums;
using log4net;

namespace DRABELIO.Projects.Entities
{
    public class TemplateEntity : IDrabelioEntity, INotifyPropertyChanged,IComparable
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(TemplateEntity));

        /// <summary>
        /// Both rows are stored before UpdateEntity reads them. A failure while loading is not
        /// caught here and propagates out of the constructor.
        /// </summary>
        public TemplateEntity(DRABELIODataSet.TemplatesRow templatesRow,
            DRABELIODataSet.TemplateFilesRow templateFilesRow)
        {
            TemplatesRow = templatesRow;
            TemplateFilesRow = templateFilesRow;
            UpdateEntity();
        }

        /// <summary>
        /// Public, so callers can resync the entity after the rows change elsewhere. Each setter
        /// call may raise PropertyChanged and set _isDirty, which is why the flag is cleared at the
        /// end. TemplateID, TemplateTypeID and FileName are read without a null test.
        /// </summary>
        public void UpdateEntity()
        {
            // A null project or report ID loads as 0, and Commit then writes 0 back, so the saved
            // row holds 0 rather than null.
            this.ProjectId = TemplatesRow.IsProjectIdNull() ? 0 : TemplatesRow.ProjectId;
            this.ReportId = TemplatesRow.IsReportIdNull() ? 0 : TemplatesRow.ReportId;
            this.TemplateId = TemplatesRow.TemplateID;
            // A C# enum cast does not check the value, so a stored type ID with no matching
            // DrabelioTemplateTypes member still loads without error.
            this.TemplateTypeId = (enums.DrabelioTemplateTypes)TemplatesRow.TemplateTypeID;
            this.RowsCountNum = TemplatesRow.IsRowsCountNumNull() ? 0 : TemplatesRow.RowsCountNum;
            this.VertDatumLevel = TemplatesRow.IsVertDatumLevelNull() ? 0 : TemplatesRow.VertDatumLevel;
            this.LocationMethodCode = TemplatesRow.IsLocationMethodCodeNull() ? string.Empty : TemplatesRow.LocationMethodCode;
            this.LocationMethodOther = TemplatesRow.IsLocationMethodOtherNull() ? string.Empty : TemplatesRow.LocationMethodOther;
            this.SurveyCompanyDesc = TemplatesRow.IsSurveyCompanyDescNull() ? string.Empty : TemplatesRow.SurveyCompanyDesc;
            this.CommentDesc = TemplatesRow.IsCommentDescNull() ? string.Empty : TemplatesRow.CommentDesc;
            this.DownholeSurveyFlag = TemplatesRow.IsDownholeSurveyFlagNull() ? string.Empty : TemplatesRow.DownholeSurveyFlag;
            this.MetaFileName = TemplatesRow.IsMetaFileNameNull() ? string.Empty : TemplatesRow.MetaFileName;
            this.HoleCollarSurveyInstrument = TemplatesRow.IsHoleCollarSurveyInstrumentNull() ? string.Empty: TemplatesRow.HoleCollarSurveyInstrument;
            this.HoleCollarSurveyInstrumentOther = TemplatesRow.IsHoleCollarSurveyInstrumentOtherNull() ? string.Empty : TemplatesRow.HoleCollarSurveyInstrumentOther;
            this.TemplateFileName = TemplateFilesRow.FileName;

            _isDirty = false;
        }

        /// <summary>
        /// Returns true only if both adapter updates complete. TemplateId is not written back, so
        /// this method never changes the row's TemplateID.
        /// </summary>
        public bool Commit()
        {
            TemplatesTableAdapter ta = null;
            TemplateFilesTableAdapter tfa = null;
            bool retSuccess = false;
            try
            {
                // The adapters are created inside the try, so a failure while constructing them is
                // also caught. The finally disposes whichever adapters were created.
                ta = new TemplatesTableAdapter();
                tfa = new TemplateFilesTableAdapter();

                TemplatesRow.ProjectId = ProjectId;
                TemplatesRow.ReportId = ReportId;
                // The row's TemplateTypeID takes a short, so the enum is stored through its
                // numeric value; a member whose value is 4 is written as 4.
                TemplatesRow.TemplateTypeID = (short) TemplateTypeId;
                TemplatesRow.RowsCountNum = RowsCountNum;
                TemplatesRow.VertDatumLevel = VertDatumLevel;
                TemplatesRow.LocationMethodCode = LocationMethodCode;
                TemplatesRow.LocationMethodOther = LocationMethodOther;
                TemplatesRow.SurveyCompanyDesc = SurveyCompanyDesc;
                TemplatesRow.CommentDesc = CommentDesc;
                TemplatesRow.DownholeSurveyFlag = DownholeSurveyFlag;
                TemplatesRow.MetaFileName = MetaFileName;
                TemplatesRow.HoleCollarSurveyInstrument = HoleCollarSurveyInstrument;
                TemplatesRow.HoleCollarSurveyInstrumentOther = HoleCollarSurveyInstrumentOther;

                ta.Update(TemplatesRow);
                // Once accepted, this row's values count as original. If the TemplateFiles update
                // below throws, RejectChanges in the catch keeps this row at its new values.
                TemplatesRow.AcceptChanges();

                // The file name is copied only after the Templates save, so a failure in that save
                // leaves TemplateFilesRow unchanged.
                TemplateFilesRow.FileName = TemplateFileName;
                tfa.Update(TemplateFilesRow);
                TemplateFilesRow.AcceptChanges();
                retSuccess = true;

                // IsNew, IsValid and the dirty flag change only on success; a failed Commit leaves
                // all three as they were.
                this.IsNew = false;
                this.IsValid = true;
                _isDirty = false;
            }
            catch (Exception ex)
            {
                Log.Error(ex.Message, ex);
                // The rows go back to their saved values, so Cancel undoes the edits.
                TemplatesRow.RejectChanges();
                TemplateFilesRow.RejectChanges();
            }
            finally
            {
                if (ta != null)
                {
                    ta.Dispose();
                }
                if( tfa != null )
                {
                    tfa.Dispose();
                }
            }

            return(retSuccess);
        }

        /// <summary>
        /// Always returns true. It re-reads the rows, which hold the last saved values once a
        /// Commit has either accepted or rejected them.
        /// </summary>
        public bool Cancel()
        {
            this.UpdateEntity();
            return (true);
        }

        #region Fileds visible to subsystem 
        /// <summary>
        /// Set false by a successful Commit; nothing in this class sets it true.
        /// </summary>
        public bool IsNew { get; set; }

        private bool _isDirty;

        /// <summary>
        /// The setter assigns without a change check or notification, and the next property change
        /// sets the flag true again.
        /// </summary>
        public bool IsDirty
        {
            get
            {
                return _isDirty;
            }
            set
            {
                _isDirty = value;
            }
        }

        /// <summary>
        /// Set true by a successful Commit; nothing in this class sets it false.
        /// </summary>
        public bool IsValid { get; set; }
        /// <summary>
        /// The Templates row is fixed by the constructor through the private setter, while
        /// TemplateFilesRow can be replaced by callers.
        /// </summary>
        public DRABELIODataSet.TemplatesRow TemplatesRow { get; private set; }
        public DRABELIODataSet.TemplateFilesRow TemplateFilesRow { get; set; }

        /// <summary>
        /// This setter and most string setters below compare references with ReferenceEquals. If
        /// the field holds "A" and a separately built string with the same text "A" is assigned,
        /// the setter stores it, raises PropertyChanged and marks the entity dirty.
        /// </summary>
        public string TemplateFileName
        {
            get
            {
                return _fileName;
            }
            set
            {
                if (!ReferenceEquals(_fileName, value) && !ReferenceEquals(_fileName, value))
                {
                    _fileName = value;
                    NotifyPropertyChanged("TemplateFileName");
                }
            }
        }


        private int _templateId;

        /// <summary>
        /// The numeric and enum setters compare by value, so assigning the current number again
        /// raises nothing and leaves the dirty flag alone.
        /// </summary>
        public int TemplateId
        {
            get
            {
                return _templateId;
            }
            set
            {
                if (_templateId != value)
                {
                    _templateId = value;
                    NotifyPropertyChanged("TemplateId");
                }
            }
        }

        private DrabelioTemplateTypes _templateTypeId;

        /// <summary>
        /// Holds whatever value UpdateEntity's cast produced, and Commit writes that value back
        /// unchanged through the short conversion.
        /// </summary>
        public DrabelioTemplateTypes TemplateTypeId
        {
            get
            {
                return _templateTypeId;
            }
            set
            {
                if (_templateTypeId != value)
                {
                    _templateTypeId = value;
                    NotifyPropertyChanged("TemplateTypeId");
                }
            }
        }

        private int _projectId;
        public int ProjectId
        {
            get
            {
                return _projectId;
            }
            set
            {
                if (_projectId != value)
                {
                    _projectId = value;
                    NotifyPropertyChanged("ProjectId");
                }
            }
        }

        private int _reportId;

        public int ReportId
        {
            get
            {
                return _reportId;
            }
            set
            {
                if (_reportId != value)
                {
                    _reportId = value;
                    NotifyPropertyChanged("ReportId");
                }
            }
        }

        private string _locationMethodOther;

        public string LocationMethodOther
        {
            get
            {
                return _locationMethodOther;
            }
            set
            {
                if (!ReferenceEquals(_locationMethodOther, value))
                {
                    _locationMethodOther = value;
                    NotifyPropertyChanged("LocationMethodOther");
                }
            }
        }

        private string _locationMethodCode;

        public string LocationMethodCode
        {
            get
            {
                return _locationMethodCode;
            }
            set
            {

                // Unlike the neighbouring string setters, this one uses !=, which compares
                // contents, so equal text from a different string instance raises no event.
                if (_locationMethodCode != value)
                {
                    _locationMethodCode = value;
                    NotifyPropertyChanged("LocationMethodCode");
                }
            }
        }

        private int _rowsCountNum;

        public int RowsCountNum
        {
            get
            {
                return _rowsCountNum;
            }
            set
            {

                if (_rowsCountNum != value)
                {
                    _rowsCountNum = value;
                    NotifyPropertyChanged("RowsCountNum");
                }
            }
        }

        private string _surveyCompanyDesc;

        public string SurveyCompanyDesc
        {
            get
            {
                return _surveyCompanyDesc;
            }
            set
            {
                if (!ReferenceEquals(_surveyCompanyDesc, value))
                {
                    _surveyCompanyDesc = value;
                    NotifyPropertyChanged("SurveyCompanyDesc");
                }
            }
        }


        private int _vertDatumLevel;

        public int VertDatumLevel
        {
            get
            {
                return _vertDatumLevel;
            }
            set
            {
                if (_vertDatumLevel != value)
                {
                    _vertDatumLevel = value;
                    NotifyPropertyChanged("VertDatumLevel");
                }
            }
        }


        private string _downholeSurveyFlag;

        public string DownholeSurveyFlag
        {
            get
            {
                return _downholeSurveyFlag;
            }
            set
            {
                if (!ReferenceEquals(_downholeSurveyFlag, value))
                {
                    _downholeSurveyFlag = value;
                    NotifyPropertyChanged("DownholeSurveyFlag");
                }
            }
        }

        private string _commentDesc;

        public string CommentDesc
        {
            get
            {
                return _commentDesc;
            }
            set
            {
                if (!ReferenceEquals(_commentDesc, value))
                {
                    _commentDesc = value;
                    NotifyPropertyChanged("CommentDesc");
                }
            }
        }

        private string _holeCollarSurveyInstrumentOther;

        public string HoleCollarSurveyInstrumentOther
        {
            get
            {
                return _holeCollarSurveyInstrumentOther;
            }
            set
            {
                if (!ReferenceEquals(_holeCollarSurveyInstrumentOther, value))
                {
                    _holeCollarSurveyInstrumentOther = value;
                    NotifyPropertyChanged("HoleCollarSurveyInstrumentOther");
                }
            }
        }

        private string _holeCollarSurveyInstrument;

        public string HoleCollarSurveyInstrument
        {
            get
            {
                return _holeCollarSurveyInstrument;
            }
            set
            {
                if (!ReferenceEquals(_holeCollarSurveyInstrument, value))
                {
                    _holeCollarSurveyInstrument = value;
                    NotifyPropertyChanged("HoleCollarSurveyInstrument");
                }
            }
        }

        private string _metaFileName;

        public string MetaFileName
        {
            get
            {
                return _metaFileName;
            }
            set
            {
                if (!ReferenceEquals(value, _metaFileName))
                {
                    _metaFileName = value;
                    NotifyPropertyChanged("MetaFileName");
                }
            }
        }

        private int _fileId;
        private string _fileName;
        #endregion

        #region Events
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion

        #region Methods

        /// <summary>
        /// Marks the entity dirty whether or not anyone is subscribed. The delegate is copied
        /// first, so an unsubscribe between the test and the call cannot leave a null to invoke.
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
        /// Orders by TemplateId, so sorting gives ascending IDs; for example, 12 comes before 15. A
        /// null or an object of another type throws ArgumentException, because the type test fails
        /// for both.
        /// </summary>
        public int CompareTo(object obj)
        {
            int retCode = 0;
            if (obj is TemplateEntity)
            {
                TemplateEntity other = (obj as TemplateEntity);
                retCode = this.TemplateId.CompareTo(other.TemplateId);
            }
            else
            {
                throw new ArgumentException("Object is not a name Template Entity");
            }
            return (retCode);
        }
    }
}
