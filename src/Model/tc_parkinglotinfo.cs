using System;

namespace ACS_Parking.Model
{
    /// <summary>
    /// A row of table tc_parkinglotinfo.
    /// </summary>
    [Serializable]
    public class tc_parkinglotinfo
    {
        /// <summary>
        /// Column RecordId.
        /// </summary>
        public int RecordId { get; set; }

        /// <summary>
        /// Column ParkingLotName.
        /// </summary>
        public string ParkingLotName { get; set; }

        /// <summary>
        /// Column ParentId.
        /// </summary>
        public int ParentId { get; set; }

        /// <summary>
        /// Column TotalCw.
        /// </summary>
        public int TotalCw { get; set; }

        /// <summary>
        /// Column PrepCw.
        /// </summary>
        public int PrepCw { get; set; }
    }
}
