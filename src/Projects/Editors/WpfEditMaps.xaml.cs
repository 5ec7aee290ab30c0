using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using DRABELIO.Commands;
using DRABELIO.Commons;
using DRABELIO.Projects.Entities;
using DRABELIO.database;
using DRABELIO.database.DRABELIORefDatasetTableAdapters;
using DRABELIO.Composite;

namespace DRABELIO.Projects.Editors
{
	/// <summary>
	/// Interaction logic for WpfEditMaps.xaml
	/// </summary>
	public partial class WpfEditMaps
	{
		#region Private

		static readonly log4net.ILog Log = log4net.LogManager.GetLogger(typeof(WpfEditMaps));

		private bool _isDragging;
		private Point _startPoint;
		private string _stateCode;

		#endregion Private

		#region Properties

		#region ProjectEntity

		/// <summary>
		/// Gets or sets the ProjectEntity
		/// </summary>
		public ProjectEntity ProjectEntity { get; set; }

		#endregion ProjectEntity

		#region ProjectMaps

		/// <summary>
		/// Gets or sets ProjectMaps
		/// </summary>
		public ObservableCollection<MapEntity> ProjectMaps { get; set; }

		#endregion ProjectMaps

		#region DisplayTitle

		/// <summary>
		/// Gets or sets the DisplayTitle
		/// </summary>
		public string DisplayTitle { get; set; }

		#endregion DisplayTitle

		#region StateMapsname

		/// <summary>
		/// Gets or sets the StateMapsname
		/// </summary>
		public string StateMapsname { get; set; }

		#endregion StateMapsname

		#region StateSelectedMapsname

		/// <summary>
		/// Gets or sets the StateSelectedMapsname
		/// </summary>
		public string StateSelectedMapsname { get; set; }

		#endregion StateSelectedMapsname

		#region StateMaps

		/// <summary>
		/// Gets or sets the StateMaps
		/// </summary>
		public ObservableCollection<Maps250K> StateMaps { get; set; }

		#endregion StateMaps

		#region StateSelectedMaps

		/// <summary>
		/// Gets or sets the StateSelectedMaps
		/// </summary>
		public ObservableCollection<ProjectItemsComposite> StateSelectedMaps { get; set; }

		#endregion StateSelectedMaps

		#region HelpExpanded

		/// <summary>
		/// Reads and writes go straight to the shared environment, so the help panel's expanded
		/// state carries over to later dialogs.
		/// </summary>
		public bool HelpExpanded
		{
			get { return DrabelioEnvironment.Instance.HelpForEditMapsExpanded; }
			set { DrabelioEnvironment.Instance.HelpForEditMapsExpanded = value; }
		}

		#endregion HelpExpanded

		#region ShouldSortAlphabetically

		/// <summary>Registers a dependency property as backing store for the ShouldSortAlphabetically property.</summary>
		public static readonly DependencyProperty ShouldSortAlphabeticallyProperty =
			DependencyProperty.Register(
				"ShouldSortAlphabetically", typeof(bool),
				typeof(WpfEditMaps), new FrameworkPropertyMetadata(true));

		public bool ShouldSortAlphabetically
		{
			get { return (bool)GetValue(ShouldSortAlphabeticallyProperty); }
			set { SetValue(ShouldSortAlphabeticallyProperty, value); }
		}

		#endregion ShouldSortAlphabetically

		#region ShowMapName

		/// <summary>
		/// Gets or sets the ShowMapName
		/// </summary>
		public bool ShowMapName { get; set; }

		#endregion ShowMapName

		#region Commands

		#region Expand100K

		/// <summary>
		/// Gets or sets the Expand100KCommand
		/// </summary>
		public RoutedCommand Expand100KCommand { get; set; }
		#endregion Expand100K

		#region Collapse100K

		/// <summary>
		/// Gets or sets the Collapse100KCommand
		/// </summary>
		public RoutedCommand Collapse100KCommand { get; set; }
		#endregion Collapse100K

		#region RemoveSelectedCommand

		/// <summary>
		/// Gets or sets the RemoveSelectedCommand
		/// </summary>
		public RoutedCommand RemoveSelectedCommand { get; set; }
		#endregion RemoveSelectedCommand

		#region AddSelectedCommand

		/// <summary>
		/// Gets or sets the AddSelectedCommand
		/// </summary>
		public RoutedCommand AddSelectedCommand { get; set; }
		#endregion AddSelectedCommand

		#region RemoveAll

		/// <summary>
		/// Gets or sets the RemoveAll
		/// </summary>
		public RoutedCommand RemoveAll { get; set; }
		#endregion RemoveAll

		#region SortAlphabetically

		/// <summary>
		/// Gets or sets SortAlphabetically
		/// </summary>
		public RelayCommand SortAlphabetically
		{
			get;
			set;
		}

		#endregion SortAlphabetically

		#region ShowbyMapNameCommand

		/// <summary>
		/// Gets or sets the ShowbyMapNameCommand
		/// </summary>
		public RoutedCommand ShowbyMapNameCommand { get; set; }

		#endregion ShowbyMapNameCommand

		#endregion Commands

		#endregion Properties

		#region Constructors

		public WpfEditMaps(ProjectEntity projectEntity, IEnumerable<MapEntity> projMaps)
		{
			_stateCode = projectEntity.StateCode;

			ProjectEntity = projectEntity;
			ProjectMaps = new ObservableCollection<MapEntity>(projMaps);

			DisplayTitle = "Project Maps - " + projectEntity.ProjectNameDesc;
			StateMapsname = "Available " + projectEntity.StateCode + " Maps";
			StateSelectedMapsname = "Selected " + projectEntity.StateCode + " Maps";

			StateMaps = new ObservableCollection<Maps250K>();
			StateSelectedMaps = new ObservableCollection<ProjectItemsComposite>();

			#region Init ProjectState maps

			// Init runs before the commands are created. A database failure is logged and stops
			// the dialog from opening, since OK on the empty selected list would drop the
			// project's maps.
			this.Init();

			#endregion

			#region Init Commands

			this.Expand100KCommand = new RoutedCommand();
			this.Collapse100KCommand = new RoutedCommand();
			this.RemoveSelectedCommand = new RoutedCommand();
			this.AddSelectedCommand = new RoutedCommand();
			this.RemoveAll = new RoutedCommand();
			this.SortAlphabetically = new RelayCommand(SortAlphabeticallyExecuted, null) { IsEnabled = true };
			this.ShowbyMapNameCommand = new RoutedCommand();

			#endregion

			this.ShowMapName = true;
			AddCommandBindings();
			// Command objects and bindings must exist before InitializeComponent, because the XAML
			// binds buttons to these properties once and the properties raise no change
			// notification.
			InitializeComponent();
		}

		#endregion Constructors

		#region Methods

		#region Commands binding

		private void AddCommandBindings()
		{
			this.CommandBindings.Add(new CommandBinding(this.Expand100KCommand, this.ExecuteExpandAll100K, this.CanExecuteExpandAll100K));
			this.CommandBindings.Add(new CommandBinding(this.Collapse100KCommand, this.ExecuteCollapseAll100K, this.CanExecuteCollapseAll100K));
			this.CommandBindings.Add(new CommandBinding(this.RemoveSelectedCommand, this.ExecuteRemoveSelected, this.CanRemoveSelectedExecute));
			this.CommandBindings.Add(new CommandBinding(this.AddSelectedCommand, this.ExecuteAddSelected, this.CanExecuteAddSelected));
			this.CommandBindings.Add(new CommandBinding(this.RemoveAll, this.ExecuteRemoveAll, delegate(object target, CanExecuteRoutedEventArgs e) { e.CanExecute = this.StateSelectedMaps.Count > 0; }));
			this.CommandBindings.Add(new CommandBinding(this.ShowbyMapNameCommand, this.ShowByMapNameExecuted, this.ShowByMapNameCanExecute));
		}

		/// <summary>
		/// Inits this instance.
		/// </summary>
		private void Init()
		{
			try
			{
				using (REF_MapsTableAdapter mapsAdapter = new REF_MapsTableAdapter())
				{
					var mapsTable = new DRABELIORefDataset.REF_MapsDataTable();
					mapsAdapter.FillByStateCode(mapsTable, _stateCode);
					// Only rows with scale "250" become top-level nodes; every other row appears
					// only as a child whose ParentMapCode matches a 250K MapCode, so a sub-sheet
					// with no matching parent is never listed.
					foreach (DRABELIORefDataset.REF_MapsRow map in mapsTable.Where(map => map.MapScale == "250"))
					{
						// This query is lazy and is enumerated once by the loop that fills
						// Children.
						IEnumerable<ProjectItemsComposite> maps100K = mapsTable.Where(m => !m.IsParentMapCodeNull() && m.ParentMapCode == map.MapCode).Select(m =>
																															  new MrtchildMap(new MapEntity(m)) { DisplayName = m.MapName });
						Maps250K map250K = new Maps250K(new MapEntity(map))
						{
							Children = new BindingList<ProjectItemsComposite>(),
							DisplayName = map.MapName
						};
						foreach (ProjectItemsComposite map100K in maps100K)
						{
							map250K.Children.Add(map100K);
						}
						this.StateMaps.Add(map250K);
					}
					foreach (MapEntity projectMap in ProjectMaps)
					{
						// Any project map whose scale is not "250" is treated as a sub-sheet,
						// whatever its actual scale.
						if (projectMap.MapScale == "250")
						{
							Maps250K map250K = new Maps250K(projectMap) { DisplayName = projectMap.MapName };
							this.StateSelectedMaps.Add(map250K);
						}
						else
						{
							MrtchildMap map100K = new MrtchildMap(projectMap) { DisplayName = projectMap.MapName };
							this.StateSelectedMaps.Add(map100K);
						}
					}
				}
			}
			catch (Exception ex)
			{
				Log.Error(ex.Message, ex);
				throw;
			}
		}
		#endregion Commands binding

		#region Commands Execute and CanExecute event handling

		#region CanExecuteCommands

		/// <summary>
		/// Cancel button clicked
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The e.</param>
		private void CancelClick(object sender, RoutedEventArgs e)
		{
			DialogResult = false;
		}

		/// <summary>
		/// Ok button clicked
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The e.</param>
		private void BtnOkClick(object sender, RoutedEventArgs e)
		{
			// ProjectMaps is the same collection the caller sees through the property, so it is
			// refilled only on OK; Cancel leaves it as it was passed in.
			this.ProjectMaps.Clear();

			foreach (ProjectItemsComposite mapComposite in this.StateSelectedMaps)
			{
				if (mapComposite is MrtchildMap)
				{
					MrtchildMap childMap = mapComposite as MrtchildMap;
					this.ProjectMaps.Add(childMap.MapEntity);
				}
				else
				{
					// Every item that is not an MrtchildMap is assumed to be a Maps250K; any other
					// composite type would fail here with a null reference.
					Maps250K parentMap = mapComposite as Maps250K;
					this.ProjectMaps.Add(parentMap.MapEntity);
				}
			}
			// Setting DialogResult closes the window and makes ShowDialog return true.
			DialogResult = true;
		}

		/// <summary>
		/// Checks if the Expand 100k can be executed
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="System.Windows.Input.CanExecuteRoutedEventArgs"/> instance containing the event data.</param>
		private void CanExecuteExpandAll100K(object sender, CanExecuteRoutedEventArgs e)
		{
			var canExecute = StateMaps.Count != 0;

			// The expand-all command is enabled only while at least one 250K node is still
			// collapsed.
			canExecute &= StateMaps.FirstOrDefault(m => m.IsExpanded == false) != null;

			e.CanExecute = canExecute;
		}

		/// <summary>
		/// Checks if the Collapse 100K can be executed
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="System.Windows.Input.CanExecuteRoutedEventArgs"/> instance containing the event data.</param>
		private void CanExecuteCollapseAll100K(object sender, CanExecuteRoutedEventArgs e)
		{
			var canExecute = StateMaps.Count != 0;
			canExecute &= this.StateMaps.FirstOrDefault(m => m.IsExpanded == true) != null;
			e.CanExecute = canExecute;
		}

		/// <summary>
		/// Checks if Remove selected can be executed
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="System.Windows.Input.CanExecuteRoutedEventArgs"/> instance containing the event data.</param>
		private void CanRemoveSelectedExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			bool canExecute = false;

			try
			{
				canExecute = this.StateSelectedMaps.FirstOrDefault(m => m.IsSelected) != null;
			}
			catch (Exception ex)
			{
				Log.Error(ex.Message, ex);
			}

			e.CanExecute = canExecute;
		}

		/// <summary>
		/// CanExecutes the event handler for the ShowByMapName routed command.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="System.Windows.Input.CanExecuteRoutedEventArgs"/> instance containing the event data.</param>
		private void ShowByMapNameCanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			try
			{
				// First throws when StateCode is missing from Stats; the exception is logged and
				// CanExecute is left false.
				e.CanExecute = DrabelioComboboxArrays.Stats.First(p => p.Item1 == ProjectEntity.StateCode).Item2;
			}
			catch (Exception ex)
			{
				Log.Error(ex.Message, ex);
			}
		}

		/// <summary>
		/// Checks if Add selecte can be executed
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="System.Windows.Input.CanExecuteRoutedEventArgs"/> instance containing the event data.</param>
		private void CanExecuteAddSelected(object sender, CanExecuteRoutedEventArgs e)
		{
			// The add command is enabled when any 250K node or any of its children is selected in
			// the available tree.
			e.CanExecute = this.StateMaps.FirstOrDefault(map => map.Children.FirstOrDefault(m => m.IsSelected) != null || map.IsSelected) != null;
		}
		#endregion CanExecuteCommands

		#region Execute Commands

		/// <summary>
		/// Executes the expand all100K.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="System.Windows.Input.ExecutedRoutedEventArgs"/> instance containing the event data.</param>
		private void ExecuteExpandAll100K(object sender, ExecutedRoutedEventArgs e)
		{
			// IsExpanded is set from worker threads, so any change notification it raises comes
			// from those threads.
			Parallel.ForEach(StateMaps, stateMap => stateMap.IsExpanded = true);
		}

		/// <summary>
		/// Executes the collapse all100K.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="System.Windows.Input.ExecutedRoutedEventArgs"/> instance containing the event data.</param>
		private void ExecuteCollapseAll100K(object sender, ExecutedRoutedEventArgs e)
		{
			Parallel.ForEach(StateMaps, stateMap => stateMap.IsExpanded = false);
		}

		/// <summary>
		/// Executes the add selected.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="System.Windows.Input.ExecutedRoutedEventArgs"/> instance containing the event data.</param>
		private void ExecuteAddSelected(object sender, ExecutedRoutedEventArgs e)
		{
			try
			{
				// First pass: for each parent with a selected child, add the parent if its MapCode
				// is not already present, then add only the selected children that are not already
				// present.
				var mapsWithSelectedChildren = this.StateMaps.Where(p => p.Children.FirstOrDefault(m => m.IsSelected) != null);
				foreach (Maps250K map in mapsWithSelectedChildren)
				{
					// The copy added to the selected list gets its label from the current
					// ShowMapName setting, for example "A12 (Name)" when codes are shown.
					Maps250K mapCopy = new Maps250K(map.MapEntity) { DisplayName = this.ShowMapName ? map.MapEntity.MapName : map.MapEntity.MapCode + " (" + map.MapEntity.MapName + ")" };
					if (this.StateSelectedMaps.FirstOrDefault(s => s is Maps250K && ((Maps250K)s).MapEntity.MapCode == map.MapEntity.MapCode) == null)
					{
						this.StateSelectedMaps.Add(mapCopy);
					}

					IEnumerable<ProjectItemsComposite> childMaps = map.Children.Where(m2 => m2.IsSelected);
					// Duplicate checks compare MapCode within the same type only, so a 250K and a
					// 100K map with equal codes can both be listed.
					IEnumerable<ProjectItemsComposite> filtered =
						childMaps.Where(
							m2 =>
							this.StateSelectedMaps.FirstOrDefault(
								s => s is MrtchildMap && ((MrtchildMap)s).MapEntity.MapCode == ((MrtchildMap)m2).MapEntity.MapCode) == null);
					foreach (var filteredMap in filtered)
					{
						this.StateSelectedMaps.Add(filteredMap);
					}
				}
				// Second pass: a selected 250K node brings all of its children, not only the
				// selected ones.
				var selectedStateMaps = this.StateMaps.Where(p => p.IsSelected);
				foreach (Maps250K stateMap in selectedStateMaps)
				{
					Maps250K mapCopy = new Maps250K(stateMap.MapEntity) { DisplayName = this.ShowMapName ? stateMap.MapEntity.MapName : stateMap.MapEntity.MapCode + " (" + stateMap.MapEntity.MapName + ")" };
					if (this.StateSelectedMaps.FirstOrDefault(s => s is Maps250K && ((Maps250K)s).MapEntity.MapCode == stateMap.MapEntity.MapCode) == null)
					{
						this.StateSelectedMaps.Add(mapCopy);
					}

					var childMaps = stateMap.Children;
					IEnumerable<ProjectItemsComposite> filteredMaps =
						childMaps.Where(
							m =>
							this.StateSelectedMaps.FirstOrDefault(
								s => s is MrtchildMap && ((MrtchildMap)s).MapEntity.MapCode == ((MrtchildMap)m).MapEntity.MapCode) == null);
					// Children are added as the same objects held by the available tree, not as
					// copies, so later label changes apply to both lists.
					foreach (MrtchildMap childMap in filteredMaps)
					{
						this.StateSelectedMaps.Add(childMap);
					}
				}
			}
			catch (Exception ex)
			{
				Log.Error(ex.Message, ex);
			}
		}

		/// <summary>
		/// Executes the remove selected.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="System.Windows.Input.ExecutedRoutedEventArgs"/> instance containing the event data.</param>
		private void ExecuteRemoveSelected(object sender, ExecutedRoutedEventArgs e)
		{
			// The selection is copied to a list first because the loop removes items from the
			// collection it was taken from.
			List<ProjectItemsComposite> selectedItems = this.StateSelectedMaps.Where(x => x.IsSelected).ToList();

			foreach (var map in selectedItems)
			{
				if (map is Maps250K)
				{
					// Removing a 250K map also removes every selected child whose ParentMapCode
					// equals that map's MapCode.
					var mrtchildMaps = this.StateSelectedMaps.Select(m => new { m, n = m as MrtchildMap });
					IEnumerable<ProjectItemsComposite> filtered = mrtchildMaps.Where(
						c => c.m is MrtchildMap && c.n.MapEntity.ParentMapCode == ((Maps250K)map).MapEntity.MapCode).Select(c => c.m);
					// The filtered query reads StateSelectedMaps, so it is materialised before the
					// removals that change that collection.
					foreach (var mrtchildMap in filtered.ToList())
					{
						this.StateSelectedMaps.Remove(mrtchildMap);
					}
				}
				this.StateSelectedMaps.Remove(map);
			}

		}

		/// <summary>
		/// Executes the remove all.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="System.Windows.Input.ExecutedRoutedEventArgs"/> instance containing the event data.</param>
		private void ExecuteRemoveAll(object sender, ExecutedRoutedEventArgs e)
		{
			this.StateSelectedMaps.Clear();
		}

		/// <summary>
		/// Sorts the maps alphabetically when ShouldSortAlphabetically is true.
		/// </summary>
		/// <param name="obj">The object.</param>
		private void SortAlphabeticallyExecuted(object obj)
		{
			// Sorting goes by DisplayName, so the order changes when labels switch between name
			// and code.
			if (this.ShouldSortAlphabetically)
			{
				List<Maps250K> sortedStateMaps = this.StateMaps.OrderBy(map => map.DisplayName).ToList();
				// The lists are rebuilt by Clear and re-add to keep the same collection instances
				// that the trees are bound to.
				this.StateMaps.Clear();
				foreach (Maps250K map in sortedStateMaps)
					this.StateMaps.Add(map);
				sortedStateMaps.Clear();

				List<ProjectItemsComposite> sortedSelectedMaps = this.StateSelectedMaps.OrderBy(map => map.DisplayName).ToList();
				this.StateSelectedMaps.Clear();
				foreach (ProjectItemsComposite projectItemsComposite in sortedSelectedMaps)
					this.StateSelectedMaps.Add(projectItemsComposite);
			}
		}

		/// <summary>
		/// Executes the ShowByMapName routed command.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="System.Windows.Input.ExecutedRoutedEventArgs"/> instance containing the event data.</param>
		private void ShowByMapNameExecuted(object sender, ExecutedRoutedEventArgs e)
		{
			foreach (Maps250K map250K in this.StateMaps)
			{
				// Labels are rebuilt from MapEntity each time, so switching between modes more
				// than once never nests codes.
				map250K.DisplayName = this.ShowMapName ? map250K.MapEntity.MapName : map250K.MapEntity.MapCode + " (" + map250K.MapEntity.MapName + ")";
				foreach (ProjectItemsComposite projectItemsComposite in map250K.Children.Where(m => m is MrtchildMap))
				{
					MrtchildMap mapChild = projectItemsComposite as MrtchildMap;
					projectItemsComposite.DisplayName = this.ShowMapName ? mapChild.MapEntity.MapName : mapChild.MapEntity.MapCode + " (" + mapChild.MapEntity.MapName + ")";
				}
			}

			foreach (ProjectItemsComposite selectedMap in this.StateSelectedMaps)
			{
				if (selectedMap is MrtchildMap)
				{
					MrtchildMap map = selectedMap as MrtchildMap;
					selectedMap.DisplayName = this.ShowMapName ? map.MapEntity.MapName : map.MapEntity.MapCode + " (" + map.MapEntity.MapName + ")";
					continue;
				}
				if (selectedMap is Maps250K)
				{
					Maps250K map = selectedMap as Maps250K;
					selectedMap.DisplayName = this.ShowMapName ? map.MapEntity.MapName : map.MapEntity.MapCode + " (" + map.MapEntity.MapName + ")";
				}
			}

			// Labels are re-sorted after they change so that the sort order follows the new text.
			SortAlphabeticallyExecuted(null);
		}

		#endregion Execute Commands
		#endregion Commands Execte and CanExecute

		#region Methods

		private void TvwAllMapsPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			this._startPoint = e.GetPosition(null);
		}

		private void TvwAllMapsPreviewMouseMove(object sender, MouseEventArgs e)
		{
			// _isDragging stops a second DoDragDrop from starting while the button stays held; it
			// is cleared only on a mouse move after release.
			if (!this._isDragging && e.LeftButton == MouseButtonState.Pressed)
			{
				if (this._tvwAllMaps.SelectedValue != null)
				{
					_isDragging = true;
					// DoDragDrop blocks until the drop ends, so the drop handler runs before this
					// call returns.
					DragDrop.DoDragDrop(this._tvwAllMaps, this._tvwAllMaps.SelectedValue, DragDropEffects.Move);
				}
			}
			if (e.LeftButton == MouseButtonState.Released)
			{
				this._isDragging = false;
			}
		}


		private void _tvwSelectedMaps_DragOver(object sender, DragEventArgs e)
		{
			// The drag started from the available tree carries the selected map node, a 250K map
			// or one of its sub-sheets; only those get the Move effect, so the drop is taken.
			if (e.Data.GetDataPresent(typeof(Maps250K)) || e.Data.GetDataPresent(typeof(MrtchildMap)))
			{
				e.Effects = DragDropEffects.Move;
			}
			else
			{
				e.Effects = DragDropEffects.None;
			}
		}

		private void TvwSelectedMapsDrop(object sender, DragEventArgs e)
		{
			// Whatever is dropped, the drop adds what is currently selected in the available tree,
			// the same as the add button; the dragged data itself is not read here.
			this.ExecuteAddSelected(null, null);
		}

		/// <summary>
		/// Returns default(T) when the hit element is not a FrameworkElement or its DataContext is
		/// not a T.
		/// </summary>
		private T GetItemAtLocation<T>(Point location)
		{
			T item = default(T);
			// HitTest returns null when nothing lies under the point, so hitTestResult must be
			// non-null before VisualHit is read.
			HitTestResult hitTestResult = VisualTreeHelper.HitTest(this._tvwAllMaps, location);

			if (hitTestResult != null && hitTestResult.VisualHit is FrameworkElement)
			{
				object data = ((FrameworkElement)hitTestResult.VisualHit).DataContext;
				if (data is T)
				{
					item = (T)data;
				}
			}
			return item;
		}
		#endregion Methods

		#endregion Methods
	}
}
