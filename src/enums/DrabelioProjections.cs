/*
 * Gives projection kinds integer codes 0 to 6, declared out of numeric order.
 */
namespace DRABELIO.enums
{
    public enum DrabelioProjections
    {
        Unknown = 0,

        UTM = 2,

        Mga = 5,

        Agd = 6,

        NonProjected = 1,

        LambertConformable = 3,

        AlbersEqualArea = 4
    }
}
