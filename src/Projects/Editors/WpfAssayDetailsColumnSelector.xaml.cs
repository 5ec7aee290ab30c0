using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using log4net;
using DRABELIO.Projects.Entities;

namespace DRABELIO.Projects.Editors
{
    /// <summary>
    /// Interaction logic for WpfAssayDetailsColumnSelector.xaml
    /// </summary>
    public partial class WpfAssayDetailsColumnSelector
    {
        /// <summary>
        /// Logger for this dialog; failures are recorded here rather than shown to the user.
        /// </summary>
        private static readonly ILog Log = LogManager.GetLogger(typeof(WpfAssayDetailsColumnSelector));

        #region Constructor

        public WpfAssayDetailsColumnSelector(ObservableCollection<ColumnsMappingEntity> columns)
        {
            ColumnsMappingEntities = columns;
            SaveCommand = new RoutedCommand();
            CancelCommand = new RoutedCommand();
            // Bindings are added before InitializeComponent so the OK and Cancel buttons created
            // by the XAML find handlers for their commands at once.
            UpdateCommandBindings();
            InitializeComponent();
            // Set last so Save stays disabled while the XAML is still loading and raising early
            // validation events.
            _started = true;
        }

        /// <summary>
        /// The list view binds to this collection directly, so edits in the grid change the
        /// caller's entities in place; Cancel does not undo them.
        /// </summary>
        public ObservableCollection<ColumnsMappingEntity> ColumnsMappingEntities { get; set; }

        #endregion

        #region Commands
        /// <summary>
        /// This method update execution translate for CommandRouted in XAML
        /// </summary>
        private void UpdateCommandBindings()
        {
            CommandBindings.Add(new CommandBinding(SaveCommand, ExecutedSaveCommand, CanExecuteSaveCommand));
            CommandBindings.Add(new CommandBinding(CancelCommand, ExecutedCancelCommand, (p, e) => { e.CanExecute = true; }));
        }

        /// <summary>
        /// This property instance Saving command for accepting the column selection.
        /// </summary>
        public RoutedCommand SaveCommand { get; set; }

        /// <summary>
        /// This property instance canceling command for ignoring editing information.
        /// </summary>
        public RoutedCommand CancelCommand { get; set; }

        #endregion

        #region Validator

        private bool _ignoreEvents;       
        private bool _started;

        /// <summary>
        /// Save is allowed only after construction has finished and the shared validator reports no
        /// errors on this window.
        /// </summary>
        private bool IsValid()
        {
            return _started && DRABELIO.Validation.Validator.IsValid(this);
        }

        /// <summary>
        /// Holds each text box that raised a validation error; an element is removed again once its
        /// binding updates in either direction.
        /// </summary>
        private readonly List<object> _isInvalidElements = new List<object>();
        #endregion
        /// <summary>
        /// This method update validator status of column input boxes.
        /// </summary>
        private void ValidationError(object sender, ValidationErrorEventArgs e)
        {
            // Checked first so a box that reports several errors is listed only once.
            if (!_isInvalidElements.Contains(sender))
            {
                _isInvalidElements.Add(sender);
            }
            // Marked handled so the error does not bubble up to parent elements.
            e.Handled = true;
        }

        /// <summary>
        /// This method update validator status all TextBoxes.
        /// </summary>
        private void TextBoxBindingTargetUpdated(object sender, DataTransferEventArgs e)
        {
            if (_isInvalidElements.Contains(sender))
            {
                _isInvalidElements.Remove(sender);
            }
            e.Handled = true;
        }

        /// <summary>
        /// This method update validator status all TextBoxes.
        /// </summary>
        private void TxtBoxBindingSourceUpdated(object sender, DataTransferEventArgs e)
        {
            if (_isInvalidElements.Contains(sender))
            {
                _isInvalidElements.Remove(sender);
            }
            e.Handled = true;
        }

        /// <summary>
        /// This method update execution translate for CommandRouted in XAML
        /// </summary>
        public void CanExecuteSaveCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = IsValid();
        }

        /// <summary>
        /// This method closes the dialog with a positive result.
        /// </summary>
        private void ExecutedSaveCommand(object sender, ExecutedRoutedEventArgs e)
        {
            // Setting DialogResult on a modal window already closes it; Close is called afterwards
            // as well.
            DialogResult = true;
            Close();
        }

        private void ExecutedCancelCommand(object sender, ExecutedRoutedEventArgs e)
        {
            // Only the result is set here; the dialog closes because setting DialogResult on a
            // modal window closes it.
            DialogResult = false;
        }
    }
}
