/*
 * Code-behind for the About window. The constructor fills plain auto-properties from assembly
 * attributes and constants before InitializeComponent, and splits the license text around a web
 * address so the address can be shown on its own. The handlers close the window, open a license
 * document named in the app settings, and launch hyperlinks through the shell. Each step logs its
 * exceptions rather than passing them on.
 */
using System;
using System.Reflection;
using System.Diagnostics;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using log4net;
using DRABELIO.Commons;
using DRABELIO.Utils;
using System.IO;
using System.Configuration;

namespace DRABELIO
{
    /// <summary>
    /// Interaction logic for WpfAbout.xaml
    /// </summary>
    public partial class WpfAbout : Window
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(WpfAbout));

        public WpfAbout()
        {
            try
            {
                DepartmentUri = DrabelioConstants.DepartmentUri;

                var version = Assembly.GetExecutingAssembly().GetName().Version;
                TextAbout = ApplicationAttributes.Title + " " + version + "\n" + ApplicationAttributes.Description;
                DepartmentName = ApplicationAttributes.CompanyName;
                LicenseText = DrabelioConstants.LicenseText;

                var regEx = new Regex(@"(.*)([A-Za-z]{4}://[A-Za-z0-9-_]+\.[A-Za-z0-9-_%&\?\/.=]+)(.*)");
                Match match = regEx.Match(LicenseText);
                if (match.Success)
                {
                    LicenseText = match.Groups[1].Value;
                    LicenseUri = new Uri(match.Groups[2].Value);
                    // LicenseAddress gets the text after the link, not the address itself.
                    LicenseAddress = match.Groups[3].Value;
                }

                InitializeComponent();
            }
            catch (Exception ex)
            {
                // If anything above throws, InitializeComponent is skipped and the window shows no
                // loaded content.
                Log.Error(ex.Message, ex);
            }
        }

        public Uri DepartmentUri { get; set; }
        public string DepartmentName { get; set; }
        public string TextAbout { get; set; }
        public string LicenseText { get; set; }
        public Uri LicenseUri { get; set; }
        public string LicenseAddress { get; set; }

        /// <summary>
        /// BtnCloseClick - Close window
        /// </summary>
        private void BtnCloseClick(object sender, RoutedEventArgs e)
        {
            Close();
            e.Handled = true;
        }

        /// <summary>
        /// Window_Initialized - Show copyright and window title
        /// </summary>
        private void Window_Initialized(object sender, EventArgs e)
        {
            try
            {
                _txtCopyright.Text = ApplicationAttributes.Copyright;
                Title = "About " + ApplicationAttributes.Title;
            }
            catch (Exception ex)
            {
                Log.Error(ex.Message, ex);
            }
        }

        /// <summary>
        /// BtnLicenceAgreementClick - Open licence agreement document
        /// </summary>
        private void BtnLicenceAgreementClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // The setting is resolved against the application path, and the document opens
                // only if that file exists. Otherwise the click does nothing.
                var licenceAgreement = DrabelioCommonUtils.GetFullPath(DrabelioCommonUtils.ApplicationPath, ConfigurationManager.AppSettings.Get("LicenceAgreement"));
                if (!string.IsNullOrEmpty(licenceAgreement) && File.Exists(licenceAgreement))
                {
                    var licenceUri = new Uri(licenceAgreement);
                    // Starting the file URI lets the shell open the document with its associated
                    // program.
                    Process.Start(new ProcessStartInfo { FileName = licenceUri.AbsoluteUri });
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex.Message, ex);
            }
        }

        /// <summary>
        /// LinkLabelRequestNavigate - Open link
        /// </summary>
        private void LinkLabelRequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            try
            {
                if (e.Source != null)
                {
                    Process.Start(new ProcessStartInfo { FileName = e.Uri.AbsoluteUri });
                    e.Handled = true;
                }
            }
            catch (Exception ex)
            {
                // A link that cannot be launched is logged and reported to the user with its URI.
                Log.Error(ex.Message, ex);
                DrabelioCommonUtils.MessageBoxErrorOk("Can not find resource: " + e.Uri.ToString());
            }
        }

    }
}
