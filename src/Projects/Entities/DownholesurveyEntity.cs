/*
 * Wraps one downhole survey data row and its template file row as an editable entity. Update
 * copies the file name and comments out of the rows into fields, and the change-notifying
 * properties mark the entity dirty when those fields are edited. Commit writes both values back
 * into the rows, saves them to the database and clears the dirty flag. Cancel reloads the fields
 * from the rows, discarding edits. Entities sort by the survey row's ID.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using log4net;
using DRABELIO.database;
using DRABELIO.database.DRABELIODataSetTableAdapters;

namespace DRABELIO.Projects.Entities
{
    public class DownholesurveyEntity : IDrabelioEntity, INotifyPropertyChanged, IComparable
    {
        #region privates
        // Logging
        private static readonly ILog Log = LogManager.GetLogger(typeof (DownholesurveyEntity));

        /// <summary>
        /// Never filled here; IsValid reports true only while this list is empty.
        /// </summary>
        private readonly List<Object> _isInvalidElements = new List<Object>();

        private bool _isDirty;
        private bool _isValid;

        private readonly DRABELIODataSet.DrillholeLocationDownholSurveyRow _downholSurveyRow;

        private string _fileName;
        private string _comments;

        #endregion

        #region constructor

        /// <summary>
        /// TemplateFilesRow must be assigned before Update, because Update reads it.
        /// </summary>
        public DownholesurveyEntity(DRABELIODataSet.DrillholeLocationDownholSurveyRow surveyrow, DRABELIODataSet.TemplateFilesRow templateFilesRow)
        {
            TemplateFilesRow = templateFilesRow;
            _downholSurveyRow = surveyrow;
            Update();
            // Update sets FileName and Comments through their setters, which mark the entity
            // dirty, so the flags are reset afterwards.
            _isValid = false;
            _isDirty = false;
        }
        
        private void Update()
        {
            try
            {
                // Null columns become empty strings. If reading a row throws, the error is logged
                // and the remaining fields keep their previous values.
                FileName = TemplateFilesRow.IsFileNameNull() ? string.Empty : TemplateFilesRow.FileName;

                Comments = _downholSurveyRow.IsCommentsNull() ? string.Empty : _downholSurveyRow.Comments;
            }
            catch (Exception ex)
            {
                Log.Error(ex.Message, ex);
            }
        }
        #endregion
        #region IDrabelioEntity

        public List<Object> IsInvalidElements
        {
            get
            {
                return _isInvalidElements;
            }
        }

        public DRABELIODataSet.TemplateFilesRow TemplateFilesRow { get; set; }

        /// <summary>
        /// Returns true only if both rows are saved; any exception is logged and yields false.
        /// </summary>
        public bool Commit()
        {
            DrillholeLocationDownholSurveyTableAdapter downholeSurveyAdapter = null;
            TemplateFilesTableAdapter templateFileAdapter = null;
            bool Commited = false;
            try
            {
                TemplateFilesRow.FileName = _fileName;
                _downholSurveyRow.Comments = Comments;

                downholeSurveyAdapter = new DrillholeLocationDownholSurveyTableAdapter();
                // The survey row is saved and accepted before the template row. If the template
                // save then fails, the survey change stays stored and Commit still returns false.
                downholeSurveyAdapter.Update(_downholSurveyRow);
                // AcceptChanges marks the row unchanged, so a later Update call does not resend
                // it.
                _downholSurveyRow.AcceptChanges();

                templateFileAdapter = new TemplateFilesTableAdapter();
                templateFileAdapter.Update(TemplateFilesRow);
                TemplateFilesRow.AcceptChanges();
                _isDirty = false;

                _isValid = true;
                IsNew = false;
                Commited = true;
            }
            catch (Exception ex)
            {
                Log.Error(ex.Message, ex);
            }
            finally
            {
                // Either adapter may still be null when construction of the other one threw.
                if(downholeSurveyAdapter != null)
                    downholeSurveyAdapter.Dispose();
                if(templateFileAdapter != null)
                    templateFileAdapter.Dispose();
            }
            return Commited;
        }

        public bool Cancel()
        {
            // Reloading raises change notifications whenever a value differs, which sets the dirty
            // flag, so the flag is cleared afterwards.
            Update();
            _isDirty = false;
            return true;
        }

        public bool IsDirty
        {
            get { return _isDirty; }
            set { _isDirty = value; }
        }

        public bool IsNew { get; set; }

        public bool IsValid
        {
            // Computed from the invalid-element list; the value stored by the setter is not read
            // here.
            get { return IsInvalidElements.Count == 0; }
            set { _isValid = value; }
        }
        #endregion

        public int DrillHoleId
        {
            get
            {
                return _downholSurveyRow.DrillHoleId;
            }
        }
        /// <summary>
        /// Returns the survey row's ID, the same key CompareTo uses.
        /// </summary>
        public int TemplateId 
        {
            get
            {
                return _downholSurveyRow.ID;
            }
        }
        public int ReportId 
        {
            get 
            { 
                return _downholSurveyRow.ReportId;
            }
        }

        public string FileName 
        {
            get { return _fileName; }
            set
            {
                // Assigning the current value raises no event and leaves the dirty flag unchanged.
                if (value != _fileName)
                {
                    _fileName = value;
                    NotifyPropertyChanged("FileName");
                }
            }
        }

        public string Comments
        {
            get { return _comments; }
            set
            {
                if (value != _comments)
                {
                    _comments = value;
                    NotifyPropertyChanged("Comments");
                }
            }
        }

        #region Notification of changes
        public event PropertyChangedEventHandler PropertyChanged;
        protected void NotifyPropertyChanged(String sProp)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(sProp));

            // Every raised change, including those from Update, marks the entity dirty, whether or
            // not anyone is subscribed.
            _isDirty = true;
        }
        #endregion

        public int CompareTo(object obj)
        {
            int compareResult = 0;
            // A null argument also fails this test, so it throws instead of sorting first. For IDs
            // 3 and 7, the result is negative.
            if (obj is DownholesurveyEntity)
            {
                DownholesurveyEntity other = obj as DownholesurveyEntity;
                compareResult = _downholSurveyRow.ID.CompareTo(other._downholSurveyRow.ID);
            }
            else
            {
                throw new ArgumentException("Object is not a name DownholesurveyEntity");
            }
            return compareResult;
        }
    }
}
