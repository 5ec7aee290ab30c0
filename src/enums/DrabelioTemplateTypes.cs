/*
 * Numbers the template kinds from 1 to 10, leaving 7 unused and no member at 0.
 */
namespace DRABELIO.enums
{
    public enum DrabelioTemplateTypes
    {
        Location = 1, 

        DownholeSurvey=2,

        GeologicalLog=3,

        DownholeAnalysis=4,

        SurfaceAnalysis=5,

        VerificationList=6,

        DrillingSummary = 8,

        SurfaceAnalysisQa = 9,

        DSurfaceAnalysisQa = 10

    }
}
