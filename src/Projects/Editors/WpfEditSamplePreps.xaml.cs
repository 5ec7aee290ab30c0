using System;
using System.Collections.Generic;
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
    /// Interaction logic for WpfEditSamplePreps.xaml
    /// </summary>
    public partial class WpfEditSamplePreps : Window
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(WpfEditSamplePreps));
        int _projectId;
        int _reportId;
        int _templateId;
        enums.DrabelioTemplateTypes _templateType;

        #region Properties

        public RelayCommand AddSamplePrepCommand { get; set; }
        public RoutedCommand RemoveSamplePrepCommand { get; set; }

        public ObservableCollection<SamplePrepsEntity> SamplePreps { get; set; }

        #endregion

        #region Construction
        /// <summary>
        /// SamplePreps must be set before InitializeComponent, since the list view binds to it by
        /// element name when the markup loads.
        /// </summary>
        public WpfEditSamplePreps(IEnumerable<SamplePrepsEntity> samplePreps, int projectId, int reportId, int templateId, enums.DrabelioTemplateTypes templateType)
        {
            SamplePreps = new ObservableCollection<SamplePrepsEntity>(samplePreps);
            _projectId = projectId;
            _reportId = reportId;
            _templateId = templateId;
            _templateType = templateType;
            AddSamplePrepCommand = new RelayCommand(ExecuteAddNewSamplePrep) { IsEnabled = true };
            RemoveSamplePrepCommand = new RoutedCommand();

            CommandBindings.Add(new CommandBinding(RemoveSamplePrepCommand, ExecuteRemoveSamplePrepCommand, CanExecuteRemoveSamplePrepCommand));
            // Initialized fires during this call, so an empty list gets its blank preparation
            // before the window is shown.
            InitializeComponent();
        }

        #endregion


        #region CommandRelated Events

        private void CanSaveExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Saving stays disabled while any one preparation is invalid.
            e.CanExecute = SamplePreps.Aggregate(true, (current, p) => current && p.IsValid);
        }

        private void CanExecuteRemoveSamplePrepCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            // Remove stays disabled until at least one preparation is checked in the Select column.
            e.CanExecute = SamplePreps.Aggregate(false, (current, p) => current || p.IsSelected);
        }

        /// <summary>
        /// 1. Get the selected preparations, iterate on them
        /// 2. foreach preparation delete it from DB
        /// 3. remove it from the collection
        /// </summary>
        private void ExecuteRemoveSamplePrepCommand(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                using (var samplePrepsTableAdapter = new SamplePrepsTableAdapter())
                {
                    var selectedPreps = from entity in SamplePreps
                                        where entity.IsSelected
                                        select entity;
                    foreach (SamplePrepsEntity samplePrepsEntity in selectedPreps.ToList())
                    {
                        samplePrepsTableAdapter.DeleteById(samplePrepsEntity.SamplePrepId);
                        SamplePreps.Remove(samplePrepsEntity);
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex.Message, ex);
            }
        }

        private void ExecuteAddNewSamplePrep(object obj)
        {
            try
            {
                using (var adapter = new SamplePrepsTableAdapter())
                {
                    var id = Utils.DrabelioCommonUtils.GetNewId();
                    // The new row is inserted at once as new (IsNew true); the caller shows only
                    // the preparations that were saved with OK.
                    adapter.Insert(id, _projectId, _reportId, _templateId, (Int16)_templateType, "", "", "", true);

                    var row = adapter.GetData().FindBySamplePrepID(id);
                    if (row != null)
                    {
                        SamplePreps.Add(new SamplePrepsEntity(row));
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
                foreach (var item in SamplePreps)
                {
                    // Every preparation is committed, even after one fails.
                    committed &= item.Commit();
                }
                // The caller sees true only when every preparation was saved.
                DialogResult = committed;
            }
            catch (Exception ex)
            {
                Log.Error(ex.Message, ex);
            }
            Close();
        }

        #endregion

        /// <summary>
        /// Ensure atleast that one new preparation is added when the window is created
        /// </summary>
        private void ThisInitialized(object sender, EventArgs e)
        {
            if (SamplePreps.Count == 0)
            {
                ExecuteAddNewSamplePrep(null);
            }
        }
    }
}
