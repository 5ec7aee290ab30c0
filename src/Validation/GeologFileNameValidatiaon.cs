using System;
using System.Globalization;
using System.Linq;
using System.Windows.Controls;
using log4net;
using DRABELIO.Composite;

namespace DRABELIO.Validation
{
    /// <summary>
    /// Rejects a file name already used by another log of the same hole; the log whose TemplateId
    /// matches this rule is excluded from the comparison.
    /// </summary>
    internal class GeologFileNameValidatiaon : ValidationRule
    {
        public GeologFileNameValidatiaon()
        {
        }

        public DrabelioHoleLocation DrabelioHoleLocation { get; set; }

        public int TemplateId { get; set; }

        public override ValidationResult Validate(object value, CultureInfo ultureInfo)
        {
            try
            {
                if (value is string)
                {
                    var strValue = value as string;
                    // Both DrabelioHoleLocation and TemplateId must be set before validation runs; a
                    // null DrabelioHoleLocation throws, is logged below and gives a failed result.
                    var logWithSameName = DrabelioHoleLocation.GeologicalLogs.FirstOrDefault(p => p.GeologicalLogEntity.DhgeFileName == strValue &&
                                                                                                    p.GeologicalLogEntity.TemplateId != TemplateId);
                    if (logWithSameName == null)
                    {
                        //value convert to string successfully
                        return new ValidationResult(true, null);
                    }
                    else
                    {
                        // On a duplicate name the rejected text is not written to this rule's own
                        // log entity, so the entity keeps its last valid name.
                        return new ValidationResult(false, "There is another Downhole Geological Log file with the same name, name should be unique");
                    }
                }
            }
            catch (Exception e)
            {
                // Any exception is logged and then reported to the binding as an invalid file name
                // rather than rethrown.
                Log.Error(e.Message, e);
            }

            // value convert to string not successfully
            return new ValidationResult(false, "The value is not a valid Downhole Geological Log file name");
        }

        private static readonly ILog Log = LogManager.GetLogger(typeof (GeologFileNameValidatiaon));
    }
}
