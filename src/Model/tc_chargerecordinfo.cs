using System;

namespace ACS_Parking.Model
{
    /// <summary>
    /// A row of table tc_chargerecordinfo.
    /// </summary>
    [Serializable]
    public class tc_chargerecordinfo
    {
        /// <summary>
        /// Column RecordID.
        /// </summary>
        public int RecordID { get; set; }

        /// <summary>
        /// Column Barcode.
        /// </summary>
        public string Barcode { get; set; }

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
        /// Column ChargeTime.
        /// </summary>
        public DateTime ChargeTime { get; set; }

        /// <summary>
        /// Column Amount.
        /// </summary>
        public decimal Amount { get; set; }
    }
}
