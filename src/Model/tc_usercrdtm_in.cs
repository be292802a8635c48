using System;

namespace ACS_Parking.Model
{
    /// <summary>
    /// A row of table tc_usercrdtm_in.
    /// </summary>
    [Serializable]
    public class tc_usercrdtm_in
    {
        /// <summary>
        /// Column RecordID.
        /// </summary>
        public int RecordID { get; set; }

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
        /// Column CarImage.
        /// </summary>
        public string CarImage { get; set; }

        /// <summary>
        /// Column ChargeRuleID.
        /// </summary>
        public int ChargeRuleID { get; set; }

        /// <summary>
        /// Column GUID.
        /// </summary>
        public string GUID { get; set; }

        /// <summary>
        /// Column RecordGuid.
        /// </summary>
        public string RecordGuid { get; set; }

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
