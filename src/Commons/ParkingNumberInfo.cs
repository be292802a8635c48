namespace ACS_Parking.Commons
{
    /// <summary>
    /// The free-space count sent to the mobile platform.
    /// </summary>
    public class ParkingNumberInfo
    {
        /// <summary>
        /// The number of free spaces.
        /// </summary>
        public int emptyNum;
    }
}
