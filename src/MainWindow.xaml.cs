/*
 * Runs the main window: a tree of projects, their reports and report data items, a cache of
 * dialogs, and the one dialog on show. WindowInitialized loads saved projects and reports from the
 * table adapters into ProjectItems. Selecting a tree node goes through
 * TvwProjectsSelectedItemChanged, which may prompt about the item being left and then calls
 * ActivateComposite to show a cached dialog or to build, show and cache a new one. Command
 * handlers act on _selectedTreeItem and ProjectItems, and their CanExecute handlers gate them. The
 * static DeleteItem reaches this window through DrabelioEnvironment.Instance.MainWindow to remove
 * database rows, tree nodes and cache entries, and ThisClosing walks the cache for unsaved work
 * before the window closes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Configuration;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using log4net;
using DRABELIO.Commons;
using DRABELIO.Composite;
using DRABELIO.database;
using DRABELIO.database.DRABELIODataSetTableAdapters;
using DRABELIO.Dlg;
using DRABELIO.enums;
using DRABELIO.Projects;
using DRABELIO.Projects.Entities;
using DRABELIO.Utils;
using DRABELIO.Validation;

namespace DRABELIO
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow
    {
        /// <summary>
        /// Shared by every catch block in the class. Most handlers log an exception and carry on
        /// without rethrowing, so failures show only in the log unless a message box is raised as
        /// well.
        /// </summary>
        private static readonly ILog Log = LogManager.GetLogger(typeof(MainWindow));

        /// <summary>
        /// Root nodes of the project tree, exposed read-only through ProjectItems. The field is
        /// readonly, so bindings always see the same collection instance, and add or remove calls
        /// raise change notifications.
        /// </summary>
        private readonly ObservableCollection<DrabelioProject> _projectItems = new ObservableCollection<DrabelioProject>();
        /// <summary>
        /// The item whose dialog was last activated. The Save, Delete and Export handlers and their
        /// CanExecute checks act on it. It is null until the first selection and is set back to
        /// null when the last project is deleted.
        /// </summary>
        private ProjectItemsComposite _selectedTreeItem;

        /// <summary>
        /// Holds the title and control of the dialog on show. StartUserControl overwrites both
        /// parts, and WindowInitialized reads them back to cache the project dialog it has just
        /// opened.
        /// </summary>
        public NameValuePair<UserControl> ChildWindow { get; set; }

        /// <summary>
        /// Commands and the Controls cache are created before InitializeComponent, because the XAML
        /// binds to them through ElementName=This while it loads.
        /// </summary>
        public MainWindow()
        {
            // Starts as an empty name with no control, so anything bound to it has an object to
            // read before a dialog is shown.
            ChildWindow = new NameValuePair<UserControl>(string.Empty, null);
            Controls = new ObservableCollection<Tuple<long, ProjectItemsComposite, string, UserControl>>();
            ExportFilesListCommand = new RoutedCommand();
            NewReportCommand = new RoutedCommand();
            AddDataFileCommand = new RoutedCommand();
            VerificationListCommand = new RoutedCommand();
            // The bindings are registered on the window itself, so the four routed commands
            // resolve when they are raised from any element inside it.
            AddCommandBindings();
            InitializeComponent();
        }

        /// <summary>
        /// Pairs each of the four command properties with its Executed and CanExecute handlers. WPF
        /// calls the CanExecute handler to enable or disable every source bound to that command.
        /// </summary>
        private void AddCommandBindings()
        {
            CommandBindings.Add(new CommandBinding(ExportFilesListCommand, ExecutedExportFileListCommand, CanExportFileListExecute));
            CommandBindings.Add(new CommandBinding(NewReportCommand, ExecutedNewReportCommand, CanNewReportCommand));
            CommandBindings.Add(new CommandBinding(AddDataFileCommand, ExecutedAddDataFileCommand, CanAddDataFileCommand));
            CommandBindings.Add(new CommandBinding(VerificationListCommand, ExecutedVerificationListCommand, CanVerificationListCommand));
        }

        /// <summary>
        /// Read-only view of the backing field, so callers can add and remove projects but cannot
        /// replace the collection.
        /// </summary>
        public ObservableCollection<DrabelioProject> ProjectItems
        {
            get { return _projectItems; }
        }

        /// <summary>
        /// The dialog cache. Item1 is the key, Item2 the tree item, Item3 the dialog title and
        /// Item4 the control. Entries are added only through AddControlToCache, which keeps keys
        /// unique, and removed only by DeleteItem. ActivateComposite,
        /// TvwProjectsSelectedItemChanged and ThisClosing all read it.
        /// </summary>
        public ObservableCollection<Tuple<long, ProjectItemsComposite, string, UserControl>> Controls { get; set; }

        /// <summary>
        /// Each command is created once in the constructor and bound in AddCommandBindings.
        /// Replacing one through its public setter afterwards would leave the binding attached to
        /// the old instance.
        /// </summary>
        public RoutedCommand ExportFilesListCommand { get; set; }

        public RoutedCommand NewReportCommand { get; set; }

        public RoutedCommand AddDataFileCommand { get; set; }

        public RoutedCommand VerificationListCommand { get; set; }

        /// <summary>
        /// Shows a control in the single tab and puts its name in the window title. Passing null
        /// clears the tab. Exceptions are logged and not rethrown.
        /// </summary>
        public void StartUserControl(string strName, UserControl usrControl)
        {
            // Every step, including validation, sits inside the try, so a failing validator still
            // leaves the new name and control in place.
            try
            {
                ChildWindow.Name = strName;
                ChildWindow.Value = usrControl;
                // The item name is appended after a fixed prefix and a hyphen. For example,
                // "Project Details" gives "Mineral Exploration Reporting Templates-Project
                // Details". A null name leaves only the prefix and the hyphen.
                Title = "Mineral Exploration Reporting Templates-" + strName;
                Thread.Sleep(50);
                if (usrControl != null)
                {
                    // Validation runs on the control just shown so its error state is visible as
                    // soon as it opens.
                    Validator.IsValid(usrControl);
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex.Message, ex);
            }
        }

        /// <summary>
        /// Inserts a report row and its verification-list row for the project, then adds the report
        /// to the tree as a new, selected and expanded item. If the project is not in the tree,
        /// nothing is written.
        /// </summary>
        public void CreateNewReport(ProjectEntity projectEntity)
        {
            // Both adapters are declared outside the try so the finally block can dispose
            // whichever ones were created. Either may still be null if the project is not found or
            // construction fails.
            ReportsTableAdapter adapterReports = null;
            ReportFileVerificationTableAdapter adapterVerification = null;
            try
            {
                // Looks the project up among the tree roots by id. When ids repeat, the first
                // match is used. With no match the method writes nothing and disposes nothing.
                DrabelioProject projectItem = _projectItems.FirstOrDefault((p => p.ProjectEntity.ProjectId == projectEntity.ProjectId));
                if (projectItem != null)
                {
                    Log.Debug("CreateNewReport - Creating a new report in project: " + projectEntity.ProjectNameDesc);
                    adapterReports = new ReportsTableAdapter();
                    adapterVerification = new ReportFileVerificationTableAdapter();
                    // The constant is passed through unchanged as the report type id in the
                    // insert.
                    const short reportTypeId = 1;
                    DateTime unsetDate = DrabelioConstants.OldDate;
                    // Placeholder name built from the fixed date's year. It is replaced further
                    // down by CreateNewReportName once the report sits among its siblings.
                    string reportName = "ANNUAL_" + unsetDate.Year;
                    // The same fixed date is written as both report dates. The row exists in the
                    // database from this point on, whatever happens to the later steps.
                    adapterReports.Insert(projectEntity.ProjectId, reportTypeId, reportName, unsetDate, unsetDate, "", true);
                    // The new report id is read back as the highest id in the project, so this
                    // relies on no other report being inserted for the project between the two
                    // calls.
                    int reportId = Convert.ToInt32(adapterReports.GetMaxReportId(projectEntity.ProjectId));
                    // The verification file name is built from the project code and the year of
                    // DrabelioConstants.OldDate.
                    adapterVerification.Insert(reportId, projectItem.ProjectEntity.ProjectCode + "_Verification_List_" + unsetDate.Year + ".txt", false);
                    // The row is read back by id so the entity wraps the stored values. If nothing
                    // comes back, the inserted rows stay but no tree node is created.
                    DRABELIODataSet.ReportsDataTable reportsDataTable = adapterReports.GetDataByReportId(reportId);
                    if (reportsDataTable != null && reportsDataTable.Count != 0)
                    {
                        // IsNew marks the report as unsaved. The selection-change and closing
                        // prompts then treat it as a new item that must be committed or deleted.
                        var reportEntity = new ReportEntity(reportsDataTable[0]) {IsNew = true};
                        // The allowed file types depend on the project's state, which is looked up
                        // from the report's project id. They are passed to the verification entity
                        // below.
                        IEnumerable<string> fileList = DrabelioCommonUtils.GetFileTypes(DrabelioCommonUtils.GetState(reportEntity.ProjectId));
                        // The loaded row is written back through the adapter before the entities
                        // are built from it.
                        adapterReports.Update(reportsDataTable[0]);
                        // First() throws if no verification row exists; the exception is caught
                        // below and logged, leaving the report row already inserted.
                        var reportFileVerificationEntity = new ReportFileVerificationEntity(adapterVerification.GetDataByReportId(reportId).First(), fileList);
                        // Name and DisplayName start as the placeholder, and DialogType tells
                        // ActivateComposite to build a report dialog for this node.
                        var drabelioReport = new DrabelioReport(reportEntity, reportFileVerificationEntity)
                        {
                            DialogType = DrabelioDialogTypes.DrabelioReport,
                            Name = reportEntity.ReportNameDesc,
                            DisplayName = reportEntity.ReportNameDesc
                        };
                        // Adding to Children is what makes the report appear under its project in
                        // the bound tree.
                        projectItem.Children.Add(drabelioReport);
                        // The report name is set after the report is added to its project, so
                        // CreateNewReportName can see the sibling reports.
                        reportEntity.ReportNameDesc = DrabelioCommonUtils.CreateNewReportName(drabelioReport,"ANNUAL");
                        // The project is expanded first, so the new report is visible when it is
                        // selected.
                        projectItem.IsExpanded = true;
                        // Expansion is queued at Background priority so it applies after the tree
                        // has created a container for the new item.
                        Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() => { drabelioReport.IsExpanded = true; }));
                        // Selecting the report makes it the current tree item, which routes
                        // through the selection-change handler to show its dialog.
                        drabelioReport.IsSelected = true;
                        // The entity is marked not dirty after setup, so only edits made by the
                        // user count as changes.
                        reportEntity.IsDirty = false;
                        // The flag is also set at once, in addition to the queued expansion, so
                        // the model reads as expanded straight away.
                        drabelioReport.IsExpanded = true;
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex.Message, ex);
            }
            finally
            {
                // Runs on success, on early exit and after a logged exception. Each adapter is
                // disposed only if it was created.
                if (adapterReports != null)
                {
                    adapterReports.Dispose();
                }

                if (adapterVerification != null)
                {
                    adapterVerification.Dispose();
                }
            }
        }

        /// <summary>
        /// Keeps one dialog per key. A duplicate key is logged and the control is not stored, so
        /// the cached dialog stays in use.
        /// </summary>
        public void AddControlToCache(ProjectItemsComposite projectItemsComposite, long key, string dialogName, UserControl userControl)
        {
            // Linear search of the cache by key. A match, whatever its dialog, blocks the add.
            if (Controls.FirstOrDefault(p => p.Item1 == key) == null)
            {
                Controls.Add(new Tuple<long, ProjectItemsComposite, string, UserControl>(key, projectItemsComposite, dialogName, userControl));
            }
            else
            {
                // The duplicate is only logged, and the caller still shows the dialog it built, so
                // that dialog is on screen but not cached.
                Log.Error("Key already exists for dialog name:" + dialogName + ", of type: " + projectItemsComposite.DialogType);
            }
        }

        /// <summary>
        /// Pure and static: the result depends only on the arguments. Callers pass 0 for ids that
        /// do not apply, as WindowInitialized does for the report and template ids of a project
        /// key.
        /// </summary>
        public static long CreateKey(int projectId, int reportId, int templateId, DrabelioDialogTypes type)
        {
            // The dialog type fills the upper 32 bits and an id the lower 32, so the same id under
            // different types gives different keys. Example: type 2 with report id 15 gives (2 <<
            // 32) | 15 = 8589934607. The id is widened to long before the OR, so a negative id
            // would set all upper bits and overwrite the type.
            var key = ((long) type) << 32;
            switch (type)
            {
                // Projects are keyed by project id, reports by report id, and every other dialog
                // type by template id; ids that do not apply are ignored.
                case DrabelioDialogTypes.DrabelioProject:
                    key |= projectId;
                    break;

                case DrabelioDialogTypes.DrabelioReport:
                    key |= reportId;
                    break;

                default:
                    key |= templateId;
                    break;
            }
            // Ids above int.MaxValue cannot occur, since every id parameter is an int, so the type
            // bits are changed only by negative ids.
            return key;
        }

        /// <summary>
        /// Closing handler for the window. Setting e.Cancel keeps the window open. Each item whose
        /// cached dialog has unsaved or invalid state is answered in turn, and any refusal stops
        /// the walk at once.
        /// </summary>
        private void ThisClosing(object sender, CancelEventArgs e)
        {
            // Collects new items the user agreed to delete. They are only acted on after every
            // item has been answered.
            var projItemsToDelete = new List<ProjectItemsComposite>();
            // Only items that have an open dialog in Controls are checked; edited items whose
            // dialog was never opened are not prompted for.
            foreach (Tuple<long, ProjectItemsComposite, string, UserControl> control in Controls.Where(p => p.Item2.IsDirty || !p.Item2.IsValid))
            {
                // Local alias for the cached item. The Commit, Cancel and delete calls below act
                // on it.
                ProjectItemsComposite projectItemsComposite = control.Item2;
                // Valid edits may be saved, discarded, or the close cancelled. Cancel returns at
                // once and selects the item so the user can see it.
                if (control.Item2.IsDirty && control.Item2.IsValid)
                {
                    // SavePendingChanges returns Yes, No or Cancel. Any other result matches no
                    // case and leaves the item as it is.
                    MessageBoxResult res = DrabelioCommonUtils.SavePendingChanges(control.Item2.DisplayName);
                    switch (res)
                    {
                        case MessageBoxResult.Yes:
                            // Commit saves the item. The loop then goes on to the next cached item
                            // with the close still allowed.
                            projectItemsComposite.Commit();
                            break;

                        case MessageBoxResult.Cancel:
                            e.Cancel = true;
                            projectItemsComposite.IsSelected = true;
                            return;

                        // A new item has no saved state to return to, so discarding it means
                        // deleting it, after confirmation.
                        case MessageBoxResult.No:
                            if (projectItemsComposite.IsNew)
                            {
                                MessageBoxResult continueQuestion = DrabelioCommonUtils.MessageBoxQuestionYesNo(control.Item2.DisplayName + " Willl be deleted (Yes/No)");
                                if (continueQuestion == MessageBoxResult.Yes)
                                {
                                    projItemsToDelete.Add(projectItemsComposite);
                                }
                                else
                                {
                                    e.Cancel = true;
                                    return;
                                }
                            }
                            else
                            {
                                // Cancel reverts an existing item's edits, so the window closes
                                // with the stored data unchanged.
                                projectItemsComposite.Cancel();
                            }
                            break;
                    }
                }
                else if (!control.Item2.IsValid)
                {
                    if (control.Item2.IsNew)
                    {
                        // Answering Yes means the user wants to keep editing, so the close is
                        // cancelled before any deletion question.
                        MessageBoxResult res = DrabelioCommonUtils.MessageBoxQuestionYesNo("Do you want to continue editing: " + control.Item2.DisplayName + " (Yes/No)");
                        if (res == MessageBoxResult.Yes)
                        {
                            e.Cancel = true;
                            return;
                        }
                        // Second confirmation for deleting. Anything but OK cancels the close.
                        res = DrabelioCommonUtils.MessageBoxWarningOkCancel(projectItemsComposite.DisplayName + " Will be deleted!");
                        if (res != MessageBoxResult.OK)
                        {
                            e.Cancel = true;
                            return;
                        }
                        projItemsToDelete.Add(projectItemsComposite);
                    }
                    else if (control.Item2.IsDirty)
                    {
                        // Yes reverts the invalid edits. No keeps the window open with the item
                        // unchanged.
                        MessageBoxResult res = DrabelioCommonUtils.MessageBoxQuestionYesNo("Do you want to cancel changes done to: " + control.Item2.DisplayName + " (Yes/No)");
                        if (res == MessageBoxResult.Yes)
                        {
                            projectItemsComposite.Cancel();
                        }
                        else
                        {
                            e.Cancel = true;
                            return;
                        }
                    }
                }
            }
            // Deletion waits until every item has been answered, because DeleteItem removes
            // entries from Controls, which the loop above is still enumerating. A later Cancel
            // therefore deletes nothing.
            foreach (ProjectItemsComposite projItem in projItemsToDelete)
            {
                DeleteItem(projItem);
            }
        }

        /// <summary>
        /// Loads every saved project with its saved reports. Rows still flagged IsNew are skipped,
        /// so unsaved items from an earlier session never show.
        /// </summary>
        private void WindowInitialized(object sender, EventArgs e)
        {
            // Declared outside the try so the finally block can dispose it even when loading fails
            // part way.
            ProjectsTableAdapter adapter = null;
            try
            {
                adapter = new ProjectsTableAdapter();
                // The Where is lazy, so both the Count check and the foreach below run the filter
                // over the table returned by GetData.
                IEnumerable<DRABELIODataSet.ProjectsRow> rows = adapter.GetData().Where(m => !m.IsNew);
                // With no saved projects, the disclaimer is shown in place of a project dialog.
                if (rows.Count() == 0)
                {
                    // The disclaimer is shown as the tab content through the same StartUserControl
                    // path as any other dialog, but it is not cached.
                    var disclaimerWindow = new WpfDisclaimer();
                    StartUserControl(disclaimerWindow.DialogTitle, disclaimerWindow);
                }
                // Each saved row becomes a project node. A null name gives "Unnamed Project" for
                // both Name and DisplayName.
                foreach (DrabelioProject project in rows.Select(projectRow => new DrabelioProject
                                        {
                                            ProjectEntity = new ProjectEntity(projectRow.ProjectID, projectRow),
                                            DialogType = DrabelioDialogTypes.DrabelioProject,
                                            DisplayName = projectRow.IsProjectNameDescNull() ? "Unnamed Project" : projectRow.ProjectNameDesc,
                                            Name = projectRow.IsProjectNameDescNull() ? "Unnamed Project" : projectRow.ProjectNameDesc
                                        }))
                {
                    // The file-type list is worked out once per project from its state code and
                    // shared by all of its reports' verification entities.
                    IEnumerable<string> fileList = DrabelioCommonUtils.GetFileTypes(project.ProjectEntity.StateCode);
                    // Fresh adapters for each project. They are disposed after its reports are
                    // read, not in the finally block.
                    var reportAdapter = new ReportsTableAdapter();
                    var reportVerification = new ReportFileVerificationTableAdapter();
                    // Children is replaced with an empty BindingList before the reports are added,
                    // so each project starts with only its own saved reports.
                    project.Children = new BindingList<ProjectItemsComposite>();
                    // Only saved reports are loaded. Rows still flagged IsNew stay in the database
                    // but never appear in the tree.
                    IEnumerable<DRABELIODataSet.ReportsRow> reportRows = reportAdapter.GetDataByProjectId(project.ProjectEntity.ProjectId).Where(p => !p.IsNew);
                    foreach (DrabelioReport report in reportRows.Select(reportRow =>
                                                            {
                                                                // Reports loaded from storage are existing items, so
                                                                // leaving them gives the edited-item prompts, not
                                                                // the new-item ones.
                                                                var reportEntity = new ReportEntity(reportRow) {IsNew = false};
                                                                // Every report needs a verification row; First()
                                                                // throws if none exists, which ends loading of all
                                                                // later projects.
                                                                return new DrabelioReport(reportEntity, new ReportFileVerificationEntity(reportVerification.GetDataByReportId(reportRow.ReportId).First(), fileList))
                                                                {
                                                                    // Null report names fall back to "Unnamed Report".
                                                                    // Only the report whose id matches the stored
                                                                    // ProjectsReportId starts expanded.
                                                                    Name = reportRow.IsReportNameDescNull() ? "Unnamed Report" : reportRow.ReportNameDesc,
                                                                    DialogType = DrabelioDialogTypes.DrabelioReport,
                                                                    IsExpanded = DrabelioEnvironment.Instance.ProjectsReportId == reportRow.ReportId,
                                                                    DisplayName = reportRow.IsReportNameDescNull() ? "Unnamed Report" : reportRow.ReportNameDesc
                                                                };
                                                            }))
                    {
                        project.Children.Add(report);
                    }
                    reportAdapter.Dispose();
                    reportVerification.Dispose();
                    // The project joins the tree only after its reports are filled in, so the tree
                    // shows it complete.
                    ProjectItems.Add(project);
                    // Reopens the last project and report held in DrabelioEnvironment, and caches the
                    // project dialog so selecting it does not build a second one.
                    if (project.ProjectEntity.ProjectId == DrabelioEnvironment.Instance.ProjectsProjectId)
                    {
                        var projectDialog = new WpfProjectDetails(project.ProjectEntity);
                        StartUserControl(projectDialog.DialogTitle, projectDialog);
                        // The project key uses the project id with 0 for the other ids. The title
                        // and control are read back from ChildWindow, which StartUserControl has
                        // just set.
                        AddControlToCache(project, CreateKey(project.ProjectEntity.ProjectId, 0, 0, DrabelioDialogTypes.DrabelioProject), ChildWindow.Name, ChildWindow.Value);
                        project.IsSelected = true;
                        project.IsExpanded = true;
                        // The cast assumes every child of a project is an DrabelioReport; any other
                        // child gives null and throws.
                        foreach (DrabelioReport report in project.Children.Select(comp => comp as DrabelioReport).Where(child => child.ReportEntity.ReportId == DrabelioEnvironment.Instance.ProjectsReportId))
                        {
                            report.IsSelected = true;
                            report.IsExpanded = true;
                        }
                    }
                }
                // Reached only when loading finishes without an exception. A failure leaves the
                // window at its default size.
                WindowState = WindowState.Maximized;
            }
            catch (Exception ex)
            {
                Log.Error(ex.Message, ex);
            }
            finally
            {
                if (adapter != null)
                {
                    adapter.Dispose();
                }
            }
        }

        /// <summary>
        /// DrabelioEnvironment.Instance.MainWindow is set only here, so the static DeleteItem and other
        /// code using it must not run before Loaded.
        /// </summary>
        private void MainWindowLoaded(object sender, RoutedEventArgs e)
        {
            DrabelioEnvironment.Instance.MainWindow = this;
        }

        /// <summary>
        /// Shows the cached dialog for the item when one exists, otherwise builds, shows and caches
        /// one for its dialog type. Only project and report selection update the ids held in
        /// DrabelioEnvironment.
        /// </summary>
        private void ActivateComposite(ProjectItemsComposite projectItemsComposite)
        {
            // Logs the item's Name on every activation, whether the dialog comes from the cache or
            // is built.
            Log.Debug(projectItemsComposite.Name);
            // Set before the cache lookup, so the command handlers target this item even if
            // building its dialog fails.
            _selectedTreeItem = projectItemsComposite;

            try
            {
                // SingleOrDefault throws if two entries share the key; AddControlToCache refuses
                // duplicates so this holds.
                Tuple<long, ProjectItemsComposite, string, UserControl> dialogTuple = Controls.SingleOrDefault(p => p.Item1 == projectItemsComposite.Key);
                if (dialogTuple != null)
                {
                    // A cached dialog is shown as it was left, with its bindings and any unsaved
                    // edits.
                    StartUserControl(dialogTuple.Item3, dialogTuple.Item4);
                }
                else
                {
                    // Each case checks the item's runtime type before casting. When the type does
                    // not match, nothing is shown and the previous dialog stays. Only the project
                    // case logs this.
                    switch (projectItemsComposite.DialogType)
                    {
                        // The cases share one pattern: read the item's Key, build the dialog
                        // around the item, show it, then cache it under that key so the next
                        // selection reuses it.
                        case DrabelioDialogTypes.DownholeAnalysis:
                            Log.Debug("DownholeAnalysis");
                            if (projectItemsComposite is DrabelioDownHoleSurfaceAnalysis)
                            {
                                var drabelioDownholeAnalysis = projectItemsComposite as DrabelioDownHoleSurfaceAnalysis;
                                long key = drabelioDownholeAnalysis.Key;
                                var dlg = new WpfdownholeAnalysis(drabelioDownholeAnalysis);
                                StartUserControl(dlg.DialogTitle, dlg);
                                AddControlToCache(projectItemsComposite, key, dlg.DialogTitle, dlg);
                            }
                            break;

                        case DrabelioDialogTypes.DownholeSurvey:
                            Log.Debug("DownholeSurvey");
                            if (projectItemsComposite is DrabelioDownholeSurvey)
                            {
                                var drabelioDownholeSurveyDialog = projectItemsComposite as DrabelioDownholeSurvey;
                                long key = drabelioDownholeSurveyDialog.Key;
                                var dlg = new WpfDownholeSurvey(drabelioDownholeSurveyDialog);
                                StartUserControl(dlg.DialogTitle, dlg);
                                AddControlToCache(projectItemsComposite, key, dlg.DialogTitle, dlg);
                            }
                            break;

                        case DrabelioDialogTypes.GeologicalLog:
                            Log.Debug("GeologicalLog");
                            if (projectItemsComposite is DrabelioGeologicalLog)
                            {
                                var drabelioGeologicalLogsDialog = projectItemsComposite as DrabelioGeologicalLog;
                                long key = drabelioGeologicalLogsDialog.Key;
                                var dlg = new WpfGeologicalLogs(drabelioGeologicalLogsDialog);
                                StartUserControl(dlg.DialogTitle, dlg);
                                AddControlToCache(projectItemsComposite, key, dlg.DialogTitle, dlg);
                            }
                            break;

                        case DrabelioDialogTypes.SurfaceAnalysis:
                            Log.Debug("SurfaceAnalysis");
                            if (projectItemsComposite is DrabelioSurfaceAnalysis)
                            {
                                var drabelioSurfaceAnalysis = projectItemsComposite as DrabelioSurfaceAnalysis;
                                long key = drabelioSurfaceAnalysis.Key;
                                var dlg = new WpfSurfaceAnalysis(drabelioSurfaceAnalysis);
                                StartUserControl(dlg.DialogTitle, dlg);
                                AddControlToCache(projectItemsComposite, key, dlg.DialogTitle, dlg);
                            }
                            break;

                        case DrabelioDialogTypes.FileVerificationList:
                            Log.Debug("FileVerificationList");
                            if (projectItemsComposite is DrabelioFileVerification)
                            {
                                var drabelioFileVerificationDialog = projectItemsComposite as DrabelioFileVerification;
                                long key = drabelioFileVerificationDialog.Key;
                                var dlg = new WpfFileVerificationListing(drabelioFileVerificationDialog);
                                StartUserControl(dlg.DialogTitle, dlg);
                                AddControlToCache(projectItemsComposite, key, dlg.DialogTitle, dlg);
                            }
                            break;

                        case DrabelioDialogTypes.DrabelioProject:
                            Log.Debug("DrabelioProject");
                            if (projectItemsComposite is DrabelioProject)
                            {
                                var project = projectItemsComposite as DrabelioProject;
                                // Records the selected project id in DrabelioEnvironment.
                                // WindowInitialized compares ProjectsProjectId against this same
                                // field to reopen a project.
                                DrabelioEnvironment.Instance.ProjectsProjectId = project.ProjectEntity.ProjectId;
                                long key = project.Key;
                                var dlg = new WpfProjectDetails(project.ProjectEntity);
                                StartUserControl(dlg.DialogTitle, dlg);
                                AddControlToCache(projectItemsComposite, key, dlg.DialogTitle, dlg);
                            }
                            else
                            {
                                Log.Error("Unkown object type: " + projectItemsComposite.DialogType);
                            }
                            break;

                        case DrabelioDialogTypes.DrabelioReport:
                            Log.Debug("DrabelioReport");
                            if (projectItemsComposite is DrabelioReport)
                            {
                                var drabelioReport = projectItemsComposite as DrabelioReport;
                                // Records the selected report id in DrabelioEnvironment.
                                // WindowInitialized uses this field to expand and select that
                                // report again.
                                DrabelioEnvironment.Instance.ProjectsReportId = drabelioReport.ReportEntity.ReportId;
                                long key = drabelioReport.Key;
                                var dlg = new WpfReportDetails(drabelioReport);
                                StartUserControl(dlg.DialogTitle, dlg);
                                AddControlToCache(projectItemsComposite, key, dlg.DialogTitle, dlg);
                                // The report is expanded when its dialog is first built, so its
                                // child items become visible.
                                drabelioReport.IsExpanded = true;
                            }
                            break;

                        case DrabelioDialogTypes.HoleLocation:
                            Log.Debug("DownholeDrilling");
                            if (projectItemsComposite is DrabelioHoleLocation)
                            {
                                var drabelioHoleLocation = projectItemsComposite as DrabelioHoleLocation;
                                long key = drabelioHoleLocation.Key;
                                var dlg = new WpfHoleLocation(drabelioHoleLocation);
                                StartUserControl(dlg.DialogTitle, dlg);
                                AddControlToCache(projectItemsComposite, key, dlg.DialogTitle, dlg);
                            }
                            break;

                        default:
                            // Unlisted types only log a warning. The current dialog stays on
                            // screen and nothing is cached.
                            Log.Warn("Unknown project type: " + projectItemsComposite.DialogType);
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex.Message, ex);
            }
        }

        /// <summary>
        /// Decides whether leaving the previous item is allowed before the new item's dialog is
        /// shown.
        /// </summary>
        private void TvwProjectsSelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<Object> e)
        {
            try
            {
                // Anything that is not a ProjectItemsComposite is ignored, but the event is still
                // marked handled at the end.
                if (e.NewValue is ProjectItemsComposite)
                {
                    {
                        // OldValue is null on the first selection, so promptForOldControl is false
                        // and the new item is activated at once.
                        var oldControl = e.OldValue as ProjectItemsComposite;
                        bool returnToOldControl = true;
                        var newControl = e.NewValue as ProjectItemsComposite;
                        // The user is prompted only when leaving an item that is new, invalid or
                        // has unsaved edits.
                        bool promptForOldControl = oldControl != null && (oldControl.IsNew || !oldControl.IsValid || oldControl.IsDirty);
                        // When the old item is an edited, existing item and the target already has
                        // a cached dialog, the prompt is skipped only if the target itself is
                        // valid and unchanged.
                        if (promptForOldControl && !oldControl.IsNew && Controls.FirstOrDefault(p => p.Item1 == newControl.Key) != null)
                        {
                            promptForOldControl = newControl.IsValid && !newControl.IsDirty;
                        }
                        if (promptForOldControl)
                        {
                            // A new item is either committed, deleted or, if the user refuses
                            // both, kept selected through returnToOldControl.
                            if (oldControl.IsNew)
                            {
                                if (oldControl.IsValid)
                                {
                                    // Yes commits the new item and lets the selection move on.
                                    MessageBoxResult answer = DrabelioCommonUtils.MessageBoxQuestionYesNo(oldControl.DisplayName + " ready to save data, would you like to save changes (Yes/No)? ");
                                    if (answer == MessageBoxResult.Yes)
                                    {
                                        oldControl.Commit();
                                        returnToOldControl = false;
                                    }
                                    else
                                    {
                                        // When the save is refused, a second question offers to
                                        // delete the new item. Refusing that as well leaves
                                        // returnToOldControl true.
                                        answer = DrabelioCommonUtils.MessageBoxQuestionYesNo("Would you like to discard changes for " + oldControl.DisplayName + " (Yes/No)? ");
                                        if (answer == MessageBoxResult.Yes)
                                        {
                                            DeleteItem(oldControl);
                                            returnToOldControl = false;
                                        }
                                    }
                                }
                                else if (!oldControl.IsValid)
                                {
                                    // An invalid new item cannot be saved, so the only choice
                                    // offered is to delete it. No keeps returnToOldControl true.
                                    MessageBoxResult answer = DrabelioCommonUtils.MessageBoxQuestionYesNo(" Discard changes for: " + oldControl.DisplayName + " (Yes/No)? ");
                                    if (answer == MessageBoxResult.Yes)
                                    {
                                        DeleteItem(oldControl);
                                        returnToOldControl = false;
                                    }
                                }
                            }
                            else if (!oldControl.IsValid)
                            {
                                // Yes reverts the invalid edits. No leaves returnToOldControl
                                // true, so selection also returns to an invalid existing item.
                                MessageBoxResult answer = DrabelioCommonUtils.MessageBoxQuestionYesNo(oldControl.DisplayName + " is not valid, Cancel changes? (Yes/No)");
                                if (answer == MessageBoxResult.Yes)
                                {
                                    oldControl.Cancel();
                                    returnToOldControl = false;
                                }
                            }
                            else if (oldControl.IsValid)
                            {
                                // Both answers clear returnToOldControl, so leaving a valid,
                                // edited existing item is never blocked: it is either saved or
                                // reverted.
                                MessageBoxResult answer = DrabelioCommonUtils.MessageBoxQuestionYesNo(oldControl.DisplayName + " changed, would you like to save changes (Yes/No)? ");
                                if (answer == MessageBoxResult.Yes)
                                {
                                    oldControl.Commit();
                                    returnToOldControl = false;
                                }
                                else
                                {
                                    oldControl.Cancel();
                                    returnToOldControl = false;
                                }
                            }
                            // Reached only when the user declined every option for a new item, so
                            // it is neither saved nor deleted. Selection is sent back to the old
                            // item after the current selection change finishes, and the new item
                            // is not activated.
                            if (returnToOldControl)
                            {
                                // Runs at Background priority so the tree completes its own
                                // selection change first; setting IsSelected inside this handler
                                // would be overwritten.
                                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
                                    {
                                        Thread.Sleep(100);
                                        oldControl.IsSelected = true;
                                    }));
                                // Returns before ActivateComposite, so the new item's dialog is
                                // never shown while the old item is being restored.
                                e.Handled = true;
                                return;
                            }
                        }
                         
                    }

                    // Reached when no prompt was needed or the prompt allowed leaving. The new
                    // item becomes the command target and its dialog is shown.
                    _selectedTreeItem = e.NewValue as ProjectItemsComposite;
                    ActivateComposite(_selectedTreeItem);
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex.Message, ex);
            }
            // Set on every path, including after a logged exception, so the event does not bubble
            // up to parent elements.
            e.Handled = true;
        }

        /// <summary>
        /// Export is enabled only while a report is selected.
        /// </summary>
        private void CanExportFileListExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // A null selection or any non-report item disables export.
            if (_selectedTreeItem != null && _selectedTreeItem.DialogType == DrabelioDialogTypes.DrabelioReport)
                e.CanExecute = true;
            else
                e.CanExecute = false;
                
        }

        private void ExecutedExportFileListCommand(object sender, ExecutedRoutedEventArgs e)
        {
            // CanExportFileListExecute tests DialogType while this tests the runtime type. A
            // report-typed item of another class does nothing here.
            if (_selectedTreeItem is DrabelioReport)
            {
                var drabelioReport = _selectedTreeItem as DrabelioReport;
                // The generator is built around the selected report and started at once. Nothing
                // else in this handler waits on it.
                Projects.GenerateFiles generateFiles = new GenerateFiles(drabelioReport);
                generateFiles.Start();
            }
        } 

        /// <summary>
        /// Writes the project row straight away with a new GUID as its name and a default state
        /// code, then adds it to the tree as a new item. CreateNewPorjectCanExecute allows only one
        /// new project at a time.
        /// </summary>
        private void CreateNewProjectExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            ProjectsTableAdapter adapter = null;
            try
            {
                adapter = new ProjectsTableAdapter();
                // The new row's id comes from GetNewId and is used both for the insert and for
                // reading the row back.
                int newId = DrabelioCommonUtils.GetNewId();
                adapter.AddNewRow(newId, Guid.NewGuid().ToString(), DrabelioComboboxArrays.StateCode, true);
                // The row is read back by id to get a typed row for the entity. An empty table
                // leaves projectRow null and adds nothing to the tree.
                DRABELIODataSet.ProjectsDataTable table = adapter.GetDataByProjectId(newId);
                DRABELIODataSet.ProjectsRow projectRow = null;
                if (table != null && table.Count > 0)
                {
                    projectRow = table[0];
                }
                if (table != null && projectRow != null)
                {
                    // These fields are set on the loaded row and are not written here; they are
                    // stored only when the project is committed.
                    projectRow.CombindReportingNumber = "N/A";
                    projectRow.TenementDesc = "";
                    // The entity is flagged IsNew with the name "New Project". This flag is what
                    // CreateNewPorjectCanExecute checks to block a second new project.
                    var newProject = new DrabelioProject
                                        {
                                            ProjectEntity = new ProjectEntity(projectRow.ProjectID, projectRow)
                                                                {
                                                                    IsNew = true,
                                                                    ProjectNameDesc = "New Project"
                                                                },
                                            DialogType = DrabelioDialogTypes.DrabelioProject,
                                            IsExpanded = true,
                                            Name = "New Project",
                                            Children = new BindingList<ProjectItemsComposite>()
                                        };
                    // Adding the node shows it at the tree root, and selecting it routes through
                    // the selection-change handler to open its project dialog.
                    ProjectItems.Add(newProject);                    newProject.IsSelected = true;
                }

            }
            catch (Exception ex)
            {
                Log.Error(ex.Message, ex);
                // Unlike most handlers here, a failure is also shown to the user in an error box.
                DrabelioCommonUtils.MessageBoxErrorOk(ex.Message);
            }
            finally
            {
                if (adapter != null)
                {
                    adapter.Dispose();
                }
            }
        }

        /// <summary>
        /// New, unchanged items are deleted without asking; anything saved or edited needs
        /// confirmation. This assumes an item is selected, which DeleteItemCanExecute requires.
        /// </summary>
        private void DeleteSelectedExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // A prompt is needed for any saved item or any item with edits. Only an item that is
            // both new and unchanged is deleted straight away.
            if (_selectedTreeItem.IsDirty || (!_selectedTreeItem.IsNew))
            {
                MessageBoxResult res = DrabelioCommonUtils.MessageBoxQuestionYesNo("Are you sure you want to delete: " + _selectedTreeItem.DisplayName);
                if (res == MessageBoxResult.Yes)
                {
                    DeleteItem(_selectedTreeItem);
                }
            }
            else
            {
                DeleteItem(_selectedTreeItem);
            }
        }

        /// <summary>
        /// Deletes the item's children first, then the item, from the database, the tree and the
        /// dialog cache, and selects the parent. Each database failure is logged and the remaining
        /// steps go on.
        /// </summary>
        public static void DeleteItem(ProjectItemsComposite item)
        {
            // A null item skips all deletion but still runs the cleanup of the key-0 cache entry
            // below.
            if (item != null)
            {
                if (item.Children != null)
                {
                    // The children are copied first because each recursive delete removes the
                    // child from the collection being enumerated.
                    var children = item.Children.ToList<ProjectItemsComposite>();
                    foreach (ProjectItemsComposite comp in children)
                    {
                        DeleteItem(comp);
                    }
                    // Clears only the local copy. The recursive calls have already taken each
                    // child out of its parent's collections.
                    children.Clear();
                }
                // Shared by the template cases for their file rows. It is disposed once after the
                // switch, or skipped if an exception escapes before that.
                var filesAdapter = new TemplateFilesTableAdapter();
                // The item is deselected before its node is removed, so the tree does not keep a
                // selection on a node that is gone.
                item.IsSelected = false;
                try
                {
                    //It might not exist and if not no harm done... 
                    Tuple<long, ProjectItemsComposite, string, UserControl> controll = DrabelioEnvironment.Instance.MainWindow.Controls.FirstOrDefault(p => p.Item1 == item.Key);
                    if (controll != null)
                    {
                        DrabelioEnvironment.Instance.MainWindow.Controls.Remove(controll);
                    }
                }
                catch (Exception ex)
                {
                    Log.Error(ex.Message, ex);
                }

                // Each case deletes the item's database rows, finds its parent in the tree,
                // removes the node from the parent's collections, and then selects and activates
                // the parent. Types with no case, such as the verification list, get only the
                // cache cleanup.
                switch (item.DialogType)
                {
                    case DrabelioDialogTypes.SurfaceAnalysis:
                        var drabelioSurface = item as DrabelioSurfaceAnalysis;
                        if (drabelioSurface != null)
                        {
                            ReportSurfaceAnalysisTableAdapter surfaceAnalyses = null;
                            try
                            {
                                surfaceAnalyses = new ReportSurfaceAnalysisTableAdapter();
                                // The template row is deleted first, then its file row, using the
                                // file row's ID together with the template id.
                                surfaceAnalyses.DeleteById(drabelioSurface.SurfaceAnalysisEntity.TemplateId);
                                filesAdapter.DeleteById(drabelioSurface.SurfaceAnalysisEntity.TemplateFilesRow.ID, drabelioSurface.SurfaceAnalysisEntity.TemplateId);
                                // The project is looked up by id through DrabelioEnvironment, and
                                // a null result skips the tree update.
                                DrabelioProject project = DrabelioEnvironment.Instance.GetProject(drabelioSurface.ReportEntity.ProjectId);
                                if (project != null)
                                {
                                    // The parent report is found by report id; the cast assumes
                                    // every child of a project is a report.
                                    IEnumerable<DrabelioReport> parent = project.Children.Select(n => new {item = n, report = n as DrabelioReport}).Where(c => c.report.ReportEntity.ReportId == drabelioSurface.ReportEntity.ReportId).Select(c => c.report);
                                    // The report is only updated when exactly one match is found;
                                    // otherwise the database row is gone but the tree node stays.
                                    if (parent.Count() == 1)
                                    {
                                        DrabelioReport rept = parent.First();
                                        rept.Children.Remove(drabelioSurface);
                                        rept.SurfaceAnalyses.Remove(drabelioSurface);
                                        rept.IsSelected = true;
                                        DrabelioEnvironment.Instance.MainWindow.ActivateComposite(rept);
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                Log.Error(ex.Message, ex);
                            }
                            finally
                            {
                                if (surfaceAnalyses != null)
                                {
                                    surfaceAnalyses.Dispose();
                                }
                            }
                        }
                        break;

                    case DrabelioDialogTypes.DrabelioReport:
                        var drabelioReport = item as DrabelioReport;
                        if (drabelioReport != null)
                        {
                            ReportsTableAdapter reports = null;
                            try
                            {
                                reports = new ReportsTableAdapter();
                                // Only the report row is deleted here. Its child items' rows were
                                // already deleted by the recursive calls above.
                                reports.DeleteById(drabelioReport.ReportEntity.ReportId);
                                DrabelioProject project = DrabelioEnvironment.Instance.GetProject(drabelioReport.ReportEntity.ProjectId);
                                if (project != null)
                                {
                                    // The report node leaves the project, and the project becomes
                                    // the selection with its dialog shown.
                                    project.Children.Remove(drabelioReport);
                                    project.IsSelected = true;
                                    DrabelioEnvironment.Instance.MainWindow.ActivateComposite(project);
                                }
                            }
                            catch (Exception ex)
                            {
                                Log.Error(ex.Message, ex);
                            }
                            finally
                            {
                                if (reports != null)
                                {
                                    reports.Dispose();
                                }
                            }
                        }
                        break;

                    case DrabelioDialogTypes.DrabelioProject:
                        var drabelioProject = item as DrabelioProject;
                        if (drabelioProject != null)
                        {
                            ProjectsTableAdapter projects = null;
                            try
                            {
                                projects = new ProjectsTableAdapter();
                                projects.DeleteById(drabelioProject.ProjectEntity.ProjectId);
                                // The project node leaves the tree root before the next selection
                                // is chosen, so it cannot be chosen again.
                                DrabelioEnvironment.Instance.MainWindow.ProjectItems.Remove(drabelioProject);
                                // After removing a project, selection moves to the first cached
                                // dialog, otherwise to the first project, otherwise to the
                                // disclaimer.
                                if (DrabelioEnvironment.Instance.MainWindow.Controls.Count != 0)
                                {
                                    // The first cached entry may belong to any remaining project,
                                    // so selection can jump to an item elsewhere in the tree.
                                    DrabelioEnvironment.Instance.MainWindow.Controls.First().Item2.IsSelected = true;
                                    DrabelioEnvironment.Instance.MainWindow.ActivateComposite(DrabelioEnvironment.Instance.MainWindow.Controls.First().Item2);
                                }
                                else if (DrabelioEnvironment.Instance.MainWindow.ProjectItems.Count > 0)
                                {
                                    DrabelioEnvironment.Instance.MainWindow.ProjectItems[0].IsSelected = true;
                                    DrabelioEnvironment.Instance.MainWindow.ActivateComposite(DrabelioEnvironment.Instance.MainWindow.ProjectItems[0]);
                                }
                                else
                                {
                                    // Clearing the selection disables Save, Delete and Export
                                    // until another item is chosen.
                                    DrabelioEnvironment.Instance.MainWindow._selectedTreeItem = null;
                                    var dialog = new WpfDisclaimer();                                   
                                    DrabelioEnvironment.Instance.MainWindow.StartUserControl(dialog.DialogTitle, dialog);
                                    Thread.Sleep(50);
                                }
                            }
                            catch (Exception ex)
                            {
                                Log.Error(ex.Message, ex);
                            }
                            finally
                            {
                                if (projects != null)
                                {
                                    projects.Dispose();
                                }
                            }
                        }
                        break;

                    case DrabelioDialogTypes.HoleLocation:
                        var drabelioHoleLocation = item as DrabelioHoleLocation;
                        if (drabelioHoleLocation != null)
                        {
                            TemplatesTableAdapter templates = null;
                            try
                            {
                                templates = new TemplatesTableAdapter();
                                // The template type is passed as short for the template delete and
                                // as int for the file-row delete below.
                                templates.DeleteByid(drabelioHoleLocation.TemplateEntity.TemplateId, (short)DrabelioTemplateTypes.Location);
                                filesAdapter.DeleteByTemplateIdFileNameAndTemplateTypeId(drabelioHoleLocation.TemplateEntity.TemplateFileName, drabelioHoleLocation.TemplateEntity.TemplateId,
                                    (int)DrabelioTemplateTypes.Location);
                                DrabelioProject project = DrabelioEnvironment.Instance.GetProject(drabelioHoleLocation.ReportEntity.ProjectId);
                                if (project != null)
                                {
                                    IEnumerable<DrabelioReport> parent = project.Children.Select(n => new {item = n, report = n as DrabelioReport}).Where(c => c.report.ReportEntity.ReportId == drabelioHoleLocation.ReportEntity.ReportId).Select(c => c.report);
                                    if (parent.Count() == 1)
                                    {
                                        DrabelioReport rept = parent.First();
                                        rept.Children.Remove(drabelioHoleLocation);
                                        rept.HoleLocations.Remove(drabelioHoleLocation);
                                        rept.IsSelected = true;
                                        DrabelioEnvironment.Instance.MainWindow.ActivateComposite(rept);
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                Log.Error(ex.Message, ex);
                            }
                            finally
                            {
                                if (templates != null)
                                {
                                    templates.Dispose();
                                }
                            }
                        }
                        break;

                    case DrabelioDialogTypes.GeologicalLog:
                        var drabelioGeologicalLog = item as DrabelioGeologicalLog;
                        if (drabelioGeologicalLog != null)
                        {
                            ReportGeologicalEventsTableAdapter geologicalLogEvents = null;
                            try
                            {
                                geologicalLogEvents = new ReportGeologicalEventsTableAdapter();
                                geologicalLogEvents.DeleteById(drabelioGeologicalLog.GeologicalLogEntity.TemplateId);
                                filesAdapter.DeleteByTemplateIdFileNameAndTemplateTypeId(drabelioGeologicalLog.GeologicalLogEntity.DhgeFileName, drabelioGeologicalLog.GeologicalLogEntity.TemplateId, (int)DrabelioTemplateTypes.GeologicalLog);
                                DrabelioProject project = DrabelioEnvironment.Instance.GetProject(drabelioGeologicalLog.TemplateEntity.ProjectId);
                                if (project != null)
                                {
                                    IEnumerable<DrabelioReport> parent = project.Children.Select(n => new {item = n, report = n as DrabelioReport}).Where(c => c.report.ReportEntity.ReportId == drabelioGeologicalLog.TemplateEntity.ReportId).Select(c => c.report);
                                    // Data items under a hole location are found by scanning every
                                    // hole location of the matching reports. Each one holding the
                                    // item is updated and reactivated, with no single-match check.
                                    foreach (DrabelioReport rept in parent)
                                    {
                                        List<DrabelioHoleLocation> holeLocations = rept.HoleLocations;
                                        foreach (DrabelioHoleLocation holeLocation in holeLocations.Where(n => n.Children.Contains(drabelioGeologicalLog)))
                                        {
                                            holeLocation.GeologicalLogs.Remove(drabelioGeologicalLog);
                                            holeLocation.Children.Remove(drabelioGeologicalLog);
                                            holeLocation.IsSelected = true;
                                            DrabelioEnvironment.Instance.MainWindow.ActivateComposite(holeLocation);
                                        }
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                Log.Error(ex.Message, ex);
                            }
                            finally
                            {
                                if (geologicalLogEvents != null)
                                {
                                    geologicalLogEvents.Dispose();
                                }
                            }
                        }
                        break;

                    case DrabelioDialogTypes.DownholeSurvey:
                        var drabelioDownholeSurvey = item as DrabelioDownholeSurvey;
                        if (drabelioDownholeSurvey != null)
                        {
                            DrillholeLocationDownholSurveyTableAdapter drillholeLocationDownholSurvey = null;
                            try
                            {
                                drillholeLocationDownholSurvey = new DrillholeLocationDownholSurveyTableAdapter();
                                drillholeLocationDownholSurvey.DeleteById(drabelioDownholeSurvey.DownholesurveyEntity.TemplateId);
                                filesAdapter.DeleteByTemplateIdFileNameAndTemplateTypeId(drabelioDownholeSurvey.DownholesurveyEntity.FileName, drabelioDownholeSurvey.DownholesurveyEntity.TemplateId,
                                    (int)DrabelioTemplateTypes.DownholeSurvey);
                                DrabelioProject project = DrabelioEnvironment.Instance.GetProject(drabelioDownholeSurvey.ReportEntity.ProjectId);
                                if (project != null)
                                {
                                    IEnumerable<DrabelioReport> parent = project.Children.Select(n => new {item = n, report = n as DrabelioReport}).Where(c => c.report.ReportEntity.ReportId == drabelioDownholeSurvey.ReportEntity.ReportId).Select(c => c.report);
                                    foreach (DrabelioReport rept in parent)
                                    {
                                        List<DrabelioHoleLocation> holeLocations = rept.HoleLocations;
                                        foreach (DrabelioHoleLocation holeLocation in holeLocations.Where(n => n.Children.Contains(drabelioDownholeSurvey)))
                                        {
                                            holeLocation.DownholeSurveys.Remove(drabelioDownholeSurvey);
                                            holeLocation.Children.Remove(drabelioDownholeSurvey);
                                            holeLocation.IsSelected = true;
                                            DrabelioEnvironment.Instance.MainWindow.ActivateComposite(holeLocation);
                                        }
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                Log.Error(ex.Message, ex);
                            }
                            finally
                            {
                                if (drillholeLocationDownholSurvey != null)
                                {
                                    drillholeLocationDownholSurvey.Dispose();
                                }
                            }
                        }
                        break;

                    case DrabelioDialogTypes.DownholeAnalysis:
                        var drabelioDownholeAnalysis = item as DrabelioDownHoleSurfaceAnalysis;
                        if (drabelioDownholeAnalysis != null)
                        {
                            DrillHoleSurfaceAnalysisTableAdapter drillHoleSurfaceAnalysis = null;
                            try
                            {
                                drillHoleSurfaceAnalysis = new DrillHoleSurfaceAnalysisTableAdapter();
                                drillHoleSurfaceAnalysis.DeleteById(drabelioDownholeAnalysis.DownholeSurfaceEntity.TemplateId);
                                filesAdapter.DeleteByTemplateIdFileNameAndTemplateTypeId(drabelioDownholeAnalysis.DownholeSurfaceEntity.FileName, drabelioDownholeAnalysis.DownholeSurfaceEntity.TemplateId,
                                    (int)DrabelioTemplateTypes.DownholeAnalysis);
                                DrabelioProject project = DrabelioEnvironment.Instance.GetProject(drabelioDownholeAnalysis.TemplateEntity.ProjectId);
                                if (project != null)
                                {
                                    IEnumerable<DrabelioReport> parent = project.Children.Select(n => new {item = n, report = n as DrabelioReport}).Where(c => c.report.ReportEntity.ReportId == drabelioDownholeAnalysis.TemplateEntity.ReportId).Select(c => c.report);
                                    foreach (DrabelioReport rept in parent)
                                    {
                                        List<DrabelioHoleLocation> holeLocations = rept.HoleLocations;
                                        foreach (DrabelioHoleLocation holeLocation in holeLocations.Where(n => n.Children.Contains(drabelioDownholeAnalysis)))
                                        {
                                            holeLocation.DownholeSurfaceAnalysis.Remove(drabelioDownholeAnalysis);
                                            holeLocation.Children.Remove(drabelioDownholeAnalysis);
                                            holeLocation.IsSelected = true;
                                            DrabelioEnvironment.Instance.MainWindow.ActivateComposite(holeLocation);
                                        }
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                Log.Error(ex.Message, ex);
                            }
                            finally
                            {
                                if (drillHoleSurfaceAnalysis != null)
                                {
                                    drillHoleSurfaceAnalysis.Dispose();
                                }
                            }
                        }
                        break;
                }
                if (filesAdapter != null)
                {
                    filesAdapter.Dispose();
                }
            }
            try
            {
                // Also removes any cached entry with key 0.
                Tuple<long, ProjectItemsComposite, string, UserControl> control = DrabelioEnvironment.Instance.MainWindow.Controls.FirstOrDefault(p => p.Item1 == 0);
                if (control != null)
                {
                    DrabelioEnvironment.Instance.MainWindow.Controls.Remove(control);
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex.Message, ex);
            }
            Thread.Sleep(50);
        }
            
        /// <summary>
        /// Only one unsaved new project may exist at a time.
        /// </summary>
        private void CreateNewPorjectCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // The command is enabled only when no project in the tree has an entity flagged IsNew.
            e.CanExecute = ProjectItems.FirstOrDefault(p => p.ProjectEntity.IsNew) == null;
        }

        /// <summary>
        /// Verification lists are part of their report and cannot be deleted alone; every other
        /// listed type can. Unlisted types stay disabled.
        /// </summary>
        private void DeleteItemCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Defaults to disabled, which covers a null selection, an empty tree and any type not
            // listed below.
            e.CanExecute = false;
            if (_selectedTreeItem != null && ProjectItems.Count > 0)
            {
                switch (_selectedTreeItem.DialogType)
                {
                    case DrabelioDialogTypes.FileVerificationList:
                        e.CanExecute = false;
                        return;

                    case DrabelioDialogTypes.DownholeAnalysis:
                    case DrabelioDialogTypes.DownholeSurvey:
                    case DrabelioDialogTypes.GeologicalLog:
                    case DrabelioDialogTypes.SurfaceAnalysis:
                    case DrabelioDialogTypes.DrabelioProject:
                    case DrabelioDialogTypes.DrabelioReport:
                    case DrabelioDialogTypes.HoleLocation:
                        e.CanExecute = true;
                        break;
                }
            }
        }
             
        /// <summary>
        /// The help path comes from the DrabelioHelpFile app setting, resolved against the application
        /// folder, and opens in the default handler as a file URI. A missing file, setting or any
        /// error shows one error message.
        /// </summary>
        private void MenuHelpClick(object sender, RoutedEventArgs e)
        {
            var failed = true;
            try
            {
                // AppSettings.Get returns null when the key is absent, and the path check below
                // then fails and leads to the error message.
                string drabelioHelpfilePath = ConfigurationManager.AppSettings.Get("DrabelioHelpFile");
                string fullPath = DrabelioCommonUtils.GetFullPath(DrabelioCommonUtils.ApplicationPath, drabelioHelpfilePath);
                if (!String.IsNullOrEmpty(fullPath) && File.Exists(fullPath))
                {
                    // A Uri built from a rooted local path has a file: scheme. Its AbsoluteUri is
                    // handed to the shell, which opens the file in its default program.
                    var drabelioHelpUrl = new Uri(fullPath);
                    Process.Start(new ProcessStartInfo(drabelioHelpUrl.AbsoluteUri));
                    failed = false;
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex.Message, ex);
            }
            // Missing setting, missing file and thrown exception all end in this one message. Only
            // the exception is logged.
            if (failed)
            {
                DrabelioCommonUtils.MessageBoxErrorOk("Failed to load help file");
            }
        }

        private void MitAboutClick(object sender, RoutedEventArgs e)
        {
            // Setting Owner ties the about box to this window, and ShowDialog blocks until the box
            // closes.
            var wpfAbout = new WpfAbout {Owner = this};
            wpfAbout.ShowDialog();
            e.Handled = true;
        }

        private void ExecutedSaveCommand(object sender, ExecutedRoutedEventArgs e)
        {
            if (_selectedTreeItem != null)
            {
                // CanExecuteSaveCommand has already limited this to a selected item that is dirty
                // and valid.
                _selectedTreeItem.Commit();
            }
        }

        /// <summary>
        /// Save needs changes that also pass validation.
        /// </summary>
        private void CanExecuteSaveCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = _selectedTreeItem != null && _selectedTreeItem.IsDirty && _selectedTreeItem.IsValid;
        }

        private void ExecutedNewReportCommand(object sender, ExecutedRoutedEventArgs e)
        {
            // The picker lists the tree's projects. Its SelectedProject is read only after an OK
            // result.
            var dialog = new WpfSelectProject(ProjectItems);
            bool? result = dialog.ShowDialog();
            // Only a true dialog result creates the report. False or null, as when the dialog is
            // closed, does nothing.
            if (result == true && result.HasValue)
            {
                CreateNewReport(dialog.SelectedProject.ProjectEntity);
            }
        }

        private void ExecutedAddDataFileCommand(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                // After OK, the chosen project and report are expanded and the report is selected,
                // which routes through the selection-change handler to open its dialog.
                var wpfSelectProjectAndReport = new WpfSelectProjectAndReport(ProjectItems, null);
                bool? result = wpfSelectProjectAndReport.ShowDialog();
                if (result == true && result.HasValue)
                {
                    wpfSelectProjectAndReport.SelectedProject.IsExpanded = true;
                    wpfSelectProjectAndReport.SelectedReport.IsSelected = true;
                    wpfSelectProjectAndReport.SelectedReport.IsExpanded = true;
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex.Message, ex);
            }
        }
        private void ExecutedVerificationListCommand(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                // Uses the same project-and-report picker as adding a data file, but selects the
                // report's verification item instead of the report.
                var wpfSelectProjectAndReport = new WpfSelectProjectAndReport(ProjectItems, null);
                bool? result = wpfSelectProjectAndReport.ShowDialog();
                if (result == true && result.HasValue)
                {
                    wpfSelectProjectAndReport.SelectedProject.IsExpanded = true;
                    wpfSelectProjectAndReport.SelectedReport.IsExpanded = true;
                    // The verification item is selected after its report is expanded, so its node
                    // is in view.
                    wpfSelectProjectAndReport.SelectedReport.DrabelioFileVerification.IsSelected = true;
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex.Message, ex);
            }
        }

        /// <summary>
        /// A new report is allowed when at least one project is saved and valid, and no project
        /// holds an unsaved new report.
        /// </summary>
        private void CanNewReportCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            // Requires at least one project that is valid and has no pending edits. A tree with
            // only a new or edited project disables the command.
            bool allowNewReport = ProjectItems.FirstOrDefault(p => p.IsValid && !p.IsDirty) != null;
            if (allowNewReport)
            {
                // Check that there are no new reports waiting to submit.
                if (ProjectItems.FirstOrDefault(p => p.Children.FirstOrDefault(k => k.IsNew) != null) != null)
                {
                    allowNewReport = false;
                }
            }
            // With no projects, or only projects that are edited or invalid, or with any unsaved
            // new report, the command stays disabled.
            e.CanExecute = allowNewReport;
                
        }

        /// <summary>
        /// Adding a data file or opening a verification list needs at least one project that has a
        /// report.
        /// </summary>
        private void CanAddDataFileCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            // Counts projects that have at least one child. Children may be null, so it is checked
            // before Count.
            IEnumerable<DrabelioProject> projectsWithChilderen = ProjectItems.Where(m => m.Children != null && m.Children.Count > 0);
            e.CanExecute = projectsWithChilderen.Count() > 0;
        }

        private void CanVerificationListCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            // Applies the same rule as CanAddDataFileCommand, so both commands are enabled and
            // disabled together.
            IEnumerable<DrabelioProject> projectsWithChilderen = ProjectItems.Where(m => m.Children != null && m.Children.Count > 0);
            e.CanExecute = projectsWithChilderen.Count() > 0;
        }

        private void GetttingStartedClick(object sender, RoutedEventArgs e)
        {
            // The owner is read from DrabelioEnvironment, which is set only in MainWindowLoaded,
            // so this relies on the window having loaded.
            var wpfGettingStarted = new WpfGettingStarted {Owner = DrabelioEnvironment.Instance.MainWindow};
            wpfGettingStarted.ShowDialog();
        }
    }
}
