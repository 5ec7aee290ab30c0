/*
 * Code-behind for a welcome disclaimer view. The constructor sets the title and data-centre
 * address before InitializeComponent runs. The Loaded handler then wires the hyperlink so its
 * target opens outside the app, and hides the document viewer's find toolbar. Failures in either
 * handler are logged and shown in an error box instead of being rethrown.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using log4net;
using DRABELIO.Commons;
using DRABELIO.Utils;
using System.Diagnostics;

namespace DRABELIO.Projects
{
    /// <summary>
    /// Interaction logic for WpfDisclaimer.xaml
    /// </summary>
    public partial class WpfDisclaimer
    {
        #region Member Variables and Enums

        private static readonly ILog Log = LogManager.GetLogger(typeof(WpfDisclaimer));

        #endregion


        /// <summary>
        /// Both properties are assigned only in the constructor, and their private setters keep
        /// other code from changing them.
        /// </summary>
        public string DialogTitle { get; private set; }
        public Uri DataCentreUrl { get; private set; }

        #region Constructors

        /// <summary>
        ///   Default constructor.
        /// </summary>
        public WpfDisclaimer()
        {
            DataCentreUrl = DrabelioConstants.DataCentreUri;
            DialogTitle = "Welcome";

            this.InitializeComponent();
        }

        #endregion

        private void HyperlinkRequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            try
            {
                if (e.Source != null)
                {
                    // The absolute URI goes to Process.Start, and setting Handled stops further
                    // processing of this navigation request.
                    Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri));
                    e.Handled = true;
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex.Message, ex);
                // A launch failure is logged with its exception and reported to the user together
                // with the target URI.
                DrabelioCommonUtils.MessageBoxErrorOk("Can not find resource: " + e.Uri.ToString());
            }
        }

        private void This_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                _samplesLink.RequestNavigate += HyperlinkRequestNavigate;
                // PART_FindToolBarHost is looked up in the viewer's applied template. The as-cast
                // yields null if the part is absent or not a ContentControl, and then nothing is
                // hidden.
                var navTool = _docViewDisclamer.Template.FindName("PART_FindToolBarHost", _docViewDisclamer) as ContentControl;
                if (navTool != null) //hide the reader's find toolbar
                    navTool.Visibility = Visibility.Hidden;

                var navTool2 = _docViewDisclamer.Template.FindName("PART_FindToolBarHost", _docViewDisclamer) as ContentControl;
                if (navTool2 != null)
                    navTool2.Visibility = Visibility.Hidden;
            }
            catch (Exception ex)
            {
                Log.Error(ex.Message, ex);
                DrabelioCommonUtils.MessageBoxErrorOk(ex.Message);
            }
        }
    }
}
