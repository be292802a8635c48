using System;

namespace ACS_Parking.Model
{
    /// <summary>
    /// A row of table pb_station.
    /// </summary>
    [Serializable]
    public class pb_station
    {
        /// <summary>
        /// Column RecordID.
        /// </summary>
        public int RecordID { get; set; }

        /// <summary>
        /// Column StationNo.
        /// </summary>
        public string StationNo { get; set; }

        /// <summary>
        /// Column ChannelID.
        /// </summary>
        public int ChannelID { get; set; }

        /// <summary>
        /// Column ParkingLotID.
        /// </summary>
        public int ParkingLotID { get; set; }
    }
}
