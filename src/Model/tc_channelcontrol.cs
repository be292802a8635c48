using System;

namespace ACS_Parking.Model
{
    /// <summary>
    /// A row of table tc_channelcontrol.
    /// </summary>
    [Serializable]
    public class tc_channelcontrol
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
        /// Column ChargeRuleID.
        /// </summary>
        public int ChargeRuleID { get; set; }

        /// <summary>
        /// Column StartTime.
        /// </summary>
        public TimeSpan StartTime { get; set; }

        /// <summary>
        /// Column EndTime.
        /// </summary>
        public TimeSpan EndTime { get; set; }
    }
}
