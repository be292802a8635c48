using System;

namespace ACS_Parking.Model
{
    /// <summary>
    /// A row of table tc_usercrdtm_out.
    /// </summary>
    [Serializable]
    public class tc_usercrdtm_out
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
        /// Column InTime.
        /// </summary>
        public DateTime InTime { get; set; }

        /// <summary>
        /// Column ChargeRuleID.
        /// </summary>
        public int ChargeRuleID { get; set; }

        /// <summary>
        /// Column StationNo.
        /// </summary>
        public string StationNo { get; set; }

        /// <summary>
        /// Column Amount.
        /// </summary>
        public decimal Amount { get; set; }

        /// <summary>
        /// Column ChargeNo.
        /// </summary>
        public string ChargeNo { get; set; }

        /// <summary>
        /// Column OutEventTime.
        /// </summary>
        public DateTime OutEventTime { get; set; }
    }
}
