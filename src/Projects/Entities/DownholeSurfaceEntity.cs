/*
 * Wraps one drill-hole surface analysis row, together with its surface and QA template file rows,
 * as a bindable entity. The constructor and Cancel load the comments, job number,
 * more-than-one-job flag and file name from the rows into fields, turning database nulls into
 * empty text or false. Commit writes these fields back, saves all three rows through table
 * adapters, and then accepts or rejects the rows' changes. Every property notification marks the
 * entity dirty. Validity depends on the invalid-element list and on having either a job number or
 * the more-than-one flag. Entities sort by the analysis row's ID.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using log4net;
using DRABELIO.database.DRABELIODataSetTableAdapters;

namespace DRABELIO.Projects.Entities
{
    public class DownholeSurfaceEntity : IDrabelioEntity, INotifyPropertyChanged, IComparable
    {

        public bool IsNew { get; set; }

        /// <summary>
        /// Elements flagged as invalid. The list reference never changes but its contents do, and
        /// any entry makes IsValid false.
        /// </summary>
        private readonly List<Object> _isInvalidElements = new List<object>();

        private readonly database.DRABELIODataSet.DrillHoleSurfaceAnalysisRow _drillHoleSurfaceAnalysisRow;
        private string _comments;
        private string _jobNumber;
        private string _fileName;
        private bool _moreThanJobNumber;
        private database.DRABELIODataSet.TemplateFilesRow _templateFileRow;
        private database.DRABELIODataSet.TemplateFilesRow _qaFileRow;

        // Obtain a reference to the application Log.  The first parameter must be a valid logging context, and can be whatever you want.
        private static readonly ILog Log = LogManager.GetLogger(typeof(DownholeSurfaceEntity));

        public DownholeSurfaceEntity(database.DRABELIODataSet.DrillHoleSurfaceAnalysisRow drillHoleSurfaceAnalysisRow, database.DRABELIODataSet.TemplateFilesRow surfaceFileRow, database.DRABELIODataSet.TemplateFilesRow qaRow)
        {
            
            _drillHoleSurfaceAnalysisRow = drillHoleSurfaceAnalysisRow;
            _qaFileRow = qaRow;
            _templateFileRow = surfaceFileRow;
            // Update runs every setter, and NotifyPropertyChanged sets IsDirty, so the flag is
            // cleared afterwards to leave a freshly loaded entity clean.
            Update();
            IsDirty = false;
        }


        private void Update()
        {
            Comments = _drillHoleSurfaceAnalysisRow.IsCommentsNull()
                           ? string.Empty
                           : _drillHoleSurfaceAnalysisRow.Comments;
            JobNumber = _drillHoleSurfaceAnalysisRow.IsJobNumberNull()
                            ? string.Empty
                            : _drillHoleSurfaceAnalysisRow.JobNumber;
            MoreThanJobNumber = !_drillHoleSurfaceAnalysisRow.IsMoreThanOneJobNumberNull() &&
                                _drillHoleSurfaceAnalysisRow.MoreThanOneJobNumber;

            FileName = _templateFileRow.IsFileNameNull() ? "" : _templateFileRow.FileName;

            // The setters notify only on change, so these two are raised again to refresh bindings
            // even when reloading gives the same values.
            NotifyPropertyChanged("JobNumber");
            NotifyPropertyChanged("FileName");
        }

       /// <summary>
       /// Saves in order: the analysis row, then the surface file row with the current FileName,
       /// then the QA row, whose FileName the QaFileName setter has already written. On success it
       /// clears IsNew and IsDirty and returns true. Any exception is logged and false is returned,
       /// with the edited fields left as they are.
       /// </summary>
       public bool Commit()
        {
          DrillHoleSurfaceAnalysisTableAdapter drillHoleSurfaceAnalysisTableAdapter=null;
          TemplateFilesTableAdapter templateFilesTableAdapter=null;
            bool returnResult = false;
            try
            {
                drillHoleSurfaceAnalysisTableAdapter = new DrillHoleSurfaceAnalysisTableAdapter();
                _drillHoleSurfaceAnalysisRow.Comments = Comments;
                _drillHoleSurfaceAnalysisRow.JobNumber = JobNumber;
                _drillHoleSurfaceAnalysisRow.MoreThanOneJobNumber = MoreThanJobNumber;

                drillHoleSurfaceAnalysisTableAdapter.Update(_drillHoleSurfaceAnalysisRow);
                // AcceptChanges marks the row unchanged after the save, so a later RejectChanges
                // cannot go back past this point.
                _drillHoleSurfaceAnalysisRow.AcceptChanges();

                templateFilesTableAdapter = new TemplateFilesTableAdapter();


                TemplateFilesRow.FileName = FileName;

                templateFilesTableAdapter.Update(TemplateFilesRow);
                templateFilesTableAdapter.Update(_qaFileRow);
                TemplateFilesRow.AcceptChanges();
                _qaFileRow.AcceptChanges();
                IsNew = false;
                IsDirty = false;
                returnResult = true;
                IsValid = true;
            }
            catch (Exception e)
            {
                Log.Error(e.Message, e);
                // The rows go back to their saved values, so Cancel undoes the edits.
                _drillHoleSurfaceAnalysisRow.RejectChanges();
                TemplateFilesRow.RejectChanges();
            }
            finally
            {
                // Either adapter may still be null if the failure came before it was created.
                if (drillHoleSurfaceAnalysisTableAdapter != null)
                {
                    drillHoleSurfaceAnalysisTableAdapter.Dispose();
                }
                if (templateFilesTableAdapter != null)
                {
                    templateFilesTableAdapter.Dispose();
                }              

            }
           return returnResult;
        }

        /// <summary>
        /// Reloads the fields from the rows and always returns true. QaFileName reads and writes
        /// the QA row directly, so it keeps whatever value was last set.
        /// </summary>
        public bool Cancel()
        {            
            Update();
            IsDirty = false;
            return true;
        }
        #region Properties
        public List<object> IsInvalidElements
        {
            get { return _isInvalidElements; }
        }
        public bool IsDirty { get; set; }
        /// <summary>
        /// Example: JobNumber "" with MoreThanJobNumber false is invalid. The same with the flag
        /// true is valid, as long as IsInvalidElements is empty.
        /// </summary>
        public bool IsValid { get
        {
            bool isValid = IsInvalidElements.Count == 0;
            if (isValid)
            {
                isValid = MoreThanJobNumber || !string.IsNullOrEmpty(JobNumber);
            }
            return isValid;
        }
        // The setter ignores its value, so validity always comes from the getter.
        set{}}
        public int DrillHoleId
        {

            get { return _drillHoleSurfaceAnalysisRow.DrillholeId; }

        }
        public int TemplateId
        {

            get { return _drillHoleSurfaceAnalysisRow.ID; }

        }

        public string FileName
        {
            get { return _fileName; }
            set
            {
                if (value != _fileName)
                {
                    _fileName = value;
                    NotifyPropertyChanged("FileName");
                }
            }
        }
        public string QaFileName
        {
            // Not backed by a field: it reads and writes the QA row, so changes bypass Update and
            // reach the database on Commit.
            get { return _qaFileRow.FileName; }
            set
            {
                if (value != _qaFileRow.FileName)
                {
                    _qaFileRow.FileName = value;
                    NotifyPropertyChanged("QaFileName");
                }
            }
        }
        public database.DRABELIODataSet.TemplateFilesRow TemplateFilesRow
        {
            get { return _templateFileRow; }
        }
        public database.DRABELIODataSet.TemplateFilesRow QaTemplateFilesRow
        {
            get { return _qaFileRow; }
        }
        public string Comments
        {
            get { return _comments; }
            set
            {
                if (_comments != value)
                {
                    _comments = value;
                    NotifyPropertyChanged("Comments");
                }
            }
        }
        public string JobNumber
        {
            get { return _jobNumber; }
            set
            {
                if (_jobNumber != value)
                {
                    _jobNumber = value;
                    NotifyPropertyChanged("JobNumber");
                }
            }
        }
        public bool MoreThanJobNumber
        {
            get { return _moreThanJobNumber; }
            set
            {
                if (_moreThanJobNumber != value)
                {
                    _moreThanJobNumber = value;
                    NotifyPropertyChanged("MoreThanJobNumber");
                }
            }
        }

        #endregion
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Unlike the guard in ColumnsMappingEntity, IsDirty is set here even when no handler is
        /// attached.
        /// </summary>
        protected void NotifyPropertyChanged(string sProp)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(sProp));
            }
            IsDirty = true;
        }

        /// <summary>
        /// Orders by the analysis row's ID. A null or non-entity argument throws ArgumentException.
        /// </summary>
        public int CompareTo(Object obj)
        {
            int returnValue = 0;

            if (obj is DownholeSurfaceEntity)
            {
                DownholeSurfaceEntity other = obj as DownholeSurfaceEntity;

                returnValue = TemplateId.CompareTo(other.TemplateId);

            }
            else
            {
                throw new ArgumentException("Object is not a name DownholeSurfaceEntity");
            }
            return returnValue;
        }


    }



}
