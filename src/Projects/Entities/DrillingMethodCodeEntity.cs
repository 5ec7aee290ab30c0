/*
 * Wraps one drilling-method data row as an editable, bindable entity. The constructor loads the
 * row's values through the property setters, and edits then raise PropertyChanged and mark the
 * entity dirty. IsValid checks the edited values, and SaveChanges writes them back to the same row
 * through a table adapter. A description containing "other" in any letter case makes a free-text
 * field visible through OtherDescriptionVisibility, and that text becomes the row's Description.
 * Entities sort by drill code through CompareTo.
 */
using System;
using System.Linq;
using DRABELIO.database.DRABELIODataSetTableAdapters;
using DRABELIO.database;
using DRABELIO.enums;
using System.Collections.ObjectModel;
using System.Windows;
using System.ComponentModel;

namespace DRABELIO.Projects.Entities
{
    public class DrillingMethodCodeEntity : INotifyPropertyChanged, IComparable
    {

        string _drillCode;
        string _drillDescription;
        string _otherDescription;
        string _company;
        DrabelioTemplateTypes _templateTypeId;

        /// <summary>
        /// Values are assigned through the setters, but no handler can be attached yet, so no
        /// notification fires and IsDirty stays false after construction. The template type is kept
        /// only to be written into the row on save.
        /// </summary>
        public DrillingMethodCodeEntity(DRABELIODataSet.DrillingMethodsRow row, DrabelioTemplateTypes templateTypeId)
        {
            _templateTypeId = templateTypeId;
            DrillingMethodRow = row;
            // Set before DrillDescription because that setter overwrites it whenever the row's
            // description differs from the current field.
            OtherDescriptionVisibility = Visibility.Hidden;
            DrillCode = DrillingMethodRow.DrillingMethodCode;
            DrillDescription = DrillingMethodRow.DrillingMethodDesc;
            DrillingMethodOther = DrillingMethodRow.DrillingMethodOther;
            DrillCompany = DrillingMethodRow.DrillingCompany;
        }



        /// <summary>
        /// Copies every edited field to the row, marks it as no longer new and writes it through
        /// the table adapter. A failed write throws to the caller.
        /// </summary>
        public void SaveChanges()
        {
            DrillingMethodRow.DrillingMethodCode = _drillCode;
            DrillingMethodRow.DrillingCompany = _company;
            DrillingMethodRow.DrillingMethodDesc = _drillDescription;
            DrillingMethodRow.TemplateTypeID = (short)_templateTypeId;
            DrillingMethodRow.IsNew = false;
            DrillingMethodRow.DrillingMethodOther = _otherDescription;
            // The check is case-insensitive. For example, a description of "Other (specify)"
            // stores the other text as Description, while "Rotary" stores the description itself.
            if (DrillingMethodRow.DrillingMethodDesc.ToUpper().Contains("OTHER"))
            {
                DrillingMethodRow.Description = _otherDescription;
                
            }
            else
            {
                DrillingMethodRow.Description = _drillDescription;
            }

            // The adapter is created per save and disposed right after the update, so no
            // connection state is kept between saves.
            using (DrillingMethodsTableAdapter adapter = new DrillingMethodsTableAdapter()) { 
                adapter.Update(DrillingMethodRow);
            }
        }

        /// <summary>
        /// Code and description must both be non-empty. If the description contains "other" in any
        /// case, the other text must be non-empty too. For example, code "X", description "Other"
        /// and empty other text gives false.
        /// </summary>
        public bool IsValid()
        {

            var valid = (!(string.IsNullOrEmpty(_drillCode) || string.IsNullOrEmpty(_drillDescription)));
            
            if (valid)
            {
                if (_drillDescription.ToUpper().Contains("OTHER")) //special case
                {
                    valid = !(string.IsNullOrEmpty(_otherDescription));
                }
            }

            return valid;
        }


        public bool IsNew
        {
            get
            {
                // Reads the row's flag live, so it turns false once SaveChanges has run.
                return DrillingMethodRow.IsNew;
            }
        }

        public bool IsSelected { get; set; }

        public static ObservableCollection<string> DrillingMethodsDescription
        {
            get;
            set;
        }

        public DRABELIODataSet.DrillingMethodsRow DrillingMethodRow
        {
            get;
            set;
        }

        /// <summary>
        /// Only NotifyPropertyChanged sets this, and only when a handler is attached. Nothing shown
        /// clears it.
        /// </summary>
        public bool IsDirty { get; set; }

        #region Properties

        public string DrillCode
        {
            get
            {
                return _drillCode;
            }
            set
            {
                if (value != _drillCode)
                {
                    _drillCode = value;
                    NotifyPropertyChanged("DrillCode");
                }
            }
        }

        /// <summary>
        /// This property raises no notification itself. The DrillDescription setter raises one for
        /// it after changing it.
        /// </summary>
        public Visibility OtherDescriptionVisibility
        {
            get;
            set;
        }

        public string DrillDescription
        {
            get
            {
                return _drillDescription;
            }
            set
            {
                if (value != _drillDescription)
                {
                    _drillDescription = value;
                    NotifyPropertyChanged("DrillDescription");
                    // The same case-insensitive "other" test as in IsValid and SaveChanges, so the
                    // visible field matches the one that is validated and saved.
                    if (value.ToUpper().Contains("OTHER"))
                    {
                        OtherDescriptionVisibility = Visibility.Visible;
                    }
                    else
                    {
                        OtherDescriptionVisibility = Visibility.Hidden;
                    }
                    NotifyPropertyChanged("OtherDescriptionVisibility");

                }
            }
        }

        public string DrillCompany
        {
            get
            {
                return _company;
            }
            set
            {
                if (value != _company)
                {
                    _company = value;
                    NotifyPropertyChanged("DrillCompany");
                }
            }
        }

        public string DrillingMethodOther
        {
            get
            {
                return _otherDescription;
            }
            set
            {
                if (value != _otherDescription)
                {
                    _otherDescription = value;
                    NotifyPropertyChanged("DrillingMethodOther");
                }
            }
        }



        #endregion
        #region Property Changed Notify

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Without any subscriber, nothing is raised and the dirty flag is left as it is.
        /// </summary>
        protected void NotifyPropertyChanged(String sProp)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(sProp));
                IsDirty = true;
            }
        }

        #endregion
        /// <summary>
        /// Orders entities by DrillCode using culture-sensitive string comparison. Any argument
        /// that is not an entity, including null, raises an ArgumentException.
        /// </summary>
        public int CompareTo(object obj)
        {
            int result = 0;
            if (obj is DrillingMethodCodeEntity)
            {
                DrillingMethodCodeEntity cde = obj as DrillingMethodCodeEntity;
                result = this.DrillCode.CompareTo(cde.DrillCode);
            }
            else
            {
                throw new ArgumentException("Object is not a Column Drill code entity");
            }
            return result;
        }
    }
}
