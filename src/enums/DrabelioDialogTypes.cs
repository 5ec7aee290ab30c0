/*
 * Gives each dialog kind a consecutive integer code from 0 to 7, with none skipped.
 */
namespace DRABELIO.enums
{
    public enum DrabelioDialogTypes
    {
        DownholeAnalysis = 0,
        DownholeSurvey = 1,
        GeologicalLog = 2,
        SurfaceAnalysis = 3,
        FileVerificationList = 4,
        DrabelioProject = 5,
        DrabelioReport = 6,
        HoleLocation = 7,
    }
}
