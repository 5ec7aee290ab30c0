/*
 * Wraps one typed dataset row for a downhole survey company and instrument pair, exposing its two
 * text values as bindable properties and writing them back on commit. The constructor loads the
 * row through Update, which clears IsDirty after the property setters have marked the entity
 * dirty. Setters raise PropertyChanged only on a real change, and NotifyPropertyChanged also sets
 * IsDirty, so a selection change marks the entity dirty too. Commit copies the properties into the
 * row and saves it through a table adapter, while Cancel reloads the properties from the row.
 * Instances order by row ID.
 */
using System;
using System.ComponentModel;
using System.Linq;
using DRABELIO.database;
using DRABELIO.database.DRABELIODataSetTableAdapters;
using DRABELIO.Projects;
using log4net;
using DRABELIO;

namespace DRABELIO.Projects.Entities
{
    public class DownholeSurvyingCompanyEntity : IDrabelioEntity, INotifyPropertyChanged, IComparable
    {
        #region Private Fields

        private static readonly ILog Log = LogManager.GetLogger(typeof(DownholeSurvyingCompanyEntity));
        private String _survingCompany;
        private String _survingInstrument;
        private readonly DRABELIODataSet.DownholeSurverySurveyCompanyRow _downholeSurveyCompanyRow;
        private bool _isSelected;

        #endregion // Private Fields

        #region Constructors

        public DownholeSurvyingCompanyEntity(DRABELIODataSet.DownholeSurverySurveyCompanyRow row)
        {
            _downholeSurveyCompanyRow = row;
            // Update runs after the row is stored because it reads every value from it; no handler
            // can be attached yet, so the events its setters raise go nowhere.
            Update();
        }
        #endregion // Constructors

        #region Private methods

        /// <summary>
        /// Load the values from the row
        /// </summary>
        private void Update()
        {
            // Null columns become empty strings, which IsValid then treats as missing.
            DirectionalSurveyCompany = _downholeSurveyCompanyRow.IsDirectionalSurveyCompanyNull() ? string.Empty : _downholeSurveyCompanyRow.DirectionalSurveyCompany;
            DirectionalSurveyInstrument = _downholeSurveyCompanyRow.IsDirectionalSurveyInstrumentNull() ? string.Empty : _downholeSurveyCompanyRow.DirectionalSurveyInstrument;

            // A null IsNew column reads as false instead of reaching the typed accessor, which
            // would throw on null.
            IsNew = !_downholeSurveyCompanyRow.IsIsNewNull() && _downholeSurveyCompanyRow.IsNew;

            // Reset last, because each setter above that changed a value set IsDirty through
            // NotifyPropertyChanged.
            IsDirty = false;
        }

        #endregion // Private methods

        #region IDrabelioEntity Members

        public bool Commit()
        {
            bool result = false;

            DownholeSurverySurveyCompanyTableAdapter DownholeSurverySurveyCompanyAdapter = null;
            try
            {
                DownholeSurverySurveyCompanyAdapter = new DownholeSurverySurveyCompanyTableAdapter();

                // The row is changed before the database update. If Update throws, the row goes
                // back to its saved values while IsDirty stays true and false is returned.
                _downholeSurveyCompanyRow.IsNew = false;
                _downholeSurveyCompanyRow.DirectionalSurveyCompany = DirectionalSurveyCompany;
                _downholeSurveyCompanyRow.DirectionalSurveyInstrument = DirectionalSurveyInstrument;

                DownholeSurverySurveyCompanyAdapter.Update(_downholeSurveyCompanyRow);

                IsNew = false;
                IsDirty = false;
                result = true;
            }
            catch (Exception ex)
            {
                Log.Error(ex.Message, ex);
                // After this, the property values still hold the unsaved edits, so a following
                // Cancel replaces them with the restored row values.
                _downholeSurveyCompanyRow.RejectChanges();
            }
            finally
            {
                // The adapter is only null here when its own constructor threw.
                if (DownholeSurverySurveyCompanyAdapter != null)
                    DownholeSurverySurveyCompanyAdapter.Dispose();
            }
            return result;
        }

        public bool Cancel()
        {
            // Edits held only in the properties are discarded; the row keeps the last committed
            // values, and success is always reported.
            Update();
            return true;
        }

        public bool IsNew
        {
            get;
            set;
        }

        public bool IsDirty
        {
            get;
            set;
        }

        public DRABELIODataSet.DownholeSurverySurveyCompanyRow DownholeSurverySurveyCompanyRow
        {
            get { return _downholeSurveyCompanyRow; }
        }

        public Boolean IsSelected
        {
            get { return _isSelected; }
            set
            {
                // An unchanged value raises no event and leaves IsDirty alone; a real change marks
                // the entity dirty like any other property.
                if (value != _isSelected)
                {
                    _isSelected = value;
                    NotifyPropertyChanged("IsSelected");
                }
            }
        }
        #endregion //IDrabelioEntitiy Members

        #region Public Properties

        public bool IsValid
        {
            // For example, company "A" with an empty instrument gives false; the setter ignores
            // any value it is given.
            get { return !String.IsNullOrEmpty(DirectionalSurveyCompany) && !String.IsNullOrEmpty(DirectionalSurveyInstrument); }
            set
            {
            }
        }

        public String DirectionalSurveyCompany
        {
            get { return _survingCompany; }
            set
            {
                // String inequality compares text, so assigning the same text again neither raises
                // the event nor sets IsDirty.
                if (value != _survingCompany)
                {
                    _survingCompany = value;
                    NotifyPropertyChanged("DirectionalSurveyCompany");
                }
            }
        }

        public String DirectionalSurveyInstrument
        {
            get { return _survingInstrument; }
            set
            {
                if (value != _survingInstrument)
                {
                    _survingInstrument = value;
                    NotifyPropertyChanged("DirectionalSurveyInstrument");
                }
            }
        }

        public int Id
        {
            // Read straight from the row on each call rather than cached, so it reflects whatever
            // ID the row holds.
            get { return _downholeSurveyCompanyRow.ID; }
        }
        #endregion // Public properties

        #region INotifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;
        protected void NotifyPropertyChanged(String sProp)
        {
            // Handlers run before IsDirty is set, so they still see its previous value; IsDirty
            // itself raises no notification.
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(sProp));

            IsDirty = true;
        }
        #endregion

        #region IComparable
        public int CompareTo(object obj)
        {
            int result = 0;

            if (obj is DownholeSurvyingCompanyEntity)
            {
                DownholeSurvyingCompanyEntity other = obj as DownholeSurvyingCompanyEntity;
                // Example: IDs 3 and 7 give a negative result, so a sorted list runs in ascending
                // ID order; a null argument fails the type test above and throws.
                result = _downholeSurveyCompanyRow.ID.CompareTo(other._downholeSurveyCompanyRow.ID);
            }
            else
            {
                throw new ArgumentException("Object is not a name DownholeSurvyingCompanyEntity");
            }

            return result;
        }
        #endregion
    }
}
