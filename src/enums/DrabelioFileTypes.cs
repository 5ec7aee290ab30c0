/*
 * Assigns each file kind a fixed integer code and most kinds a Description text for display; codes
 * 1 to 18 follow the alphabetical order of their extensions.
 */
using System.ComponentModel;

namespace DRABELIO.enums
{
    /// <summary>
    /// This enum is included as Additional Data on the verification list records.
    /// </summary>
    public enum DrabelioFileTypes
    {
        [Description( "asc" )]
        Asc = 1,
        [Description( "cgm" )]
        Cgm = 2,
        [Description( "eps" )]
        Eps = 3,
        [Description( "ers" )]
        Ers = 4,
        [Description( "gdf" )]
        Gdf = 5,
        [Description( "gif" )]
        Gif = 6,
        [Description( "gxf" )]
        Gxf = 7,
        [Description( "jpg" )]
        Jpg = 8,
        [Description( "las" )]
        Las = 9,
        [Description( "lis" )]
        Lis = 10,
        [Description( "pdf" )]
        Pdf = 11,
        /// <summary>
        /// PleaseSelect takes 0, the default value of any unset field of this enum.
        /// </summary>
        [Description( "Please Select" )]
        PleaseSelect = 0,
        [Description( "png" )]
        Png = 12,
        [Description( "seg" )]
        Seg = 13,
        [Description( "shp" )]
        Shp = 14,
        [Description( "sps" )]
        Sps = 15,
        [Description( "tif" )]
        Tif = 16,
        [Description( "txt" )]
        Txt = 17,
        [Description( "uka" )]
        Uka = 18,
        /// <summary>
        /// Dg and Qg share 20, as Ds and Qs share 21, so each of those codes maps back to only one
        /// name.
        /// </summary>
        [Description( "DG" )]
        Dg = 20,
        Dl = 22,
        Ds = 21,
        Sl = 19,
        Qg = 20,
        Qs = 21
    }
}
