using System;
using System.ComponentModel;
using System.Linq;
using log4net;
using DRABELIO.database;
using DRABELIO.Commons;

namespace DRABELIO.Projects.Entities
{
	/// <summary>
	/// Concrete implementation of a Map entity. This class provides a wrapper to a
	/// DataSet row and acts as a mediator between bound UI controls (controls which use Binding)
	/// and the DataSet row.
	/// </summary>
	public class MapEntity : IDrabelioEntity, INotifyPropertyChanged, IComparable
	{
		private static readonly ILog Log = LogManager.GetLogger(typeof(MapEntity));

		/// <summary>
		/// Constructor. Takes as input a row of data from a REF_MapsDataTable
		/// </summary>
		/// <param name="mapRow">Valid row in a DRABELIORefDataset.REF_MapsDataTable</param>
		public MapEntity(DRABELIORefDataset.REF_MapsRow mapRow)
		{
			_mapRow = mapRow;
            // No handlers are attached yet, so this load raises no events and IsDirty stays false.
            Update(); // Populate properties from the inner row object
		}

		#region IDrabelioEntity Interface part
		/// <summary>
		/// Cancels any changes the user has made (see IsDirty property) by reloading the
		/// properties from the contained DataSet row. Changes have not yet been committed to the database.
		/// </summary>
		/// <returns>True if the object's IsDirty property is reset to false.
		/// This is useful in validating the UI controls that have TwoWay bindings to the properties.</returns>
		public bool Cancel()
		{
            return Update(); // resets properties to reflect to the inner row data
		}

		/// <summary>
		/// Persist data in DataSet (normally existing as an in-memory object) to persistent storage.
		/// Typically this is not done within an entity object, but lower down in the DataAccess layer.
		/// </summary>
		/// <returns>True if data was committed to persistent storage. False if not.</returns>
        public bool Commit()
        {
           bool bSuccess = false;
            try 
            {
                bSuccess = true;
            }
            catch (Exception exc)
            {
                Log.Error(exc.Message, exc);
            }
            return bSuccess;
        }

		#endregion

		#region public properties

	    /// <summary>
	    /// Aggregated DataSet row
	    /// </summary>
	    public DRABELIORefDataset.REF_MapsRow MapsRow
	    {
	        get { return _mapRow; }
	    }

		/// <summary>
		/// A map code.
		/// </summary>
		public string MapCode
		{
			get { return _mapCode; }
			set
			{
				// Equal values raise no event, so reloading unchanged data does not mark the
				// entity dirty.
				if (value != _mapCode)
				{
					_mapCode = value;
					NotifyPropertyChanged("MapCode");
				}
			}
		}

        public bool UseMapCode
        {
            get { return _useMapCode; }
            set { if (_useMapCode != value) { _useMapCode = value; NotifyPropertyChanged("UseMapCode"); } }
        }

	    /// <summary>
	    /// Is this entity new? Property is set to true when the entity is created (usually when an
	    /// "Add" button is pressed by the user) and changed to false when Commit is called.
	    /// </summary>
	    public bool IsNew { get; set; }

	    /// <summary>
	    /// Has some value on one of its controls been changed? True if dirty. False if not. This property
	    /// is automatically set when PropertyChanged is raised.
	    /// </summary>
	    public bool IsDirty { get; set; }

	    /// <summary>
	    /// Used in validation rules to indicate that all fields required for a valid entity are populated.
	    /// The Validation rule will check if conditions for IsValid are met.
	    /// </summary>
	    public bool IsValid { get; set; }

	    public string ParentMapCode
		{
			get { return _parentMapCode; }
			set
			{
				if (value != _parentMapCode)
				{
					_parentMapCode = value;
					NotifyPropertyChanged("ParentMapCode");
				}
			}
		}

		/// <summary>
		/// The name of the map.
		/// </summary>
		public string MapName
		{
			get { return _mapName; }
			set
			{
				if (value != _mapName)
				{
					_mapName = value;
					NotifyPropertyChanged("MapName");
				}
			}
		}
		/// <summary>
		/// The slate area (scale) represented by this map.
		/// </summary>
		public string MapScale
		{
			get { return _mapScale; }
			set
			{
				if (value != _mapScale)
				{
					_mapScale = value;
					NotifyPropertyChanged("MapScale");
				}
			}
		}
		#endregion

		#region Private Methods / INotifyPropertyChanged Interface
		/// <summary>
		/// Raised by the INotifyPropertyChanged interface, and caught by the Binding on a UI element.
		/// This automatically sets the IsDirty property to true because the PropertyChanged event has
		/// been raised.
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises the PropertyChanged event
        /// </summary>
        protected void NotifyPropertyChanged(string sProp)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(sProp));
                // Dirty tracking depends on a listener: with no PropertyChanged handler, as during
                // construction, edits leave IsDirty unchanged.
                IsDirty = true;
            }
        }

	    /// <summary>
        /// Populate our local data with data from the aggregated DataRow object, typically
        /// when the UI needs to display data after it has been refreshed
        /// </summary>
	    bool Update()
	    {
	        try
	        {
                MapCode = _mapRow.MapCode;
                // Null columns become empty strings so bound controls and name sorting get a
                // non-null value.
                ParentMapCode = _mapRow.IsParentMapCodeNull() ? String.Empty : _mapRow.ParentMapCode;
	            MapName = _mapRow.IsMapNameNull() ? String.Empty : _mapRow.MapName;
                MapScale = _mapRow.IsMapScaleNull() ? String.Empty : _mapRow.MapScale;
                // First throws when no Stats entry matches the row's State. The catch then leaves
                // UseMapCode at its previous value (true on a new entity) while the fields above
                // keep their reloaded values.
                UseMapCode = DrabelioComboboxArrays.Stats.Where(p => p.Item1 == _mapRow.State).First().Item2;
                // Setters above only mark the entity dirty when a handler is attached, so clear
                // the flag here, once every field is reloaded.
                IsDirty = false;
	        }
            catch (Exception exc)
            {
                Log.Error(exc.Message, exc);
                return false;
            }
            return true;
	    }
		#endregion

		#region IComparable Interface methods

        public bool CompareUsingMapCode { get; set; }

	    /// <summary>
		/// Comparison method used to sort a collection of MapEntity
		/// </summary>
		/// <param name="obj">A MapEntity</param>
		public int CompareTo(object obj)
		{
			int iRet = 0;
			if (obj is MapEntity)
			{
				MapEntity other = obj as MapEntity;
			    // The default is false, so maps sort by name unless the flag is set on the
			    // instance doing the comparing.
			    if (CompareUsingMapCode)
			    {
                    // String.CompareTo is culture-sensitive; a null code on this instance throws,
                    // while a null on the other sorts it first.
                    iRet = MapCode.CompareTo(other.MapCode);
			    }
			    else
			    {
                    iRet = MapName.CompareTo(other.MapName);
			    }
			}
			else
			{
				// Null and any other type both land here.
				throw new ArgumentException("Object is not a Map entity");
			}

			return iRet;
		}

		#endregion

		#region Fields
	    private readonly DRABELIORefDataset.REF_MapsRow _mapRow;
		private string _mapCode;
		private string _mapName;
		private string _mapScale;
		private string _parentMapCode;
	    private bool _useMapCode = true;
		#endregion
	}
}
