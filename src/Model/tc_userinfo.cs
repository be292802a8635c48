using System;

namespace ACS_Parking.Model
{
    /// <summary>
    /// A row of table tc_userinfo.
    /// </summary>
    [Serializable]
    public class tc_userinfo
    {
        /// <summary>
        /// Column RecordID.
        /// </summary>
        public int RecordID { get; set; }

        /// <summary>
        /// Column UserName.
        /// </summary>
        public string UserName { get; set; }

        /// <summary>
        /// Column Serial.
        /// </summary>
        public string Serial { get; set; }

        /// <summary>
        /// Column CarCode.
        /// </summary>
        public string CarCode { get; set; }

        /// <summary>
        /// Column CarCode1.
        /// </summary>
        public string CarCode1 { get; set; }

        /// <summary>
        /// Column CarCode2.
        /// </summary>
        public string CarCode2 { get; set; }

        /// <summary>
        /// Column CarCode3.
        /// </summary>
        public string CarCode3 { get; set; }

        /// <summary>
        /// Column CarCode4.
        /// </summary>
        public string CarCode4 { get; set; }

        /// <summary>
        /// Column UserPropertiy.
        /// </summary>
        public int UserPropertiy { get; set; }

        /// <summary>
        /// Column ChargeRuleID.
        /// </summary>
        public int ChargeRuleID { get; set; }

        /// <summary>
        /// Column CardAwayType.
        /// </summary>
        public int CardAwayType { get; set; }

        /// <summary>
        /// Column ParkingSpaceNum.
        /// </summary>
        public int ParkingSpaceNum { get; set; }

        /// <summary>
        /// Column EndDate.
        /// </summary>
        public DateTime? EndDate { get; set; }
    }
}
