using System;
using System.Collections.Generic;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using log4net;
using DRABELIO.database;
using DRABELIO.Utils;

namespace DRABELIO.Projects.Editors
{
    /// <summary>
    /// Interaction logic for WpfProjectHolders.xaml
    /// </summary>
    public partial class WpfProjectHolders
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(WpfProjectHolders));

        #region Constructor
        public WpfProjectHolders(DRABELIODataSet.ProjectsRow project, DRABELIODataSet.ProjectHoldersDataTable projectHoldersDataTable)
        {
            Project = project;
            ProjectHoldersDataTable = projectHoldersDataTable;
            AddHolder = new RoutedCommand();
            // Only the target is passed on, so the handler ignores the command parameter.
            CommandBindings.Add(new CommandBinding(AddHolder, (target, e) => AddHolderExecuted(target), CanAddHolder));
            // Starts empty so Add is disabled until a name is typed.
            HolderName = "";
            InitializeComponent();
        }
        #endregion

        #region Properties


        private DRABELIODataSet.ProjectsRow Project { get; set; }

        public string HolderName { get; set; }

        /// <summary>
        /// This property is the selected holder index.
        /// </summary>
        public int SelectedHolderIndex { get; set; }

        /// <summary>
        /// This property is  holder's information table.
        /// </summary>
        public DRABELIODataSet.ProjectHoldersDataTable ProjectHoldersDataTable { get; set; }
        #endregion

        #region Commands

        /// <summary>
        /// This property is a command of adding project againt holder.
        /// </summary>
        public RoutedCommand AddHolder { get; set; }
        #endregion

        
            #region Validator

        private List<object> IsInvalidElements = new List<object>();

        #endregion
        /// <summary>
        /// This method allows the window command binding to always execute.
        /// </summary>
        private void CommandBindingCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        /// <summary>
        /// This method update execution translate for CommandRouted in XAML
        /// </summary>
        private void CanAddHolder(object sender, CanExecuteRoutedEventArgs e)
        {
            // Add is enabled only when the name box has no pending validation error and the name
            // is neither null nor empty.
            e.CanExecute = IsInvalidElements.Count <= 0 && !string.IsNullOrEmpty(HolderName);

        }


        /// <summary>
        /// This method adds the entered holder to the project and clears the input box.
        /// </summary>
        private void AddHolderExecuted(object ob)
        {
            try
            {
                // The new row is linked to this project and goes into the shared table, so the
                // grid shows it at once through its binding.
                ProjectHoldersDataTable.AddProjectHoldersRow(Project, HolderName);
                // The property raises no change notice, so the text box is refreshed by hand on
                // the next line.
                HolderName = "";
                // Pushes the cleared name back into the text box; this also fires TargetUpdated,
                // which removes the box from the invalid list.
                _txtBoxHolder.GetBindingExpression(TextBox.TextProperty).UpdateTarget();
            }
            catch (Exception e)
            {
                Log.Error(e.Message,e);
                // A failed add, for example a constraint error, is logged and shown, and the typed
                // name is kept for correction.
                DrabelioCommonUtils.MessageBoxWarningOk(e.Message);
            }
        }

        /// <summary>
        /// This method update execution translate for CommandRouted in XAML
        /// </summary>
        private void CommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {

        }

        /// <summary>
        /// This method closes the dialog with a positive result.
        /// </summary>
        private void OkClick(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

    /// <summary>
        /// This method is remove selected row in result datagrid.
        /// </summary>
        private void RemoveClick(object sender, RoutedEventArgs e)
        {
            try 
            {
                // Nothing happens when no row is selected.
                if (_dgHolders.SelectedItems.Count == 0) return;
                // The grid binds to a DataTable, so each selected item is a DataRowView that wraps
                // the typed row.
                if (!(_dgHolders.SelectedValue is DataRowView)) return;
                var rowView = _dgHolders.SelectedValue as DataRowView;
                var row = rowView.Row;
                if (!(row is DRABELIODataSet.ProjectHoldersRow)) return;
                var holder = row as DRABELIODataSet.ProjectHoldersRow;
                // Marks the row deleted (an unsaved one simply goes), so saving the project deletes
                // a holder that was already stored.
                holder.Delete();
            }
            catch (Exception ex)
            {
                // Errors are only logged; the user sees no message.
                Log.Error(ex.Message,ex);
            }
        }

        #region Validator

        /// <summary>
        /// This method update validator status of holder name input box.
        /// </summary>
        private void ValidationError(object sender, ValidationErrorEventArgs e)
        {
            // Listed only once, however many errors the box reports.
            if (!IsInvalidElements.Contains(sender))
            {
                IsInvalidElements.Add(sender);
            }
        }

        /// <summary>
        /// This method update validator status all TextBoxes.
        /// </summary>
        private void TextBoxBindingTargetUpdated(object sender, DataTransferEventArgs e)
        {
            if (IsInvalidElements.Contains(sender))
            {
                IsInvalidElements.Remove(sender);
            }
        }

        /// <summary>
        /// This method update validator status all TextBoxes.
        /// </summary>
        private void TxtBoxBindingSourceUpdated(object sender, DataTransferEventArgs e)
        {
            if (IsInvalidElements.Contains(sender))
            {
                IsInvalidElements.Remove(sender);
            }
        }
        #endregion
    }
}
