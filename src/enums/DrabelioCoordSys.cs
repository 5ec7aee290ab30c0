namespace DRABELIO.enums
{
    /// <summary>
    ///   Be careful with this order as the coordinate system items are assumed to be in this order
    /// </summary>
    public enum DrabelioCoordSys
    {
        /// <summary>
        /// Numeric values do not follow declaration order; code relying on order uses these values.
        /// </summary>
        Geographic = 1,

        Unknown = 0,

        Projected = 2
    }
}
