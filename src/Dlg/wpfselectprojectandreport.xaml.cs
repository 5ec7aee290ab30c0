/*
 * Modal window for choosing a project and a report, where only projects with at least one child
 * are offered in ProjectItems. SelectedProject and SelectedReport are dependency properties so the
 * markup can bind to them, and a routed SaveCommand is enabled only while both are set. Running
 * that command sets DialogResult to true, which closes the window so the caller can read the two
 * selections.
 */
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DRABELIO.Composite;




namespace DRABELIO.Dlg
{
    /// <summary>
    /// Interaction logic for WpfSelectProjectAndReport.xaml
    /// </summary>
    public partial class WpfSelectProjectAndReport : Window
    {
        public static readonly DependencyProperty SelectedProjectProperty = DependencyProperty.Register("SelectedProject", typeof(DrabelioProject), typeof(WpfSelectProjectAndReport),
            new PropertyMetadata(null));

        public static readonly DependencyProperty SelectedReportProperty = DependencyProperty.Register("SelectedReport", typeof(DrabelioReport), typeof(WpfSelectProjectAndReport), 
          new PropertyMetadata(null));

        public ObservableCollection<DrabelioProject> ProjectItems { get; set; }

        public DrabelioProject SelectedProject
        {
            set
            {
                SetValue(SelectedProjectProperty, value);
            }
            get
            {
                return (DrabelioProject)GetValue(SelectedProjectProperty);
            }


        }
        public DrabelioReport SelectedReport
        {
            set
            {
                SetValue(SelectedReportProperty, value);
            }
            get
            {  
                return (DrabelioReport)GetValue(SelectedReportProperty);
            }
        }


        public RoutedCommand SaveCommand
        {
            get;
            set;
        }
    


        public WpfSelectProjectAndReport(IEnumerable<DrabelioProject> items,  DrabelioProject drabelioProject)
        
        {

            // The filter is lazy, but the ObservableCollection constructor enumerates it once, so
            // ProjectItems is a snapshot; a preselected project is assigned even if this filter
            // left it out.
            var drabelioProjects = items.Where( m=> m.Children.Count > 0);
   
            ProjectItems = new ObservableCollection<DrabelioProject>(drabelioProjects);
            
           
            
            if (drabelioProject != null) SelectedProject = drabelioProject;
 
            this.Owner = DrabelioEnvironment.Instance.MainWindow;

           
            /// Set Up command binding
            ///
            this.SaveCommand = new RoutedCommand();
           
            // The binding is registered on the window itself, so SaveCommand invoked from any
            // element inside it reaches these two handlers.
            this.CommandBindings.Add(new CommandBinding(this.SaveCommand, this.ExecutedOk, this.CanExecuteOk));
          
            InitializeComponent();
        }

        void CanExecuteOk(object sender, CanExecuteRoutedEventArgs e)
        {
            // WPF calls this whenever the command is requeried; a project without a report, or the
            // reverse, keeps the command disabled.
            if ( SelectedProject != null && SelectedReport != null )     
            {    
                e.CanExecute = true;
            }
            else
            {
                e.CanExecute = false;
            }
        }

        void ExecutedOk(object sender, ExecutedRoutedEventArgs e)
        {
            // Setting DialogResult closes a window shown with ShowDialog and makes that call
            // return true.
            this.DialogResult = true;
        }
        
        
    }
}
