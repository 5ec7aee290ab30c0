/*
 * Opens a dialog listing the survey companies of one downhole survey, built by wrapping each
 * supplied entity's row in a new entity held in an observable collection. Adding a company inserts
 * a database row straight away and then wraps the reloaded row. Removing a company deletes the
 * selected rows from the database straight away. Saving commits every entity, sets DialogResult to
 * true and closes the window. Save is enabled only while every entity reports IsValid, and Remove
 * only while one is selected.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DRABELIO.Commands;
using DRABELIO.Projects.Entities;
using DRABELIO.Utils;

namespace DRABELIO.Projects.Editors {
    /// <summary>
    /// Interaction logic for WpfDownholeSurveyingCompany.xaml
    /// </summary>
    public partial class WpfDownholeSurveyingCompany : Window {

        private static readonly log4net.ILog Log = log4net.LogManager.GetLogger(typeof(WpfDownholeSurveyingCompany));

        public ObservableCollection<DownholeSurvyingCompanyEntity> DownholeSurvyingCompanyEntities { get; set; }
        public RelayCommand AddCompanyCommand { get; set; }
        public RoutedCommand RemoveCompanyCommand { get; set; }
        private int downholeSurvingId;

        public WpfDownholeSurveyingCompany(IEnumerable<DownholeSurvyingCompanyEntity> survyingCompanyEntities,
                                           int downholeSurveyId) {

            // Each input's row is wrapped in a new entity, so the collection holds its own
            // wrappers rather than the caller's entity objects.
            DownholeSurvyingCompanyEntities = new ObservableCollection<DownholeSurvyingCompanyEntity>();

            foreach (var entity in survyingCompanyEntities) {
                DownholeSurvyingCompanyEntities.Add(new DownholeSurvyingCompanyEntity(entity.DownholeSurverySurveyCompanyRow));
            }

            this.downholeSurvingId = downholeSurveyId; 
            AddCompanyCommand = new RelayCommand(ExecuteAddCompanyCommand) { IsEnabled = true };
            RemoveCompanyCommand = new RoutedCommand();

            this.CommandBindings.Add(new CommandBinding(RemoveCompanyCommand, ExecutedRemoveCompanyCommand, CanRemoveCompanyCommand));

            this.InitializeComponent();

            Owner = DrabelioEnvironment.Instance.MainWindow;

            // An empty list gets one new company inserted at once; if that insert fails, the error
            // is logged and the list stays empty.
            if (DownholeSurvyingCompanyEntities.Count == 0) {
                this.ExecuteAddCompanyCommand(null);
            }
        }

        private void ExecuteAddCompanyCommand(object obj) {
            try {
                // The same id is used for the insert and for the FindByID lookup that follows, so
                // both refer to one row.
                var id = DrabelioCommonUtils.GetNewId() + 1;
                using (var tableadapter = new database.DRABELIODataSetTableAdapters.DownholeSurverySurveyCompanyTableAdapter()) {
                    // The row is written to the database here, before Save, with two empty strings
                    // and true.
                    tableadapter.Insert(id, downholeSurvingId, "", "", true);

                    // GetData reloads the whole table just to find the inserted row by its id.
                    var companyRow = tableadapter.GetData().FindByID(id);
                    DownholeSurvyingCompanyEntities.Add(new DownholeSurvyingCompanyEntity(companyRow));

                }



            }
            catch (Exception ex) {

                Log.Error(ex.Message, ex);
            }

        }

        private void ExecutedRemoveCompanyCommand(object sender, ExecutedRoutedEventArgs e) {
            try {
                using (var tableadapter = new database.DRABELIODataSetTableAdapters.DownholeSurverySurveyCompanyTableAdapter()) {

                    var selectedCompanies = DownholeSurvyingCompanyEntities.Where(m => m.IsSelected);

                    // ToList takes a snapshot of the lazy Where query, so removing items from the
                    // collection inside the loop does not disturb the enumeration.
                    foreach (var company in selectedCompanies.ToList()) {
                        // The delete reaches the database immediately and is not deferred until
                        // Save.
                        tableadapter.DeleteById(company.Id);

                        DownholeSurvyingCompanyEntities.Remove(company);
                    }
                }
            }
            catch (Exception ex) {

                Log.Error(ex.Message, ex);
            }
        }

        private void ExecutedSaveCommand(object sender, ExecutedRoutedEventArgs e) {
            DialogResult = true;

            foreach (var company in DownholeSurvyingCompanyEntities) {
                company.Commit();
            }
            this.Close();
        }

        private void CanRemoveCompanyCommand(object sender, CanExecuteRoutedEventArgs e) {
            
            // Enabled as soon as at least one entity is selected.
            e.CanExecute = DownholeSurvyingCompanyEntities.FirstOrDefault(p => p.IsSelected) != null;
        }

        private void CanSaveCommand(object sender, CanExecuteRoutedEventArgs e) {
            // Starting from true makes an empty list count as valid, and once current is false the
            // && skips reading IsValid.
            e.CanExecute = DownholeSurvyingCompanyEntities.Aggregate(true, (current, p) => current && p.IsValid);
        }
    }
}
