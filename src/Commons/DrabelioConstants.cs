using System;

namespace DRABELIO.Commons
{
    /// <summary>
    /// Values shared across the program.
    /// </summary>
    public static class DrabelioConstants
    {
        /// <summary>
        /// Stands for a date not set yet: a new report is inserted with it as both dates and stays
        /// invalid until the user picks real ones.
        /// </summary>
        public static readonly DateTime OldDate = new DateTime(1900, 1, 1);

        /// <summary>
        /// The template code that a file name carries after the state code, indexed by template
        /// type id (enums/DrabelioTemplateTypes); the types without a file of their own have none.
        /// </summary>
        public static readonly string[] TemplateCodes =
            {
                "",   // 0 unused
                "DL", // 1 Location
                "DS", // 2 DownholeSurvey
                "DH", // 3 GeologicalLog
                "DG", // 4 DownholeAnalysis
                "SL", // 5 SurfaceAnalysis
                "",   // 6 VerificationList
                "",   // 7 unused
                "",   // 8 DrillingSummary
                "QS", // 9 SurfaceAnalysisQa
                "QG"  // 10 DSurfaceAnalysisQa
            };

        public static readonly Uri DepartmentUri = new Uri("http://www.example.org/");

        public static readonly Uri DataCentreUri = new Uri("http://www.example.org/datacentre");

        /// <summary>
        /// WpfAbout shows the address in this text as a link.
        /// </summary>
        public const string LicenseText = "This program is used under the licence at http://www.example.org/licence for the lodgement of exploration reports.";
    }
}
