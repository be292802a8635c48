namespace ACS_Parking.Commons
{
    /// <summary>
    /// Builds the identifiers sent to the outside platforms.
    /// </summary>
    public static class OperateDataClass
    {
        /// <summary>
        /// The stand-in plate of a car with no plate: "PX" + the card serial.
        /// </summary>
        public static string BuildPXOpenid(string serial)
        {
            return "PX" + serial;
        }
    }
}
