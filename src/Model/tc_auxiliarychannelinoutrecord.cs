using System;

namespace ACS_Parking.Model
{
    /// <summary>
    /// A row of table tc_auxiliarychannelinoutrecord.
    /// </summary>
    [Serializable]
    public class tc_auxiliarychannelinoutrecord
    {
        /// <summary>
        /// Column RecordID.
        /// </summary>
        public int RecordID { get; set; }

        /// <summary>
        /// Column ChannelID.
        /// </summary>
        public int ChannelID { get; set; }

        /// <summary>
        /// Column ParkingLotID.
        /// </summary>
        public int ParkingLotID { get; set; }

        /// <summary>
        /// Column Serial.
        /// </summary>
        public string Serial { get; set; }

        /// <summary>
        /// Column CarCode.
        /// </summary>
        public string CarCode { get; set; }

        /// <summary>
        /// Column CarCode2.
        /// </summary>
        public string CarCode2 { get; set; }

        /// <summary>
        /// Column Crdtm.
        /// </summary>
        public DateTime Crdtm { get; set; }

        /// <summary>
        /// Column InOrOut.
        /// </summary>
        public int InOrOut { get; set; }

        /// <summary>
        /// Column CarImage.
        /// </summary>
        public string CarImage { get; set; }
    }
}
