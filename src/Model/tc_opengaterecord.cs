using System;

namespace ACS_Parking.Model
{
    /// <summary>
    /// A row of table tc_opengaterecord.
    /// </summary>
    [Serializable]
    public class tc_opengaterecord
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
        /// Column GateType.
        /// </summary>
        public int GateType { get; set; }

        /// <summary>
        /// Column ImagePath.
        /// </summary>
        public string ImagePath { get; set; }

        /// <summary>
        /// Column OperatorDate.
        /// </summary>
        public DateTime OperatorDate { get; set; }

        /// <summary>
        /// Column OperatorId.
        /// </summary>
        public int OperatorId { get; set; }
    }
}
