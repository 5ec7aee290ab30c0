/*
 * A WPF control that lists the files attached to one report and lets the user map each file to a
 * verification activity. The constructor takes the report and its file-verification entity from a
 * DrabelioFileVerification. It loads the activity catalogue from a reference table into
 * Activities, creates and binds six routed commands, then points the "CategoryData" view at
 * Activities and registers itself back on the source object. Loading files inserts rows through a
 * table adapter before adding entities to FileVerificationLists, and removing files deletes rows
 * by id before dropping the entities. Save and cancel go through the entity's Commit and Cancel,
 * and a pair of visibility properties switches file names between viewing and editing.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using log4net;
using DRABELIO.Composite;
using DRABELIO.database;
using DRABELIO.database.DRABELIODataSetTableAdapters;
using DRABELIO.database.DRABELIORefDatasetTableAdapters;
using DRABELIO.Projects.Entities;
using DRABELIO.Utils;
using DRABELIO.Validation;

namespace DRABELIO.Projects
{
    /// <summary>
    /// Interaction logic for WpfFileVerificationListing.xaml
    /// </summary>
    public partial class WpfFileVerificationListing
    {
        /// <summary>
        /// Every data-access failure in this control is logged here and swallowed, so the user sees
        /// no error dialog.
        /// </summary>
        private static readonly ILog Log = LogManager.GetLogger(typeof (WpfFileVerificationListing));
        public string DialogTitle { get; private set; }
        public int SelectedReportTypeIndex { get; set; }
        /// <summary>
        /// Tracks changes made through this control, apart from the entity's own IsDirty. It is
        /// cleared after construction, after Save and after Cancel, and both flags feed the save
        /// and cancel CanExecute handlers.
        /// </summary>
        public bool IsDirty { get; set; }
        public ReportEntity ReportEntity { get; set; }
        public ReportFileVerificationEntity ReportFileVerificationEntity { get; set; }

        /// <summary>
        /// A flat list whose order groups activities by category. The grouped display comes from
        /// the CategoryData view, whose Source is set to this collection in the constructor.
        /// </summary>
        public ObservableCollection<FileVerifcationActivity> Activities { get; set; }

        public Visibility FileNameEditorVisibility
        {
            get { return (Visibility) GetValue(FileNameEditorVisibilityProperty); }
            set { SetValue(FileNameEditorVisibilityProperty, value); }
        }

        /// <summary>
        /// Starts Hidden. ExecutedEditFileNameCommand shows it, and save or cancel collapses it
        /// again.
        /// </summary>
        public static readonly DependencyProperty FileNameEditorVisibilityProperty =
            DependencyProperty.Register("FileNameEditorVisibility", typeof (Visibility),
                                        typeof (WpfFileVerificationListing), new PropertyMetadata(Visibility.Hidden));

        public Visibility FileNameViewerVisibility
        {
            get { return (Visibility) GetValue(FileNameViewerVisibilityProperty); }
            set { SetValue(FileNameViewerVisibilityProperty, value); }
        }

        /// <summary>
        /// Starts Visible. The edit command is enabled only while this is Visible, so edit mode
        /// cannot be entered twice.
        /// </summary>
        public static readonly DependencyProperty FileNameViewerVisibilityProperty =
            DependencyProperty.Register("FileNameViewerVisibility", typeof (Visibility),
                                        typeof (WpfFileVerificationListing), new PropertyMetadata(Visibility.Visible));

        public RoutedCommand SaveFileListCommand { get; set; }
        public RoutedCommand CancelChangesCommand { get; set; }
        public RoutedCommand EditFileNameCommand { get; set; }
        public RoutedCommand LoadFilesCommand { get; set; }
        public RoutedCommand ApplyMappingCommand { get; set; }
        public RoutedCommand RemoveFilesCommand { get; set; }
        

        private readonly DrabelioFileVerification _drabelioFileVerification;
        /// <summary>
        /// Holds each sender that raised an Added validation error, with no duplicates. A sender is
        /// dropped once its binding transfers data in either direction.
        /// </summary>
        private readonly List<object> _isInvalidElements = new List<object>();

        /// <summary>
        /// Builds the control around one DrabelioFileVerification and registers itself back on it, so
        /// that object can reach this screen afterwards.
        /// </summary>
        public WpfFileVerificationListing(DrabelioFileVerification file)
        {
            _drabelioFileVerification = file;
            ReportFileVerificationEntity = _drabelioFileVerification.ReportFileVerificationEntity;
            ReportEntity = _drabelioFileVerification.ReportEntity;
            DialogTitle = "File Verification Listing";

            Activities = new ObservableCollection<FileVerifcationActivity>();

            SaveFileListCommand = new RoutedCommand();
            CancelChangesCommand = new RoutedCommand();
            EditFileNameCommand = new RoutedCommand();
            LoadFilesCommand = new RoutedCommand();
            ApplyMappingCommand = new RoutedCommand();
            RemoveFilesCommand = new RoutedCommand();
            
            // Activities is filled and the commands are created and bound before
            // InitializeComponent, so the XAML bindings to these properties find them already set.
            FillStaticData();
            BindCommands();


            InitializeComponent();

            // FindResource throws if no resource with the key CategoryData is reachable, which
            // would abort construction.
            var categoryData = (CollectionViewSource)FindResource("CategoryData");
            categoryData.Source = Activities;
            IsDirty = false;
            // Registration comes last, so the DrabelioFileVerification only gets a fully built
            // control.
            _drabelioFileVerification.WpfFileVerificationListing = this;
            
        }

        /// <summary>
        /// Bind Commands
        /// </summary>
        private void BindCommands()
        {
            CommandBindings.Add(new CommandBinding(SaveFileListCommand, ExecuteSaveFileListCommand,
                                                   CanExecuteSaveFileListCommand));
            CommandBindings.Add(new CommandBinding(CancelChangesCommand, ExecutedCancelChangesCommand,
                                                   CanExecuteCancelChangesCommand));
            CommandBindings.Add(new CommandBinding(
                                    EditFileNameCommand, ExecutedEditFileNameCommand,
                                    (s, e) =>
                                    {
                                        // Editing is offered only in view mode, so this returns
                                        // false while the editor is showing.
                                        e.CanExecute = FileNameViewerVisibility == Visibility.Visible;
                                    }));

            CommandBindings.Add(new CommandBinding(
                                    LoadFilesCommand, ExecutedLoadFilesCommand, (p, e) =>
                                                                                  {
                                                                                      // Loading files is always available, whatever the
                                                                                      // selection or dirty state.
                                                                                      e.CanExecute = true;
                                                                                  }));

            CommandBindings.Add(new CommandBinding(ApplyMappingCommand, ExecutedApplyMappingCommand,
                                                   CanExecuteApplyMappingCommand));
            CommandBindings.Add(new CommandBinding(RemoveFilesCommand, ExecutedRemoveFilesCommand, CanExecuteRemoveFilesCommand));
        }

        /// <summary>
        /// Fill the static data
        /// </summary>
        private void FillStaticData()
        {
            using (var verifListItemsTableAdapter = new REF_VerifListItemsTableAdapter())
            {
                try
                {
                    // Rows with ItemID 0 are skipped. The category joins Category1 and Category2
                    // with a colon when the second is present, so "A" with "B" becomes "A:B",
                    // while "A" with a null Category2 stays "A".
                    var items = from m in verifListItemsTableAdapter.GetData()
                                where m.ItemID != 0
                                select new
                                           {m.ItemID, Category = m.IsCategory2Null() ? m.Category1 : m.Category1 + ":" + m.Category2, Activity = m.Description};

                    //build Child Hierarchy
                    var categories = from n in items select n.Category;
                    // GetData runs once, but the projection is re-enumerated for every distinct
                    // category. Activities therefore ends up ordered by each category's first
                    // appearance and keeps table order within a category.
                    foreach (string category in categories.Distinct())
                    {
                        var childs = from m in items where m.Category == category select m;

                        foreach (var child in childs)
                        {
                            Activities.Add(new FileVerifcationActivity(child.ItemID)
                                               {
                                                   Activity = child.Activity,
                                                   Category = category
                                               });
                        }
                    }
                }
                catch (Exception ex)
                {
                    // On failure Activities keeps whatever was added before the exception, and the
                    // control is still built.
                    Log.Error(ex.Message, ex);
                }
            }
        }

        /// <summary>
        /// Commits the entity and clears the control's flag. Validity is not checked here; the save
        /// command's CanExecute handles that.
        /// </summary>
        public void Save()
        {
            ReportFileVerificationEntity.Commit();
            IsDirty = false;
        }

        /// <summary>
        /// Some controls are containing invalid data. 
        /// Therefore the content is invalid.
        /// </summary>
        /// <returns></returns>
        public bool IsValid()
        {
            // Both the visual tree check and the entity's own validity must pass.
            return Validator.IsValid(this) && ReportFileVerificationEntity.IsValid;
        }

        private void ValidationError(object sender, ValidationErrorEventArgs e)
        {
            // Only Added actions are recorded, and a sender already in the list is not added
            // again.
            if (e.Action == ValidationErrorEventAction.Added && !_isInvalidElements.Contains(sender))
                _isInvalidElements.Add(sender);
        }

        /// <summary>
        /// A successful transfer into the control is treated as clearing that control's error.
        /// </summary>
        private void TextBoxBindingTargetUpdated(object sender, DataTransferEventArgs e)
        {
            if (_isInvalidElements.Contains(sender))
                _isInvalidElements.Remove(sender);
        }

        private void TxtBoxBindingSourceUpdated(object sender, DataTransferEventArgs e)
        {
            if (_isInvalidElements.Contains(sender))
                _isInvalidElements.Remove(sender);
        }


        /// <summary>
        /// Save is enabled only when the entity is valid, IsValid passes, and either this control
        /// or the entity reports unsaved changes.
        /// </summary>
        private void CanExecuteSaveFileListCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            Boolean parentValid = ReportFileVerificationEntity.IsValid;
            var childrenDirty = ReportFileVerificationEntity.IsDirty;
            if (parentValid)
            {
                e.CanExecute = IsValid() && (IsDirty || childrenDirty || ReportFileVerificationEntity.IsDirty);
            }
            else
            {
                e.CanExecute = false;
            }
        }

        private void CanExecuteApplyMappingCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            // Needs exactly the first selected file and the first selected activity to exist.
            // Handled stops the query from routing further up the tree.
            e.CanExecute = ReportFileVerificationEntity.FileVerificationLists.FirstOrDefault(p => p.IsSelected) != null && 
                Activities.FirstOrDefault(p => p.IsSelected) != null;
            e.Handled = true;
        }

        private void CanExecuteCancelChangesCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            var childrenDirty = ReportFileVerificationEntity.IsDirty;
            // The non-short-circuit | evaluates every operand, but the result is the same as with
            // ||.
            e.CanExecute = IsDirty | childrenDirty | ReportFileVerificationEntity.IsDirty;
        }
        private void CanExecuteRemoveFilesCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            // Removal is driven by the checkbox flag IsChekced, not by row selection.
            e.CanExecute = ReportFileVerificationEntity.FileVerificationLists.FirstOrDefault(p => p.IsChekced) != null;
            e.Handled = true;
        }
        private void ExecutedRemoveFilesCommand(object sender, ExecutedRoutedEventArgs e)
        {
            e.Handled = true;
            using (var vlistTableAdapter = new VerifListItemsTableAdapter())
            {

                try
                {
                    // ToList takes a snapshot, so the loop can remove from the same collection its
                    // Where filters without disturbing the enumeration.
                    var items = ReportFileVerificationEntity.FileVerificationLists.Where(m => m.IsChekced);
                    foreach (var item in items.ToList())
                    {
                        // The database row is deleted before the entity. If a delete throws, that
                        // item and every later one stay in the list, while deletions already done
                        // remain in the table.
                        vlistTableAdapter.DeleteById(item.FileVerificationId);
                        ReportFileVerificationEntity.FileVerificationLists.Remove(item);
                    }
                }
                catch (Exception ex)
                {
                    Log.Error(ex.Message, ex);
                }
            }
        }

        /// <summary>
        /// Apply the mapping for file description
        /// and activities
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ExecutedApplyMappingCommand(object sender, ExecutedRoutedEventArgs e)
        {
            // Copies the activity's ItemId and text onto the selected file. The entity then
            // carries the change until Save commits it or Cancel reverts it.
            var file = ReportFileVerificationEntity.FileVerificationLists.FirstOrDefault(p => p.IsSelected);
            var activity = Activities.FirstOrDefault(p => p.IsSelected);
            if (file != null && activity != null)
            {
                file.ItemId = activity.ItemId;
                file.Activity = activity.Activity;
            }
        }

        private void ExecuteSaveFileListCommand(object sender, ExecutedRoutedEventArgs e)
        {
            // Save commits and clears IsDirty. The following lines return the file names to
            // read-only view mode.
            Save();
            ReportFileVerificationEntity.Commit();
            FileNameViewerVisibility = Visibility.Visible;
            FileNameEditorVisibility = Visibility.Collapsed;
        }

        private void ExecutedCancelChangesCommand(object sender, ExecutedRoutedEventArgs e)
        {
            // Reverts the entity, clears the control's flag and leaves edit mode, using the same
            // visibility switch as save.
            ReportFileVerificationEntity.Cancel();
            IsDirty = false;
            FileNameViewerVisibility = Visibility.Visible;
            FileNameEditorVisibility = Visibility.Collapsed;
        }

        private void ExecutedEditFileNameCommand(object sender, ExecutedRoutedEventArgs e)
        {
            // The editor is shown and the viewer is Hidden, so the viewer keeps its layout space.
            // On save or cancel, the editor is Collapsed instead and gives its space up.
            FileNameEditorVisibility = Visibility.Visible;
            FileNameViewerVisibility = Visibility.Hidden;
        }


        private void ExecutedLoadFilesCommand(object sender, ExecutedRoutedEventArgs e)
        {
            using (var vlistTableAdapter = new VerifListItemsTableAdapter())
            {
                try
                {
                    var ofDlg = new Microsoft.Win32.OpenFileDialog
                                    {
                                        Title = "Find files",
                                        CustomPlaces =  DrabelioCommonUtils.CustomPlaces
                                    };
                    
                    ofDlg.Multiselect = true;
                    // ShowDialog returns bool?, so comparing with true treats both cancel and null
                    // as no action.
                    if (ofDlg.ShowDialog(DrabelioEnvironment.Instance.MainWindow) == true && ofDlg.FileNames.Count() > 0)
                    {
                        var recordId = 1;
                        var maxRecordNumber = vlistTableAdapter.GetMaxRecordId();
                        if (maxRecordNumber != null)
                        {
                            // New ids continue from the table's maximum, or start at 1 when it
                            // returns null. With a maximum of 41, three files get 42, 43 and 44.
                            recordId = Convert.ToInt32(maxRecordNumber) + 1;
                        }


                        var recordsIds = new List<int>();
                        // Types holds the file extensions known for the project's state. They are
                        // used both for the default activity and to build each entity.
                        var types = DrabelioCommonUtils.GetFileTypes(DrabelioCommonUtils.GetState(ReportEntity.ProjectId));

                        foreach (var fileName in ofDlg.FileNames)
                        {
                            recordsIds.Add(recordId);
                            string activity = "Please Select";
                            var extn = Path.GetExtension(fileName);
                            if (!String.IsNullOrEmpty(extn))
                            {
                                // ".PDF" becomes "pdf". If that string is in types, it becomes the
                                // activity; otherwise, or when a file has no extension, "Please
                                // Select" stays.
                                extn = extn.Substring(1).ToLower();
                                var description = types.FirstOrDefault(p => p == extn);
                                if (description != null)
                                    activity = description;
                            }

                            // Only the file name, without its directory, is stored. The
                            // post-increment hands the next file the following id.
                            vlistTableAdapter.Insert(recordId++, ReportEntity.ReportId, 0, Path.GetFileName(fileName),
                                                     activity, "",
                                true);
                        }

                        // The rows are re-read from the database and filtered to the ids just
                        // inserted, so each entity is built from a stored row.
                        var addedItems =
                            vlistTableAdapter.GetDataByReportId(ReportEntity.ReportId).Where(
                                p => recordsIds.Contains(p.VerifListItemID));

                        foreach (var item in addedItems)
                        {
                            ReportFileVerificationEntity.FileVerificationLists.Add( 
                                new FileVerificationListEntity(item, types));
                        }
                        // Marks the entity dirty, which enables Save and Cancel even though the
                        // rows already exist in the table.
                        ReportFileVerificationEntity.IsDirty = true;
                    }
                }
                catch (Exception ex)
                {
                    // A failure partway leaves the earlier inserted rows in the table without
                    // matching entities in the list.
                    Log.Error(ex.Message, ex);
                }
            }
        }

        private void BtnReportClick(object sender, RoutedEventArgs e)
        {
            // Looks up this report in the environment and marks it selected. Nothing happens if
            // the lookup returns null.
            var project = DrabelioEnvironment.Instance.GetProject(ReportEntity.ProjectId);
            var report = DrabelioEnvironment.Instance.GetReport(project, ReportEntity.ReportId);
            if (report != null)
            {
                report.IsSelected = true;
            }
        }
    }
}
