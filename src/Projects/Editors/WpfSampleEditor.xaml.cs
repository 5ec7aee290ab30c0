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
    /// Interaction logic for WpfSampleEditor.xaml
    /// </summary>
    public partial class WpfSampleEditor : Window
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(WpfSampleEditor));
        int _projectId;
        int _reportId;
        int _templateId;
        enums.DrabelioTemplateTypes _templateType;

        #region Properties

        public RelayCommand AddSampleCommand { get; set; }
        public RoutedCommand RemoveSampleCommand { get; set; }

        public ObservableCollection<ChemisterySampleEntity> Samples { get; set; }

        #endregion

        #region Construction
        /// <summary>
        /// Samples must be set before InitializeComponent, since the list view binds to it by
        /// element name when the markup loads.
        /// </summary>
        public WpfSampleEditor(IEnumerable<ChemisterySampleEntity> samples, int projectId, int reportId, int templateId, enums.DrabelioTemplateTypes templateType)
        {
            Samples = new ObservableCollection<ChemisterySampleEntity>(samples);
            _projectId = projectId;
            _reportId = reportId;
            _templateId = templateId;
            _templateType = templateType;
            AddSampleCommand = new RelayCommand(ExecuteAddNewSample) { IsEnabled = true };
            RemoveSampleCommand = new RoutedCommand();

            CommandBindings.Add(new CommandBinding(RemoveSampleCommand, ExecuteRemoveSampleCommand, CanExecuteRemoveSampleCommand));
            // Initialized fires during this call, so an empty list gets its blank sample before the
            // window is shown.
            InitializeComponent();
        }

        #endregion


        #region CommandRelated Events

        private void CanSaveExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Saving stays disabled while any one sample is invalid.
            e.CanExecute = Samples.Aggregate(true, (current, p) => current && p.IsValid);
        }

        private void CanExecuteRemoveSampleCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            // Remove stays disabled until at least one sample is checked in the Select column.
            e.CanExecute = Samples.Aggregate(false, (current, p) => current || p.IsSelected);
        }

        /// <summary>
        /// 1. Get the selected samples, iterate on them
        /// 2. foreach sample delete it from DB
        /// 3. remove it from the collection
        /// </summary>
        private void ExecuteRemoveSampleCommand(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                using (var samplesTableAdapter = new SamplesTableAdapter())
                {
                    var selectedSamples = from entity in Samples
                                          where entity.IsSelected
                                          select entity;
                    foreach (ChemisterySampleEntity sampleEntity in selectedSamples.ToList())
                    {
                        samplesTableAdapter.DeleteById(sampleEntity.SampleId);
                        Samples.Remove(sampleEntity);
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex.Message, ex);
            }
        }

        private void ExecuteAddNewSample(object obj)
        {
            try
            {
                using (var adapter = new SamplesTableAdapter())
                {
                    var id = Utils.DrabelioCommonUtils.GetNewId();
                    // The new row is inserted at once as new (IsNew true); the caller shows only
                    // the samples that were saved with OK.
                    adapter.Insert(id, _projectId, _reportId, _templateId, (Int16)_templateType, "", "", "", "", true);

                    var row = adapter.GetData().FindBySampleID(id);
                    if (row != null)
                    {
                        Samples.Add(new ChemisterySampleEntity(row));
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
                foreach (var item in Samples)
                {
                    // Every sample is committed, even after one fails.
                    committed &= item.Commit();
                }
                // The caller sees true only when every sample was saved.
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
        /// Ensure atleast that one new sample is added when the window is created
        /// </summary>
        private void ThisInitialized(object sender, EventArgs e)
        {
            if (Samples.Count == 0)
            {
                ExecuteAddNewSample(null);
            }
        }
    }
}
