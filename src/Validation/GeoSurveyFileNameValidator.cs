using System;
using System.Globalization;
using System.Linq;
using System.Windows.Controls;
using log4net;
using DRABELIO.Composite;

namespace DRABELIO.Validation
{
    /// <summary>
    /// WPF validation rule that rejects a downhole survey file name already used by another survey
    /// on the same hole, one whose TemplateId differs.
    /// </summary>
    class GeoSurveyFileNameValidator : ValidationRule
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(GeoSurveyFileNameValidator));
        #region Constructor
        public GeoSurveyFileNameValidator()
        {
        }
        #endregion

        #region Property Definition
        /// <summary>
        /// Must be set before validation runs; if it is null, the exception is logged and the input
        /// is reported as invalid.
        /// </summary>
        public DrabelioHoleLocation DrabelioHoleLocation { get; set; }
        public int TemplateId { get; set; }
        #endregion

        #region Override Methods
        /// <summary>
        /// Returns the result validating the fileName against every existing fileName
        ///    1) if the Current Entering fileName does not exists, valid it
        ///    2) if is the same object being updated, valid it
        ///    3) others, it is not valid
        /// </summary>
        /// <param name="value">A string value to validate, it should be the fileName</param>
        public override ValidationResult Validate(object value, CultureInfo ultureInfo)
        {
            try
            {
                if (value is string)
                {
                    var strValue = value as string;
                    // Surveys with this rule's TemplateId are excluded, so a survey matching its
                    // own current name still passes.
                    var existing = DrabelioHoleLocation.DownholeSurveys.FirstOrDefault(p => p.DownholesurveyEntity.FileName == strValue && p.DownholesurveyEntity.TemplateId != TemplateId);
                    if (existing == null) return new ValidationResult(true, null);
                    // On a clash the duplicate name is not written to the survey being edited, so
                    // the entity keeps its last valid name.
                    return new ValidationResult(false, "There is another Downhole Survey file with the same name, name should be unique");
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex.Message,ex);
            }
            // Reached for non-string input and after any exception; both are reported as invalid.
            return new ValidationResult(false, "The value is not a valid Downhole Survey file name");
        }
        #endregion
    }
}
