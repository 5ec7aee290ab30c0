namespace DRABELIO.enums
{
    /// <summary>
    ///   Datum information is generally either Geographic (latitude/longitude based) or Projected (utm, lambert, albers, etc).
    /// </summary>
    public enum DrabelioDatums : int
    {

        /// <summary>
        /// Values are explicit and not contiguous; 2 is unused.
        /// </summary>
        Agd66 = 5,

        Agd84 = 4,

        Gda94 = 3,

        Wgs84 = 1,

        Unknown = 0
    }
}
