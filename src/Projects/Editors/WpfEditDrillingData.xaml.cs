using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using log4net;
using DRABELIO.Commands;
using DRABELIO.database;
using DRABELIO.Projects.Entities;
using DRABELIO.database.DRABELIODataSetTableAdapters;
using DRABELIO.database.DRABELIORefDatasetTableAdapters;

namespace DRABELIO.Projects.Editors
{
    /// <summary>
    /// Interaction logic for WpfEditDrillingData.xaml
    /// </summary>
    public partial class WpfEditDrillingData : Window
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(WpfEditDrillingData));
        private readonly TemplateEntity _templateEntity;
        private DRABELIORefDataset.REF_DrillingMethodCodesDataTable _refDrillingMethodCodes;

        #region Properties

        public RelayCommand AddDrillingMethodCommand { get; set; }
        public RoutedCommand RemoveDrillingMethodCommand { get; set; }

        public ObservableCollection<DrillingMethodCodeEntity> DrillingMethods { get; set; }

        #endregion

        #region Construction
        /// <summary>
        /// The hole location's saved drilling methods and the method codes are loaded before
        /// InitializeComponent, since the list view binds to them when the markup loads.
        /// </summary>
        public WpfEditDrillingData(TemplateEntity templateEntity)
        {
            _templateEntity = templateEntity;
            DrillingMethods = new ObservableCollection<DrillingMethodCodeEntity>();
            AddDrillingMethodCommand = new RelayCommand(ExecuteAddNewDrillingMethod) { IsEnabled = true };
            RemoveDrillingMethodCommand = new RoutedCommand();
            CommandBindings.Add(new CommandBinding(RemoveDrillingMethodCommand, ExecuteRemoveDrillingMethodCommand, CanExecuteRemoveDrillingMethodCommand));
            try
            {
                using (var refAdapter = new REF_DrillingMethodCodesTableAdapter())
                {
                    _refDrillingMethodCodes = refAdapter.GetData();
                    DrillingMethodCodeEntity.DrillingMethodsDescription = new ObservableCollection<string>(_refDrillingMethodCodes.Select(p => p.DrillingMethodDesc));
                }
                using (var adapter = new DrillingMethodsTableAdapter())
                {
                    // Only methods whose IsNew flag is false were saved; the hole location shows
                    // the same ones.
                    foreach (var row in adapter.GetDataByTemplateIdAndTemplateTypeId(_templateEntity.TemplateId, (short)_templateEntity.TemplateTypeId).Where(p => p.IsNew == false))
                    {
                        AddEntity(row);
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex.Message, ex);
            }
            // Initialized fires during this call, so an empty list gets its blank method before the
            // window is shown.
            InitializeComponent();
        }

        #endregion

        private void AddEntity(DRABELIODataSet.DrillingMethodsRow row)
        {
            var entity = new DrillingMethodCodeEntity(row, _templateEntity.TemplateTypeId);
            entity.PropertyChanged += DrillingMethodPropertyChanged;
            DrillingMethods.Add(entity);
        }

        /// <summary>
        /// The method is chosen by its description; its code follows from the method codes.
        /// </summary>
        private void DrillingMethodPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "DrillDescription" && _refDrillingMethodCodes != null)
            {
                var entity = (DrillingMethodCodeEntity)sender;
                var code = _refDrillingMethodCodes.FirstOrDefault(p => p.DrillingMethodDesc == entity.DrillDescription);
                entity.DrillCode = code != null ? code.DrillingMethodCode : string.Empty;
            }
        }

        #region CommandRelated Events

        private void CanSaveExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Saving stays disabled while any one method is invalid.
            e.CanExecute = DrillingMethods.Aggregate(true, (current, p) => current && p.IsValid());
        }

        private void CanExecuteRemoveDrillingMethodCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            // Remove stays disabled until at least one method is checked in the Select column.
            e.CanExecute = DrillingMethods.Aggregate(false, (current, p) => current || p.IsSelected);
        }

        /// <summary>
        /// 1. Get the selected methods, iterate on them
        /// 2. foreach method delete it from DB
        /// 3. remove it from the collection
        /// </summary>
        private void ExecuteRemoveDrillingMethodCommand(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                using (var drillingMethodsTableAdapter = new DrillingMethodsTableAdapter())
                {
                    foreach (DrillingMethodCodeEntity entity in DrillingMethods.Where(p => p.IsSelected).ToList())
                    {
                        drillingMethodsTableAdapter.DeleteById(entity.DrillingMethodRow.ID);
                        DrillingMethods.Remove(entity);
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex.Message, ex);
            }
        }

        private void ExecuteAddNewDrillingMethod(object obj)
        {
            try
            {
                using (var adapter = new DrillingMethodsTableAdapter())
                {
                    var id = Utils.DrabelioCommonUtils.GetNewId();
                    // The new row is inserted at once as new (IsNew true); the hole location shows
                    // only the methods that were saved with OK.
                    adapter.Insert(id, _templateEntity.TemplateId, (short)_templateEntity.TemplateTypeId, "", "", "", "", "", true);

                    var row = adapter.GetDataByTemplateIdAndTemplateTypeId(_templateEntity.TemplateId, (short)_templateEntity.TemplateTypeId).FindByID(id);
                    if (row != null)
                    {
                        AddEntity(row);
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex.Message, ex);
            }
        }

        private void SaveCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                foreach (var item in DrillingMethods)
                {
                    item.SaveChanges();
                }
                DialogResult = true;
            }
            catch (Exception ex)
            {
                Log.Error(ex.Message, ex);
            }
            Close();
        }

        #endregion

        /// <summary>
        /// Ensure atleast that one new method is added when the window is created
        /// </summary>
        private void ThisInitialized(object sender, EventArgs e)
        {
            if (DrillingMethods.Count == 0)
            {
                ExecuteAddNewDrillingMethod(null);
            }
        }
    }
}
