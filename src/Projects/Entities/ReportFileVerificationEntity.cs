using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using DRABELIO.database;
using DRABELIO.database.DRABELIODataSetTableAdapters;
using log4net;

namespace DRABELIO.Projects.Entities
{
    /// <summary>
    /// A report's file verification list: the ReportFileVerification row, which names the list
    /// file, and the report's VerifListItems rows, one FileVerificationListEntity per data file.
    /// </summary>
    public class ReportFileVerificationEntity : IDrabelioEntity, INotifyPropertyChanged, IComparable
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(ReportFileVerificationEntity));

        private readonly DRABELIODataSet.ReportFileVerificationRow _reportFileVerificationRow;
        private string _fileName;
        private bool _isDirty;

        /// <param name="reportFileVerificationRow">The report's verification row</param>
        /// <param name="fileTypes">The file format codes of the project's state, handed to each item</param>
        public ReportFileVerificationEntity(DRABELIODataSet.ReportFileVerificationRow reportFileVerificationRow, IEnumerable<string> fileTypes)
        {
            _reportFileVerificationRow = reportFileVerificationRow;
            FileTypes = fileTypes;
            FileVerificationLists = new ObservableCollection<FileVerificationListEntity>();
            Update();
            LoadItems();
            // Update goes through the FileName setter, which marks the entity dirty.
            _isDirty = false;
        }

        private void Update()
        {
            FileName = _reportFileVerificationRow.FileName;
        }

        private void LoadItems()
        {
            VerifListItemsTableAdapter verifListItemsTableAdapter = null;
            try
            {
                verifListItemsTableAdapter = new VerifListItemsTableAdapter();
                foreach (var item in verifListItemsTableAdapter.GetDataByReportId(ReportId).Select(row => new FileVerificationListEntity(row, FileTypes)))
                {
                    FileVerificationLists.Add(item);
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex.Message, ex);
            }
            finally
            {
                if (verifListItemsTableAdapter != null)
                {
                    verifListItemsTableAdapter.Dispose();
                }
            }
        }

        /// <summary>
        /// Saves the list's file name, then every item. Returns false, and logs, if any save fails.
        /// </summary>
        public bool Commit()
        {
            ReportFileVerificationTableAdapter tableAdapter = null;
            var result = false;
            try
            {
                _reportFileVerificationRow.FileName = FileName;
                tableAdapter = new ReportFileVerificationTableAdapter();
                tableAdapter.Update(_reportFileVerificationRow);
                _reportFileVerificationRow.AcceptChanges();
                result = true;
                foreach (FileVerificationListEntity item in FileVerificationLists)
                {
                    result = item.Commit() && result;
                }
                if (result)
                {
                    _isDirty = false;
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex.Message, ex);
            }
            finally
            {
                if (tableAdapter != null)
                {
                    tableAdapter.Dispose();
                }
            }
            return result;
        }

        /// <summary>
        /// Reverts the file name and every item to their rows. Items already inserted into or
        /// deleted from the database stay as they are.
        /// </summary>
        public bool Cancel()
        {
            Update();
            foreach (FileVerificationListEntity item in FileVerificationLists)
            {
                item.Cancel();
            }
            _isDirty = false;
            return true;
        }

        public int ReportId
        {
            get { return _reportFileVerificationRow.ReportId; }
        }

        public IEnumerable<string> FileTypes { get; private set; }

        public ObservableCollection<FileVerificationListEntity> FileVerificationLists { get; private set; }

        public string FileName
        {
            get { return _fileName; }
            set
            {
                if (_fileName != value)
                {
                    _fileName = value;
                    NotifyPropertyChanged("FileName");
                }
            }
        }

        /// <summary>
        /// The list is inserted, named, with its report, so it is never new.
        /// </summary>
        public bool IsNew
        {
            get { return false; }
        }

        /// <summary>
        /// Dirty at this level, or in any of the items.
        /// </summary>
        public bool IsDirty
        {
            get { return _isDirty || FileVerificationLists.Any(p => p.IsDirty); }
            set { _isDirty = value; }
        }

        /// <summary>
        /// Valid with a file name and every item valid. The setter ignores writes, so the value is
        /// always computed.
        /// </summary>
        public bool IsValid
        {
            get { return !string.IsNullOrEmpty(FileName) && FileVerificationLists.All(p => p.IsValid); }
            set
            {
            }
        }

        #region Implementation of INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        protected void NotifyPropertyChanged(String sProp)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(sProp));
            _isDirty = true;
        }

        #endregion

        /// <summary>
        /// Lists sort by their report id; any other argument throws ArgumentException.
        /// </summary>
        public int CompareTo(object obj)
        {
            if (obj is ReportFileVerificationEntity)
            {
                return ReportId.CompareTo(((ReportFileVerificationEntity)obj).ReportId);
            }
            throw new ArgumentException("Object is not a ReportFileVerificationEntity");
        }
    }
}
