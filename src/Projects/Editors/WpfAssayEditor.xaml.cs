/*
 * Dialog window that edits the assays of one report and template. Adding and deleting an assay
 * writes to the database through AssaysTableAdapter at once, while edits to existing assays are
 * written only when Save commits each entity. The constructor copies the incoming assays into an
 * observable collection and creates the add relay command and the remove routed command before
 * InitializeComponent, so they exist when the XAML loads. On initialization an empty list gets one
 * new assay. Save sets DialogResult to whether all commits succeeded and then closes the window.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using log4net;
using DRABELIO.Commands;
using DRABELIO.Projects.Entities;
using DRABELIO.database.DRABELIODataSetTableAdapters;

namespace DRABELIO.Projects.Editors
{
    /// <summary>
    /// Interaction logic for WpfAssayEditor.xaml
    /// </summary>
    public partial class WpfAssayEditor : Window
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(WpfAssayEditor));
        /// <summary>
        /// Report, template and template type that each new assay row is inserted with.
        /// </summary>
        int _reportId;
        int _templateId;
        enums.DrabelioTemplateTypes _templateType;

        #region Properties

        public RelayCommand AddSampleCommand { get; set; }
        public RoutedCommand RemoveSampleCommand { get; set; }

        public ObservableCollection<AssaysEntity> Assays { get; set; }

        #endregion

        #region Construction
        public WpfAssayEditor(System.Collections.Generic.IEnumerable<AssaysEntity> assaysEntities, int reportId, int templateId, enums.DrabelioTemplateTypes templateType)
        {
            // The incoming sequence is copied, so adding or removing here leaves the caller's
            // sequence unchanged.
            Assays = new ObservableCollection<AssaysEntity>(assaysEntities);
            _reportId = reportId;
            _templateId = templateId;
            _templateType = templateType;
            AddSampleCommand = new RelayCommand(ExecuteAddNewAssay) { IsEnabled = true };
            RemoveSampleCommand = new RoutedCommand();

            // The remove command is bound on this window, so it is enabled only while
            // CanExecuteRemoveSampleCommand finds a selected assay.
            CommandBindings.Add(new CommandBinding(RemoveSampleCommand, ExecuteRemoveSampleCommand, CanExecuteRemoveSampleCommand));
            InitializeComponent();
        }

        #endregion


        #region CommandRelated Events

        private void CanSaveExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Save is allowed only when every assay is valid; starting from true means an empty
            // list also allows it.
            e.CanExecute = Assays.Aggregate(true, (current, p) => current && p.IsValid);
        }

        private void CanExecuteRemoveSampleCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            // Starting from false gives true only if at least one assay is selected, so an empty
            // list disables removal.
            e.CanExecute = Assays.Aggregate(false, (current, p) => current || p.IsSelected);
        }

        
        /// <summary>
        /// 1. Get the selected assays, iterate on them
        /// 2. foreach assay delete it from DB
        /// 3. remove it from the collection
        /// </summary>
        private void ExecuteRemoveSampleCommand(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                using (var assaysTableAdapter = new AssaysTableAdapter())
                {
                    var selectedAssays = from entity in Assays
                                         where entity.IsSelected
                                         select entity;
                    // ToList takes the selection first, because removing from Assays while the
                    // lazy query still enumerates it would throw.
                    foreach (AssaysEntity assaysEntity in selectedAssays.ToList())
                    {
                        // The row is deleted in the database before the item leaves the list; if a
                        // delete throws, the loop stops, assays already handled stay removed, and
                        // the error is only logged.
                        assaysTableAdapter.DeleteById(assaysEntity.AssayId);
                        Assays.Remove(assaysEntity);
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex.Message, ex);
            }
        }

        private void ExecuteAddNewAssay(object obj)
        {
            try
            {
                using (var adapter = new AssaysTableAdapter())
                {
                    // The new row gets a fresh id, empty strings for its six text columns, and the
                    // window's report, template and template type.
                    var id = Utils.DrabelioCommonUtils.GetNewId();
                    adapter.Insert(id, _templateId, (Int16)_templateType, "", "", "", "", "", "", _reportId, true);

                    // The table is read back and the new id looked up, so the entity is built from
                    // the stored row; if the row is not found no assay is added.
                    var row = adapter.GetData().FindByAssayID(id);
                    if (row != null)
                    {
                        Assays.Add(new AssaysEntity(row));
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
                var committed = true;
                foreach (var item in Assays)
                {
                    // Every assay is committed, even after one fails.
                    committed &= item.Commit();
                }
                // The caller sees true only when every assay was saved.
                DialogResult = committed;
            }
            catch (Exception ex)
            {
                Log.Error(ex.Message, ex);
            }
            // The window closes even when a commit throws, and then DialogResult stays unset.
            Close();
        }

        #endregion

        /// <summary>
        /// Ensure atleast that one new Assay is added when the window is created
        /// </summary>
        private void ThisInitialized(object sender, EventArgs e)
        {
            // add one entity
            if (Assays.Count == 0)
            {
                // The add method is called directly, so this first assay is also inserted into the
                // database as the window opens.
                ExecuteAddNewAssay(null);
            }
        }
    }
}
