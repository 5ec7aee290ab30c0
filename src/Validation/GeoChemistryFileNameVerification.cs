/*
 * A WPF ValidationRule that rejects a downhole geochemistry file name when another entry in the
 * hole location's DownholeSurfaceAnalysis already uses it. The entry being edited is excluded by
 * matching its TemplateId against GeoChemsiteryId. Non-string input and any exception give an
 * invalid result.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Controls;
using log4net;
using DRABELIO.Composite;

namespace DRABELIO.Validation
{
    class GeoChemistryFileNameVerification : ValidationRule
    {

        private static readonly ILog Log = LogManager.GetLogger(typeof (GeoChemistryFileNameVerification));
        public DrabelioHoleLocation DrabelioHoleLocation { get; set; }
        public int GeoChemsiteryId { get; set; }

        #region Validation rules

        public override ValidationResult Validate(object value, CultureInfo ultureInfo)
        {
            try
            {
                if (value is string)
                {
                    string strValue = value as string;
                    // Example: with entries "A" (TemplateId 3) and "B" (TemplateId 5) and
                    // GeoChemsiteryId 3, "A" passes because it is the edited entry itself, while
                    // "B" fails.
                    var drabelioDownHoleElementAnalysis =
                        DrabelioHoleLocation.DownholeSurfaceAnalysis.FirstOrDefault(
                          p => p.DownholeSurfaceEntity.FileName == strValue && p.DownholeSurfaceEntity.TemplateId != GeoChemsiteryId);
                    if (drabelioDownHoleElementAnalysis == null)
                    {
                        return new ValidationResult(true, null);
                    }

                    // A rejected duplicate name is not written to the edited entry; the binding
                    // leaves the entity with its last valid name.
                    return new ValidationResult(false, "There is another Downhole Geochemistry file with the same name, name should be unique");
                }

            }
            catch (Exception e)
            {
                // After logging, control falls through to the generic invalid result.
                Log.Error(e.Message, e);
            }
            // Reached for null or non-string values and after an exception.
            return new ValidationResult(false, "The value is not a valid Downhole Geochemistry file name");

        }
        #endregion//END Validation rules
    }
}
