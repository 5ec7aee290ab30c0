using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using DRABELIO.Composite;
using DRABELIO.database;
using DRABELIO.database.DRABELIODataSetTableAdapters;
using DRABELIO.database.DRABELIORefDatasetTableAdapters;
using DRABELIO.Commons;
using DRABELIO.enums;
using DRABELIO.Dlg;
using DRABELIO.Projects.Entities;
using DRABELIO.Utils;
using DRABELIO.Validation;
using log4net;

namespace DRABELIO.Projects {
  /// <summary>
  /// Interaction logic for WpfReportDetails.xaml
  /// </summary>
  public partial class WpfReportDetails : UserControl {
    private static readonly ILog Log = LogManager.GetLogger(typeof(WpfReportDetails));

    public string DialogTitle { get; private set; }

    public ReportEntity ReportEntity { get; set; }

    public DrabelioReport DrabelioReport { get; set; }

    public DRABELIORefDataset.REF_ReportTypesDataTable RefReportTypesDataTable { get; set; }

    public bool IsDirty {
      get { return ReportEntity.IsDirty; }
    }


    private bool _started = false;

    public int SelectedReportTypeIndex { get; set; }

    /// <summary>
    /// Save command
    /// </summary>
    public RoutedCommand SaveReport { get; set; }

    /// <summary>
    /// Add a location
    /// </summary>
    public RoutedCommand AddDrillHoleLocationCommand { get; set; }

    /// <summary>
    /// Add Surface Analysis
    /// </summary>
    public RoutedCommand AddSurfaceAnalysisCommand { get; set; }

    /// <summary>
    /// Restore data
    /// </summary>
    public RoutedCommand CancelCommand { get; set; }

    /// <summary>
    /// Add A new Verification file to the DRABELIO
    /// </summary>
    public RoutedCommand FileVerificationCommand { get; set; }

    /// <summary>
    /// Aad a new Downhole Survey to the DRABELIO
    /// </summary>
    public RoutedCommand AddDownholeSurveyCommand { get; set; }

    /// <summary>
    /// Add A new Downhole Geochemistry to the DRABELIO
    /// </summary>
    public RoutedCommand AddDownholeGeochmeistryCommand { get; set; }

    /// <summary>
    /// Add a Geological event
    /// </summary>
    public RoutedCommand AddGeologicalEventCommand { get; set; }

    /// <summary>
    /// Special control collections, which controls to verify bindings and dependencyproperty-values
    /// if they are null or not e.q.
    /// </summary>
    private List<object> IsInvalidElements = new List<object>(); 

    public WpfReportDetails(DrabelioReport drabelioReport) {
      ReportEntity = drabelioReport.ReportEntity;
      DialogTitle = "Report Details";

      DrabelioReport = drabelioReport;
      // Runs before InitializeComponent so that RefReportTypesDataTable, SelectedReportTypeIndex
      // and the commands already exist when the bindings are first evaluated.
      IntialiseData();

      InitializeComponent();

      // we have to iterate through it, to find the validationrules
      object rule = Resources["_otherValidationRule"];
      // The rule comes from the control's resources, so this instance belongs to this panel.
      // Setting ParentControl ties it to the "other" text box.
      if (rule is RegexValidationRule) {
        var ruleInstance = rule as RegexValidationRule; 
        ruleInstance.ParentControl = _txtOtherValue;
      }
      // force the state of the Entities
      ReportEntity.IsValid = IsValid();
      // Bindings applied during InitializeComponent can write to the entity, so the dirty flag is
      // reset afterwards. A freshly opened report therefore starts with Save and Cancel disabled.
      ReportEntity.IsDirty = false;
      this.DrabelioReport.IsExpanded = true;
     // Until this is set, the selection and date handlers skip renaming. This keeps the initial
     // binding events from overwriting the stored report title.
     _started = true;
    }

    /// <summary>
    /// Fills the report-type table and creates every command. It must run before
    /// InitializeComponent, because the XAML binds to these properties once and they raise no
    /// change notification. A failure to read the report types is only logged; the commands are
    /// created all the same.
    /// </summary>
    private void IntialiseData() {
        using (REF_ReportTypesTableAdapter reportTypesTableAdapter = new REF_ReportTypesTableAdapter())
        {
          try {
            RefReportTypesDataTable = new DRABELIORefDataset.REF_ReportTypesDataTable();
            reportTypesTableAdapter.Fill(RefReportTypesDataTable);
            // Maps the entity's ReportTypeId to its row position for the combo box. First() throws
            // when no row carries that id; the first row then stays selected.
            SelectedReportTypeIndex = RefReportTypesDataTable.Select((item, index) => new { index, item.ReportTypeId }).Where(i => i.ReportTypeId == ReportEntity.ReportTypeId).First().index;
          } catch (Exception exception) {
            Log.Error(exception.Message, exception);
          }

          SaveReport = new RoutedCommand();
          KeyGesture saveKeyStroke = new KeyGesture(Key.S, ModifierKeys.Control);
          var saveKeyBinding = new InputBinding(SaveReport, saveKeyStroke);
          InputBindings.Add(saveKeyBinding);
          CommandBindings.Add(new CommandBinding(SaveReport, ExecutedSaveReport, CanExecuteSaveReport));

          AddDrillHoleLocationCommand = new RoutedCommand();
          // Adding related files is allowed only while the report is valid and has no unsaved
          // changes.
          CommandBindings.Add(new CommandBinding(AddDrillHoleLocationCommand, AddDrillHoleFileExecuted, (p, e) => {e.CanExecute = IsValid() && !IsDirty; } ));

          AddSurfaceAnalysisCommand = new RoutedCommand();
          CommandBindings.Add(new CommandBinding(AddSurfaceAnalysisCommand, AddSurfaceAnalysisfile, (p, e) => { e.CanExecute = IsValid() && !IsDirty; } ));

          CancelCommand = new RoutedCommand();
          // Cancel reverts the entity and is offered only while there is something to revert.
          CommandBindings.Add(new CommandBinding(CancelCommand, (p, e) => ReportEntity.Cancel(), (p, e) => { e.CanExecute = ReportEntity.IsDirty; } ));

          FileVerificationCommand = new RoutedCommand();
          AddDownholeSurveyCommand = new RoutedCommand();
          AddDownholeGeochmeistryCommand = new RoutedCommand();
          AddGeologicalEventCommand = new RoutedCommand();

          CommandBindings.Add(new CommandBinding(FileVerificationCommand, ExecutedFileVerificationCommand, (p, e) => { e.CanExecute = IsValid() && !IsDirty; } ));
          // These commands act on the first hole location, so they stay disabled until at least
          // one exists.
          CommandBindings.Add(new CommandBinding(AddDownholeSurveyCommand, ExecutedAddDownholeSurveyCommand, (p, e) => { e.CanExecute = IsValid() && !IsDirty && DrabelioReport.HoleLocations.Count > 0; } ));
          CommandBindings.Add(new CommandBinding(AddDownholeGeochmeistryCommand, ExecutedAddDownholeGeochmeistryCommand, (p, e) => { e.CanExecute = IsValid() && !IsDirty && DrabelioReport.HoleLocations.Count > 0; } ));
          CommandBindings.Add(new CommandBinding(AddGeologicalEventCommand, ExecutedAddGeologicalEventCommand, (p, e) => { e.CanExecute = IsValid() && !IsDirty && DrabelioReport.HoleLocations.Count > 0; } ));
        }
    }

    /// <summary>
    /// Check if the innercolleciton contains elements or not; and if there are no inherced ValidationErrors
    /// Which is triggered by our given validation rules
    /// </summary>
    /// <returns>true if valid, false otherwise</returns>
    private bool IsValid() {
      var valid = false;
      // test if both statements are true
      valid = IsInvalidElements.Count <= 0;
      valid = valid && ReportEntity.IsValid;
      return valid;
    }

    /// <summary>
    /// Just create the new ReportName
    /// </summary>
    private void UpdateReportName() {
      // SelectedReportTypeIndex must point at a row of RefReportTypesDataTable. The upper-cased
      // description of that row is used to build the name.
      ReportEntity.ReportNameDesc = DrabelioCommonUtils.CreateNewReportName(DrabelioReport, RefReportTypesDataTable[SelectedReportTypeIndex].ReportTypeDescription.ToUpper());
    }

    #region event handling

    /// <summary>
    /// Update the Name of the Report
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void RepotTpSelectionChanged(object sender, SelectionChangedEventArgs e) {
      // test if we choosed the  'other' index
      if (SelectedReportTypeIndex == 4) {
        _txtOtherValue.IsEnabled = true;
        Validator.IsValid(this);
      } else {
        _txtOtherValue.IsEnabled = false;
        Validator.IsValid(this);
      }

      if (_started) {
        ReportEntity.ReportTypeId = RefReportTypesDataTable[SelectedReportTypeIndex].ReportTypeId;
        // Gives a provisional title, for example "GEOLOGICAL" and an end year of 2010 give
        // "GEOLOGICAL_2010". The next line replaces it with the generated name.
        ReportEntity.ReportNameDesc = RefReportTypesDataTable[SelectedReportTypeIndex].ReportTypeDescription.ToUpper() + "_" + ReportEntity.EndDate.Year;
        UpdateReportName();
        // A report type other than "other" must not keep free text, so stale text is cleared
        // before it can be saved.
        if (!RefReportTypesDataTable[SelectedReportTypeIndex].ReportTypeDescription.ToUpper().Contains("OTHER")) {
          ReportEntity.ReportTypeOther = string.Empty;
        }
      }
    }

    /// <summary>
    /// Update the Name of the Report
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void _dateEndSelectedDAte_SelectedDateChanged(object sender, SelectionChangedEventArgs e) {
      if (_started)
        UpdateReportName();
    }

    /// <summary>
    /// Update the Name of the Report
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void DateStartDateSelectedDateChanged(object sender, SelectionChangedEventArgs e) {
      if (_started)
        UpdateReportName();
    }

    /// <summary>
    /// Triggered when a new Error has been recognoised by our defined validation rule or
    /// DataAnnotation
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void ValidationError(object sender, ValidationErrorEventArgs e) {
      if (sender is UIElement) {
        var element = sender as UIElement;
        // A new error on a control not yet listed adds it to the list. Any other event removes a
        // listed control only when the control is disabled, so disabling the "other" box clears
        // its pending error.
        if (e.Action == ValidationErrorEventAction.Added && !IsInvalidElements.Contains(sender)) {
          IsInvalidElements.Add(sender);
        }
        else {
          if(element.IsEnabled == false)
            IsInvalidElements.Remove(sender);
        }
      }
    }

    /// <summary>
    /// Delete the control from the collection, becaus the binding source has been updated
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void TextBoxBindingTargetUpdated(object sender, DataTransferEventArgs e) {
        // A target update means the value was just pushed from the entity, so any earlier error
        // for this control no longer applies.
        if (IsInvalidElements.Contains(sender)) {
          IsInvalidElements.Remove(sender);
        }  
    }

    /// <summary>
    /// Delete the control from the collection, because the binding target has been updated
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void TxtBoxBindingSourceUpdated(object sender, DataTransferEventArgs e) {
      // SourceUpdated fires only after the validation rules passed and the value reached the
      // entity, so the control is no longer invalid.
      if (IsInvalidElements.Contains(sender)) {
        IsInvalidElements.Remove(sender);
      }
    }

    #endregion

    #region Commands declarations

    private void CanExecuteSaveReport(object sender, CanExecuteRoutedEventArgs e) {
      // Save needs both unsaved changes and no validation errors.
      e.CanExecute = IsDirty && IsValid();
    }

    public void Save() {
      // The handler ignores its arguments, so passing null lets callers save without a routed
      // command.
      ExecutedSaveReport(this, null);
    }

    private void ExecutedSaveReport(object sender, ExecutedRoutedEventArgs e) {
      // The report entity is committed first. The verification entity is committed only when it
      // has its own pending changes.
      ReportEntity.Commit();
      if (DrabelioReport.ReportFileVerificationEntity.IsDirty) {
        DrabelioReport.ReportFileVerificationEntity.Commit();
      }
    }

    private void AddDrillHoleFileExecuted(object sender, ExecutedRoutedEventArgs e) {
      this.DrabelioReport.IsExpanded = true;
      // When a location already exists, it is selected rather than a second one being created.
      if (DrabelioReport.HoleLocations.Count > 0) {
        DrabelioReport.HoleLocations[0].IsSelected = true;
      } else {
        AddDrillHoleLocatiaon();
      }
    }

    private void AddSurfaceAnalysisfile(object sender, ExecutedRoutedEventArgs e) {
      DrabelioReport.IsExpanded = true;
      if (DrabelioReport.SurfaceAnalyses.Count > 0) {
        var dialog = new WpfSelectSurfaceAnalysisControl(DrabelioReport) { Owner = App.Current.MainWindow };
        var result = dialog.ShowDialog();
        // ShowDialog returns a nullable bool. Only an explicit false creates a new surface
        // analysis; true or null do nothing more.
        if (result == false) {
          AddSurfaceAnalysis();
        }

      }
      else
      {
        AddSurfaceAnalysis();
      }
    }

    public void AddDrillHoleLocatiaon() {
      using (TemplatesTableAdapter templatesTa = new TemplatesTableAdapter())
      using (var templateFileTa = new TemplateFilesTableAdapter())
      {
        this.DrabelioReport.IsExpanded = true;
        try {
          
          // Fresh ids are taken for the template and its file row before either insert, so the two
          // rows can reference each other.
          int templateId = DrabelioCommonUtils.GetNewId();
          int templateFileId = DrabelioCommonUtils.GetNewId();
          string newTempFileName = "TEMP_FILE_NAME";

          var drabelioProject = DrabelioEnvironment.Instance.MainWindow.ProjectItems.FirstOrDefault(proj => proj.ProjectEntity.ProjectId == ReportEntity.ProjectId);
          if (drabelioProject != null) {
            // Requires a non-empty report-type description, since its first character becomes part
            // of the file name. Without a matching project the placeholder name is kept.
            newTempFileName = drabelioProject.ProjectEntity.ProjectCode + "_" + drabelioProject.ProjectEntity.StateCode +
                              DrabelioConstants.TemplateCodes[(int)DrabelioTemplateTypes.Location] + 4 + "_COLL" + ReportEntity.EndDate.Year +
                              RefReportTypesDataTable[SelectedReportTypeIndex].ReportTypeDescription.Substring(0, 1) + ".txt";
          }
          // add the dummies, which we need in order to fulfill the primarykeys
          templateFileTa.Insert(templateFileId, templateId, newTempFileName, 0, null, -1, (short)DrabelioTemplateTypes.Location);
          // The template row is inserted with placeholder values so that the key exists. Real
          // values are filled in later through the new entity.
          templatesTa.Insert(templateId, (short)DrabelioTemplateTypes.Location, ReportEntity.ReportId, ReportEntity.ProjectId, 0, "Please Select", "", "", "", "",
                             "", "Please Select", "");
          // find the new entities
          DRABELIODataSet.TemplatesDataTable templatesDataTable = templatesTa.GetDataByReportId(ReportEntity.ReportId);
          // The row is looked up by its composite key: the new template id with template type 1.
          DRABELIODataSet.TemplatesRow templatesRow = templatesDataTable.FindByTemplateIDTemplateTypeID(templateId, (short)DrabelioTemplateTypes.Location);
          if (templatesRow != null) {
            var drabelioLocation = new DrabelioHoleLocation(new TemplateEntity(templatesRow, templateFileTa.GetDataByTemplateIdAndTemplateTypeId(templateId, (short)DrabelioTemplateTypes.Location).FindByID(templateFileId)) { TemplateFileName = newTempFileName, IsNew = true }, ReportEntity);
            // create the new Entity and add to our collection
            DrabelioReport.AddHoleLocation(drabelioLocation);
            // Selecting and expanding the new node moves the tree to it so the user can edit it at
            // once.
            drabelioLocation.IsSelected = true;
            drabelioLocation.IsExpanded = true;
          }
        } catch (Exception exception) {
          Log.Error(exception.Message, exception);
        }
      }
    }

    public void AddSurfaceAnalysis() {
      using (var templateFilesTableAdapter = new TemplateFilesTableAdapter())
      using (ReportSurfaceAnalysisTableAdapter surfaceAnalysisTableAdapter = new ReportSurfaceAnalysisTableAdapter())
      {
        this.DrabelioReport.IsExpanded = true;
        try {
          int templateSurfId = DrabelioCommonUtils.GetNewId();
          int templateFileId = DrabelioCommonUtils.GetNewId();
          int qaqcTemplateFileId = DrabelioCommonUtils.GetNewId();
          string newTempFileName = "TEMP_FILE_NAME";
          string qaqcFileName = string.Empty;

          var drabelioProject = DrabelioEnvironment.Instance.MainWindow.ProjectItems.FirstOrDefault(proj => proj.ProjectEntity.ProjectId == ReportEntity.ProjectId);
          // just make up a new file name
          if (drabelioProject != null) {
            // Without a matching project this name stays empty, and the QAQC file row is inserted
            // with an empty name.
            qaqcFileName = drabelioProject.ProjectEntity.ProjectCode + "_" + drabelioProject.ProjectEntity.StateCode + DrabelioConstants.TemplateCodes[(int)DrabelioTemplateTypes.SurfaceAnalysisQa] + 4 + "_SQAQC" + ReportEntity.EndDate.Year + RefReportTypesDataTable[SelectedReportTypeIndex].ReportTypeDescription.Substring(0, 1);
            // now check the file including the suffix for name-conflict
            // and increment the count, if necessary
            var fileCounter = 0;
            var baseQaqcFileName = qaqcFileName;
            // Names are compared without their extension. If "X" is taken the loop tries "X_1",
            // then "X_2", and so on until one is free.
            while (DrabelioReport.SurfaceAnalyses.FirstOrDefault(p => Path.GetFileNameWithoutExtension(p.SurfaceAnalysisEntity.QAQCFileName) == qaqcFileName) != null)
            {
              qaqcFileName = baseQaqcFileName + "_" + (++fileCounter);
            }
            // add the extension here
            qaqcFileName += ".txt";
            newTempFileName = DrabelioCommonUtils.CreateNewSurfaceAnalysisfileName(DrabelioReport, drabelioProject.ProjectEntity.ProjectCode, RefReportTypesDataTable[SelectedReportTypeIndex].ReportTypeDescription.Substring(0, 1), "SURF");
          }
          // add the dummies, which we need in order to fullfill the primarykeys
          surfaceAnalysisTableAdapter.Insert(templateSurfId, ReportEntity.ReportId, "Please Select", "", "", "", "", false, "", "", "All Surface Geochemistry", "", false);
          templateFilesTableAdapter.Insert(templateFileId, templateSurfId, newTempFileName, 0, null, -1, (short)DrabelioTemplateTypes.SurfaceAnalysis);
          templateFilesTableAdapter.Insert(qaqcTemplateFileId, templateSurfId, qaqcFileName, 0, null, -1, (short)DrabelioTemplateTypes.SurfaceAnalysisQa);
          // find the new entities
          DRABELIODataSet.ReportSurfaceAnalysisDataTable surfaceAnalysisDataTable = surfaceAnalysisTableAdapter.GetDataByReportId(ReportEntity.ReportId);
          
          DRABELIODataSet.ReportSurfaceAnalysisRow row = surfaceAnalysisDataTable.FindByTemplateId(templateSurfId);
          if (row != null) {
            var surfaceAnalysis = new DrabelioSurfaceAnalysis(ReportEntity, new SurfaceAnalysisEntity(row, templateFilesTableAdapter.GetDataByTemplateIdAndTemplateTypeId(templateSurfId, (short)DrabelioTemplateTypes.SurfaceAnalysis).FindByID(templateFileId), templateFilesTableAdapter.GetDataByTemplateIdAndTemplateTypeId(templateSurfId, (short)DrabelioTemplateTypes.SurfaceAnalysisQa).FindByID(qaqcTemplateFileId)) { IsNew = true});
            DrabelioReport.AddSurfaceAnalysis(surfaceAnalysis);
            surfaceAnalysis.IsSelected = true;
            surfaceAnalysis.IsExpanded = true;
          }
        } catch (Exception exception) {
          Log.Error(exception.Message, exception);
        }
      }
    }

    private void ExecutedFileVerificationCommand(object sender, ExecutedRoutedEventArgs e) {
        this.DrabelioReport.IsExpanded = true;
        // Selecting the report's verification node opens it; no record is created here.
        this.DrabelioReport.DrabelioFileVerification.IsSelected = true;
    }

    /// <summary>
    /// Execute the Commnad AddDownholeSurveyCommand and add a new DownholeSurvey-File
    /// to our collection in the DRABELIO
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void ExecutedAddDownholeSurveyCommand(object sender, ExecutedRoutedEventArgs e) {
        this.DrabelioReport.IsExpanded = true;
        if (DrabelioReport.HoleLocations.Count > 0){
          DrabelioHoleLocation drabelioLocation = DrabelioReport.HoleLocations[0];
          WpfHoleLocation.AddNewDownholeSurvey(drabelioLocation);
          drabelioLocation.IsExpanded = true;
        }
    }

    /// <summary>
    /// Execute the Commnad AddDownholeGeochmeistry and add a new Hole-Analysis-File
    /// to our collection in the DRABELIO
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void ExecutedAddDownholeGeochmeistryCommand(object sender, ExecutedRoutedEventArgs e) {
        this.DrabelioReport.IsExpanded = true;
        if (DrabelioReport.HoleLocations.Count > 0){
          DrabelioHoleLocation drabelioLocation = DrabelioReport.HoleLocations[0];
          WpfHoleLocation.AddDownholeAnalysis(drabelioLocation);
          drabelioLocation.IsExpanded = true;
        }
    }

    /// <summary>
    /// Execute the Commnad AddGeologicalEvent and add a new Geological-File
    /// to our collection in the DRABELIO
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void ExecutedAddGeologicalEventCommand(object sender, ExecutedRoutedEventArgs e) {
        this.DrabelioReport.IsExpanded = true;
        if (DrabelioReport.HoleLocations.Count > 0){
          DrabelioHoleLocation drabelioLocation = DrabelioReport.HoleLocations[0];
          WpfHoleLocation.AddGeologicalLog(drabelioLocation);
          drabelioLocation.IsExpanded = true;
        }
    }

    #endregion

    private void RichTextBox_TextChanged(object sender, TextChangedEventArgs e) {
      
    }
  }
}
