using System;
using System.Reflection;
using log4net;

namespace DRABELIO
{
    internal class ApplicationAttributes
    {
        #region Instance variables
        private static readonly ILog Log = LogManager.GetLogger(typeof(ApplicationAttributes));
        private static readonly Assembly Assembly = null;
        private static readonly AssemblyTitleAttribute _Title = null;
        private static readonly AssemblyCompanyAttribute _Company = null;
        private static readonly AssemblyCopyrightAttribute _Copyright = null;
        private static readonly AssemblyProductAttribute _Product = null;
        private static readonly AssemblyDescriptionAttribute _description = null;
        private static Version _Version = null;
        #endregion

        #region Accessor Functions
        /// <summary>
        /// Returns the Title of the Application, taken from the Assembly AssemblyTitle
        /// </summary>
        public static string Title { get; private set; }
        /// <summary>
        /// Returns the name of the Company for the Application, taken from the Assembly AssemblyCompany
        /// </summary>
        public static string CompanyName { get; private set; }
        /// <summary>
        /// Returns the Copyright notice of the Application, taken from the Assembly AssemblyCopyright
        /// </summary>
        public static string Copyright { get; private set; }
        /// <summary>
        /// Returns the product name of the Application, taken from the Assembly AssemblyProduct
        /// </summary>
        public static string ProductName { get; private set; }
        /// <summary>
        /// Returns the description of the Application, taken from the Assembly AssemblyDescription
        /// </summary>
        public static string Description { get; private set; }
        /// <summary>
        /// Returns the Version Number of the Application, taken from the Assembly AssemblyVersionNumber
        /// </summary>
        public static string Version { get; private set; }
        #endregion

        // Initialization code
        static ApplicationAttributes()
        {
            // Any exception is logged and swallowed, so properties assigned before the failure
            // keep their values and the rest stay at their defaults.
            try
            {
                // Defaults to empty strings so callers get no null when an attribute is absent;
                // Description is not set here and stays null unless the attribute exists.
                Title = string.Empty;
                CompanyName = string.Empty;
                Copyright = string.Empty;
                ProductName = string.Empty;
                Version = string.Empty;

                // Get the Assembly
                Assembly = Assembly.GetEntryAssembly();
                // GetEntryAssembly can return null, for example when the code is loaded from
                // unmanaged code or a test host; every value then stays empty.
                if (Assembly != null)
                {
                    // Get the Assembly attribute objects
                    object[] attributes = Assembly.GetCustomAttributes(false);

                    // Find out which attributes are which
                    Type attributeType;
                    // Exact type comparison is used, so subclasses of these attributes are not
                    // picked up; if an attribute occurs twice, the last one wins.
                    foreach (object attribute in attributes)
                    {
                        attributeType = attribute.GetType();
                        if (attributeType == typeof(AssemblyTitleAttribute))
                            _Title = (AssemblyTitleAttribute) attribute;
                        if (attributeType == typeof (AssemblyCompanyAttribute))
                            _Company = (AssemblyCompanyAttribute) attribute;
                        if (attributeType == typeof (AssemblyCopyrightAttribute))
                            _Copyright = (AssemblyCopyrightAttribute) attribute;
                        if (attributeType == typeof (AssemblyProductAttribute))
                            _Product = (AssemblyProductAttribute) attribute;
                        if (attributeType == typeof (AssemblyDescriptionAttribute))
                            _description = (AssemblyDescriptionAttribute) attribute;
                    }
                    // Get the Version Number
                    _Version = Assembly.GetName().Version;
                }

                // Set the application Attributes by getting the Value in each attribute object
                if (_Title != null)
                    Title = _Title.Title;
                if (_Company != null)
                    CompanyName = _Company.Company;
                if (_Copyright != null)
                    Copyright = _Copyright.Copyright;
                if (_Product != null)
                    ProductName = _Product.Product;
                if (_Version != null)
                    Version = _Version.ToString();
                if (_description != null)
                    Description = _description.Description;
            }
            catch (Exception ex)
            {
                Log.Error(ex.Message,ex);
            }
        }
    }
}
